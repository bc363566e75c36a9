/*
 * Adapts a DataList to IDataReferenceFactory by asking the list for single references and passing
 * array creation to the list's own DataReferenceFactory.
 */
namespace Cytera.Mesa.Gui.DataReference.Collections
{
	public class DataListDataReferenceFactory : IDataReferenceFactory
	{
		private DataList _DataList;

		public DataListDataReferenceFactory(DataList dataList)
		{
			_DataList = dataList;
		}

		public DataList DataList
		{
			get { return _DataList; }
		}

		/// <summary>
		/// An explicit implementation, callable only through an interface reference.
		/// </summary>
		IDataReference IDataReferenceFactory.CreateDataReference(object data)
		{
			return DataList.GetDataReferenceForData(data);
		}

		IDataReference[] IDataReferenceFactory.CreateDataReferenceArray(int size)
		{
			return DataList.DataReferenceFactory.CreateDataReferenceArray(size);
		}
	}
}
