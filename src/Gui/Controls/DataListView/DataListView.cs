/*
 * Keeps a list view and two DataSets in step. DataList writes its references into the view's Items
 * through DataListViewItemFactory, so each data object is one DataListViewItem, and
 * SelectedDataList holds the selected items. Event handlers copy the selection in either
 * direction, and _SynchronizingSelection stops each copy from triggering the handler for the other
 * direction. Sorting uses the DataListViewItemSorter, which SortData installs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
	/// <summary>
	/// A list view bound to a DataList: each data object is a DataListViewItem whose columns are
	/// DataListViewColumnHeaders, and SelectedDataList follows the view's selection both ways.
	/// </summary>
	public class DataListView : BetterListView
	{
		private DataList _DataList;
		private DataList _SelectedDataList;
		private DataListViewItemSorter _DataListViewItemSorter;
		/// <summary>
		/// Set while one side of the selection is copied to the other, so the copy is not echoed.
		/// </summary>
		private bool _SynchronizingSelection;

		public DataListView() : base()
		{
			// A DataSet, so data is found by hash lookup.
			_DataList = new DataSet(new DefaultDataReferenceList(Items), new DataListViewItemFactory());
			_DataList.InnerList.Inserted += new DataReferenceListEventHandler(DataListInnerList_Inserted);

			// The handlers below cast each selected reference to ListViewItem, so the references
			// made here must be the view's own items.
			_SelectedDataList = new DataSet(new SelectionDataReferenceList(), new DataListDataReferenceFactory(_DataList));
			// Inserted and Removed share one handler, which reads the item's membership afterwards
			// instead of the event kind.
			_SelectedDataList.InnerList.Inserted += new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
			_SelectedDataList.InnerList.Removed += new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
			_SelectedDataList.InnerList.Cleared += new EventHandler(SelectedDataListInnerList_Cleared);

			_DataListViewItemSorter = new DataListViewItemSorter(this);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataList DataList
		{
			get { return _DataList; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataList SelectedDataList
		{
			get { return _SelectedDataList; }
		}

		[Browsable(false)]
		public DataListViewItemSorter DataListViewItemSorter
		{
			get { return _DataListViewItemSorter; }
		}

		public void SortData()
		{
			// The sorter is assigned on every call, so it is back in place even if
			// ListViewItemSorter was replaced.
			ListViewItemSorter = _DataListViewItemSorter;
			Sort();
		}

		public void EnsureVisible(object data)
		{
			// Data not in the list, or whose reference is not a DataListViewItem, is ignored.
			DataListViewItem item = _DataList.GetDataReferenceForData(data) as DataListViewItem;
			if (item != null)
			{
				item.EnsureVisible();
			}
		}

		public void EnsureVisible(object[] data)
		{
			foreach (object datum in data)
			{
				EnsureVisible(datum);
			}
		}

		protected override void OnColumnVisiblilityChanged(EventArgs e)
		{
			// Each item redraws its cells for the new set of visible columns.
			foreach (DataListViewItem item in Items)
			{
				item.RefreshDisplay();
			}
			base.OnColumnVisiblilityChanged(e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (!_SynchronizingSelection)
			{
				_SynchronizingSelection = true;
				try
				{
					// Copies the whole selection to the data side, clearing first and then adding
					// everything, while the flag keeps the inner list's events from selecting
					// items back.
					IDataReference[] selectedItems = new IDataReference[SelectedItems.Count];
					SelectedItems.CopyTo(selectedItems, 0);
					_SelectedDataList.InnerList.Clear();
					_SelectedDataList.InnerList.AddRange(selectedItems);
				}
				finally
				{
					_SynchronizingSelection = false;
				}
			}
			// The base class raises SelectedIndexChanged only after SelectedDataList is already up
			// to date.
			base.OnSelectedIndexChanged(e);
		}

		protected override void Dispose(bool disposing)
		{
			// Both lists are cleared only on the first explicit dispose.
			if (!IsDisposed && disposing)
			{
				_SelectedDataList.Clear();
				_DataList.Clear();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A new item's text is filled in as soon as it is inserted.
		/// </summary>
		private void DataListInnerList_Inserted(object sender, DataReferenceListEventArgs e)
		{
			((DataListViewItem)e.DataReference).RefreshDisplay();
		}

		private void SelectedDataListInnerList_Changed(object sender, DataReferenceListEventArgs e)
		{
			if (!_SynchronizingSelection)
			{
				_SynchronizingSelection = true;
				try
				{
					ListViewItem item = (ListViewItem)e.DataReference;
					// Selected follows whether the item is still in the list: true after an
					// insert, false after a remove.
					item.Selected = _SelectedDataList.InnerList.Contains(e.DataReference);
				}
				finally
				{
					_SynchronizingSelection = false;
				}
			}
		}

		private void SelectedDataListInnerList_Cleared(object sender, EventArgs e)
		{
			if (!_SynchronizingSelection)
			{
				_SynchronizingSelection = true;
				try
				{
					// Clearing the selected data list deselects every item in the view.
					SelectedItems.Clear();
				}
				finally
				{
					_SynchronizingSelection = false;
				}
			}
		}
	}
}
