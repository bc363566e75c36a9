namespace Cytera.Mesa.Gui.DataReference.Collections
{
	/// <summary>
	/// <para>Represents a method that handles the data list events.</para>
	/// </summary>
	public delegate void DataListEventHandler(object sender, DataListEventArgs e );

	/// <summary>
	/// <para>Represents a method that handles the data reference list events.</para>
	/// </summary>
	public delegate void DataReferenceListEventHandler(object sender, DataReferenceListEventArgs e );

    /// <summary>
    /// Reports that an item's Data changed, so list listeners need not watch each reference.
    /// </summary>
    public delegate void DataReferenceDataChangedEventHandler(object sender, DataReferenceDataChangedEventArgs e);
}
