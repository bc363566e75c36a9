/*
 * Shows DataDisplayItem objects in an owner-drawn list, taking each row's text and image from the
 * item itself, and keeps a second DataList in step with the box's selection in both directions.
 * Selecting in the box rewrites the selected list's inner list, while inserting, removing or
 * clearing that inner list reselects the matching rows. A flag shared by both handlers stops each
 * side's update from being copied straight back. Changes to the bound DataList repaint the box.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;


namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>A ListBox that is similar to a LookupListBox.</summary>
	public class DataListBox : BetterListBox
	{
		#region Fields

		private DataList _DataList;
		private DataList _SelectedDataList;
		/// <summary>
		/// Set while one side of the selection is copied to the other, so the copy is not echoed.
		/// </summary>
		private bool _SynchronizingSelection;

		#endregion



		#region Constructors

		public DataListBox()
			: base()
		{
		}

		#endregion



		#region Public Properties

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public DataList DataList
		{
			get
			{
				return _DataList;
			}
			set
			{
				_DataList = value;
				if (_DataList != null)
				{
					// Edits to the assigned list raise DataChanged, which repaints the box.
					_DataList.DataChanged += new DataChangedEventHandler(DataList_DataChanged);
				}
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public DataList SelectedDataList
		{
			get
			{
				return _SelectedDataList;
			}
			set
			{
				// The list follows the list box's selection, and the list box follows the list.
				if (_SelectedDataList != null)
				{
					// Detaches from the previous inner list first, so a list that is no longer
					// assigned cannot drive this box's selection.
					_SelectedDataList.InnerList.Inserted -= new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Removed -= new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Cleared -= new System.EventHandler(SelectedDataListInnerList_Changed);
				}
				_SelectedDataList = value;
				if (_SelectedDataList != null)
				{
					// Insert, remove and clear all go to one handler, which recomputes the whole
					// selection rather than applying the single change.
					_SelectedDataList.InnerList.Inserted += new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Removed += new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Cleared += new System.EventHandler(SelectedDataListInnerList_Changed);
				}
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public virtual DataDisplayItem SelectedDataDisplayItem
		{
			get
			{
				return ((DataDisplayItem)SelectedItem);
			}
		}

		#endregion

		#region Public Methods

		public virtual DataDisplayItem GetDataDisplayItem(int index)
		{
			// Returns null for an index outside Items, such as -1 when nothing is selected.
			if (index < 0 || index >= Items.Count)
			{
				return null;
			}
			return ((DataDisplayItem)Items[index]);
		}

		public override string GetItemText(int index)
		{
			return GetDataDisplayItem(index).Text;
		}

		public override Image GetItemImage(int index)
		{
			return GetDataDisplayItem(index).Image;
		}

		#endregion



		#region Other Events

		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				if (disposing) // Dispose of managed resources.
				{
					// Both lists are cleared only when disposing managed resources and only on the
					// first call, since a second call finds IsDisposed set.
					if (DataList != null) // Clear the lookup reference items if not null before we are disposed.
					{
						DataList.Clear();
					}

					if (SelectedDataList != null) // Clear the lookup reference items if not null before we are disposed.
					{
						SelectedDataList.Clear();
					}
				}
			}
			base.Dispose(disposing);
		}

		private void DataList_DataChanged(object sender, DataChangedEventArgs e)
		{
			Refresh();
		}

		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			if (_SelectedDataList != null && !_SynchronizingSelection)
			{
				// Set before the inner list is rewritten, so the Cleared and Inserted events that
				// the rewrite may raise are ignored by SelectedDataListInnerList_Changed instead
				// of reselecting rows mid-copy.
				_SynchronizingSelection = true;
				try
				{
					// Selected items are copied into an IDataReference array, so each selected
					// item must be an IDataReference; Clear then AddRange replaces the list's
					// contents with the current selection.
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
			base.OnSelectedIndexChanged(e);
		}

		private void SelectedDataListInnerList_Changed(object sender, System.EventArgs e)
		{
			if (_SynchronizingSelection)
			{
				return;
			}
			_SynchronizingSelection = true;
			try
			{
				// Each row is selected exactly when the inner list contains it, e.g. an inner list
				// holding rows 0 and 2 of three selects those and deselects row 1; SetSelected can
				// raise OnSelectedIndexChanged, which the flag makes skip copying back.
				for (int index = 0; index < Items.Count; index++)
				{
					SetSelected(index, _SelectedDataList.InnerList.Contains((IDataReference)Items[index]));
				}
			}
			finally
			{
				_SynchronizingSelection = false;
			}
		}

		#endregion
	}
}
