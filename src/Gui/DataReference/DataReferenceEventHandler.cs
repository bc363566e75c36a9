namespace Cytera.Mesa.Gui.DataReference
{
	/// <summary>
	/// <para>Represents a method that handles the data reference events.</para>
	/// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="DataReferenceEventArgs">data reference event data.</see></param>
    /// <seealso cref="DataReferenceEventArgs" />
    public delegate void DataReferenceEventHandler(object sender, DataReferenceEventArgs e);
}
