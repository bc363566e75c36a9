/*
 * Event data that carries a data-changed event together with the data reference it came from, for
 * listeners on a collection of references.
 */
namespace Cytera.Mesa.Gui.DataReference.Collections
{
	public class DataReferenceDataChangedEventArgs : DataReferenceEventArgs
	{
		private DataChangedEventArgs _DataChangedEventArgs;

		public DataReferenceDataChangedEventArgs(IDataReference dataReference, DataChangedEventArgs e)
			: base(dataReference) 
		{
			_DataChangedEventArgs = e;
		}

		public DataChangedEventArgs DataChangedEventArgs {
			get {
				return _DataChangedEventArgs;
			}
		}
	}
}
