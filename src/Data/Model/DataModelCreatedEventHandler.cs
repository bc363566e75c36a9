namespace Cytera.Mesa.Data.Model
{
	/// <summary>
	/// Represents the method that handles data model creation events.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A DataModelCreatedEventArgs that contains the creation event data.</param>
	/// <seealso cref="Cytera.Mesa.Data.Model.DataModelCreatedEventArgs" />
	public delegate void DataModelCreatedEventHandler(object sender, DataModelCreatedEventArgs e);
}
