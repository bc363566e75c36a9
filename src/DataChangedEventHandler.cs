namespace Cytera.Mesa
{
    /// <summary>
    /// <para>
    /// Represents a method that handles data changed events.
    /// </para>
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="DataChangedEventArgs"/> that contains the event data.</param>
    public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);
}
