namespace Cytera.Mesa.Gui.Controls.Perspective
{
    /// <summary>
    /// Represents the method that handles pane strip element events.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A PaneStripElementEventArgs that contains the event data.</param>
    /// <seealso cref="PaneStripElementEventArgs" />
    public delegate void PaneStripElementEventHandler(object sender, PaneStripElementEventArgs e);
}
