/*
 * Creates DataListViewItem instances and DataListViewItem-typed arrays for code that builds data
 * references through IDataReferenceFactory.
 */
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
	/// <summary>
	/// Factory for creating DataListViewItems
	/// </summary>
	public class DataListViewItemFactory : IDataReferenceFactory
	{

		#region Constructor

		public DataListViewItemFactory()
		{
		}

		#endregion

		#region IDataReferenceFactory Members

		IDataReference IDataReferenceFactory.CreateDataReference(object data)
		{
			return new DataListViewItem(data);
		}

		IDataReference[] IDataReferenceFactory.CreateDataReferenceArray(int size)
		{
			// The array's runtime type is DataListViewItem[], so storing any other IDataReference
			// in it throws ArrayTypeMismatchException.
			return new DataListViewItem[size];
		}

		#endregion
	}
}
