namespace Cytera.Mesa.Gui.DataContainer.Synchronization
{
    /// <summary>
    /// <para>Represents a method that handles the data source events.</para>
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="DataSourceEventArgs">DataSourceEventArgs that contains the event</see></param>
    /// <seealso cref="DataSourceEventArgs" />
    public delegate void DataSourceEventHandler(object sender, DataSourceEventArgs e);
}
