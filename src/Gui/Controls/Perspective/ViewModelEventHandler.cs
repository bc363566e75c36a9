namespace Cytera.Mesa.Gui.Controls.Perspective
{
    /// <summary>
    /// Represents the method that handles <see cref="ViewModelEventArgs">ViewModelEventArgs</see> events.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e"><see cref="ViewModelEventArgs">ViewModelEventArgs</see> containing the view event.</param>
    public delegate void ViewModelEventHandler(object sender, ViewModelEventArgs e);
}
