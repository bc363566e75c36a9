/*
 * Column header that holds a display strategy and a compare strategy, both fixed at construction.
 * Each is exposed read-only through a virtual property, so a subclass can return a different one.
 */
using System.Windows.Forms;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
	public class DataListViewColumnHeader : ColumnHeader
	{
		private IDataDisplayStrategy _DataDisplayStrategy;
		private IDataListViewColumnDataCompareStrategy _DataCompareStrategy;

		public DataListViewColumnHeader(IDataDisplayStrategy dataDisplayStrategy, IDataListViewColumnDataCompareStrategy dataCompareStrategy)
		{
			_DataDisplayStrategy = dataDisplayStrategy;
			_DataCompareStrategy = dataCompareStrategy;
		}

		public virtual IDataDisplayStrategy DataDisplayStrategy
		{
			get
			{
				return _DataDisplayStrategy;
			}
		}

		public virtual IDataListViewColumnDataCompareStrategy DataCompareStrategy
		{
			get
			{
				return _DataCompareStrategy;
			}
		}
	}
}
