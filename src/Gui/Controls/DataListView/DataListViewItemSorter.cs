using System;
using System.Collections;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
	/// <summary>
	/// Provides a class that compares two items in a <see cref="DataListView"/> control.
	/// </summary>
	public sealed class DataListViewItemSorter : IComparer
	{
		/// <summary>
		///   Holds a reference to the wrapped data list view itself.
		/// </summary>
		private DataListView _DataListView;

		/// <summary>
		///   Indicates the index of the primary column being used for sorting.
		/// </summary>
		private int _PrimaryCompareColumnIndex;

		/// <summary>
		///   Indicates the index of the secondary column being used for sorting.
		/// </summary>
		private int _SecondaryCompareColumnIndex;

		/// <summary>
		///   Indicates the sort order to use when comparing items.
		/// </summary>
		private SortOrder _SortOrder;

		/// <summary>
		///   Occurs after the data list view has been sorted by a column click.
		/// </summary>
		public event EventHandler AfterSort;


		/// <summary>
		///   Initializes a new instance of the <see cref="DataListViewItemSorter" />
		///   class that takes in the <paramref name="dataListView"/> to sort for.
		/// </summary>
		/// <param name="dataListView">The <see cref="DataListView"/> to sort for.</param>
		/// <remarks>
		///   <para>The default column to sort is the first column and the default sort order
		///     is ascending.</para>
		/// </remarks>
		public DataListViewItemSorter(DataListView dataListView)
		{
			_DataListView = dataListView;
			_PrimaryCompareColumnIndex = 0;
			// -1 means no secondary column; Compare skips any index out of range.
			_SecondaryCompareColumnIndex = -1;
			_SortOrder = SortOrder.Ascending;
			_DataListView.ColumnClick +=
				new ColumnClickEventHandler(DataListView_ColumnClick);
		}

		/// <summary>
		///   Gets the <see cref="DataListView"/> for which this sorter is comparing list items.
		/// </summary>
		public DataListView DataListView
		{
			get
			{
				return _DataListView;
			}
		}

		/// <summary>
		///   Gets or sets the primary column to use when performing a sort.
		/// </summary>
		/// <remarks>
		///   <para>The primary column is the first column &quot;clicked&quot;.</para>
		/// </remarks>
		public int PrimaryCompareColumnIndex
		{
			get
			{
				return _PrimaryCompareColumnIndex;
			}
			set
			{
				_PrimaryCompareColumnIndex = value;
			}
		}

		/// <summary>
		///   Gets or sets the secondary column to use when performing a sort.
		/// </summary>
		/// <remarks>
		///   <para>The secondary column is the second column &quot;clicked&quot;.</para>
		/// </remarks>
		public int SecondaryCompareColumnIndex
		{
			get
			{
				return _SecondaryCompareColumnIndex;
			}
			set
			{
				_SecondaryCompareColumnIndex = value;
			}
		}

		/// <summary>
		///   Gets or sets the sort order to use when performing a sort.
		/// </summary>
		/// <remarks>
		///   <para>The default is ascending.</para>
		/// </remarks>
		public SortOrder SortOrder
		{
			get
			{
				return _SortOrder;
			}
			set
			{
				_SortOrder = value;
			}
		}
		/// <summary>
		/// 	<para>Resets the current sorter state to exhibit natural order.</para>
		/// </summary>
		public void Reset()
		{
			// With the primary index at -1 Compare always returns 0, leaving items in natural
			// order.
			PrimaryCompareColumnIndex = -1;
			SecondaryCompareColumnIndex = -1;
			SortOrder = SortOrder.None;
		}

		/// <summary>
		///   Compares two items.
		/// </summary>
		/// <param name="x">First item to compare.</param>
		/// <param name="y">Second item to compare.</param>
		/// <returns><c>-1</c> if <paramref name="x"/> precedes <paramref name="y"/>,
		///   <c>1</c> if <paramref name="y"/> precedes <paramref name="x"/>, and 
		///   <c>0</c> if they are equal.</returns>
		public int Compare(object x, object y)
		{
			DataListViewItem itemX = x as DataListViewItem;
			DataListViewItem itemY = y as DataListViewItem;
			int comparison = 0;
			// An out-of-range primary index means every pair compares equal.
			if (PrimaryCompareColumnIndex >= 0 &&
				PrimaryCompareColumnIndex < DataListView.AllColumns.Count)
			{
				DataListViewColumnHeader primaryColumn =
					DataListView.AllColumns[PrimaryCompareColumnIndex] as
					DataListViewColumnHeader;
				comparison = Compare(primaryColumn, itemX, itemY);
				// The secondary column only breaks ties on the primary one.
				if (comparison == 0 &&
					SecondaryCompareColumnIndex >= 0 &&
					SecondaryCompareColumnIndex < DataListView.AllColumns.Count)
				{
					DataListViewColumnHeader secondaryColumn =
						DataListView.AllColumns[SecondaryCompareColumnIndex] as
						DataListViewColumnHeader;
					comparison = Compare(secondaryColumn, itemX, itemY);
				}
				// Descending negates the combined result, so both columns reverse together.
				if (SortOrder == SortOrder.Descending)
				{
					comparison = -comparison;
				}
			}
			return comparison;
		}

		/// <summary>
		///   Raises the <see cref="AfterSort" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		/// <summary>
		/// A column without a compare strategy orders no items.
		/// </summary>
		private static int Compare(DataListViewColumnHeader column, DataListViewItem x, DataListViewItem y)
		{
			if (column.DataCompareStrategy == null)
			{
				return 0;
			}
			return column.DataCompareStrategy.Compare(column, x, y);
		}

		private void OnAfterSort(EventArgs e)
		{
			if (AfterSort != null)
			{
				AfterSort(this, e);
			}
		}

		/// <summary>
		///   Handles the ColumnClick event of the DataListView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ColumnClickEventArgs"/>
		/// instance containing the event data.</param>
		private void DataListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			int columnIndex = e.Column;
			ColumnHeader columnHeader = DataListView.Columns[columnIndex];
			// ColumnClick gives a display index; it is mapped into AllColumns, which is the index
			// space Compare uses.
			columnIndex = DataListView.AllColumns.IndexOf(columnHeader);
			// Clicking the current primary column toggles direction; None goes to Ascending.
			if (columnIndex == PrimaryCompareColumnIndex)
			{
				switch (SortOrder)
				{
				case SortOrder.Ascending:
					{
						SortOrder = SortOrder.Descending;
						break;
					}
				case SortOrder.None:
				case SortOrder.Descending:
					{
						SortOrder = SortOrder.Ascending;
						break;
					}
				}
			}
			else
			{
				// The former primary becomes the tiebreaker, so the last two clicked columns drive
				// the sort.
				SecondaryCompareColumnIndex = PrimaryCompareColumnIndex;
				PrimaryCompareColumnIndex = columnIndex;
				SortOrder = SortOrder.Ascending;
			}
			// AfterSort is raised only after the data has been re-sorted.
			DataListView.SortData();
			OnAfterSort(EventArgs.Empty);
		}
	}
}
