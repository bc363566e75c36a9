/*
 * Wraps each data object in a DataListStripItem for the data reference layer, with every item
 * sharing the one display strategy passed in.
 */
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataListStrip
{
	public class DataListStripItemFactory : IDataReferenceFactory
	{
		private IDataDisplayStrategy _DataDisplayStrategy;

		public DataListStripItemFactory(IDataDisplayStrategy dataDisplayStrategy)
		{
			_DataDisplayStrategy = dataDisplayStrategy;
		}

		public IDataDisplayStrategy DataDisplayStrategy
		{
			get
			{
				return _DataDisplayStrategy;
			}
		}

		#region IDataReferenceFactory Members

		IDataReference IDataReferenceFactory.CreateDataReference(object data)
		{
			return new DataListStripItem(data, DataDisplayStrategy);
		}

		IDataReference[] IDataReferenceFactory.CreateDataReferenceArray(int size)
		{
			// The array's runtime type is DataListStripItem[], so storing any other IDataReference
			// in it throws ArrayTypeMismatchException.
			return new DataListStripItem[size];
		}

		#endregion
	}
}
