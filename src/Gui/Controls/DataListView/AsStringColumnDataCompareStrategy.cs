/*
 * Orders list view rows by the text of their sub-items in one column, ignoring case unless
 * constructed with false.
 */
using System;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
	public class AsStringColumnDataCompareStrategy : IDataListViewColumnDataCompareStrategy
	{
		private bool _IgnoreCase;

		public AsStringColumnDataCompareStrategy() : this(true)
		{}

		public AsStringColumnDataCompareStrategy(bool ignoreCase)
		{
			IgnoreCase = ignoreCase;
		}

		#region IDataListViewColumnDataCompareStrategy Members

		public bool IgnoreCase
		{
			get
			{
				return _IgnoreCase;
			}

			set
			{
				_IgnoreCase = value;
			}
		}

		/// <summary>
		/// Reads the column's index from the header and compares that sub-item's text in both rows.
		/// </summary>
		public virtual int Compare(DataListViewColumnHeader columnHeader, DataListViewItem x, DataListViewItem y)
		{
			int columnIndex = columnHeader.Index;
			// An index outside either row's sub-items makes the rows compare equal (0) instead of
			// throwing; for example, index 3 on a row with three sub-items.
			if (columnIndex < 0 ||
				columnIndex >= x.SubItems.Count ||
				columnIndex >= y.SubItems.Count)
			{
				return 0;
			}

			string xItemAsString = x.SubItems[columnIndex].Text;
			string yItemAsString = y.SubItems[columnIndex].Text;
			return String.Compare(xItemAsString, yItemAsString, IgnoreCase);
		}

		#endregion
	}
}
