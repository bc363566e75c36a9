/*
 * Keeps the strip's selected items and the inner list of SelectedDataList in step in both
 * directions. A change to the strip's selection overwrites the inner list. Inserts, removes and
 * clears on the inner list reset each item's Selected flag. The _SynchronizingSelection flag makes
 * the side being written ignore the events its own write causes.
 */
namespace Cytera.Mesa.Gui.Controls.DataListStrip
{
	using System;
	using System.ComponentModel;

	using Cytera.Mesa.Gui.DataReference;
	using Cytera.Mesa.Gui.DataReference.Collections;

	/// <summary>
	/// Summary description for DataListStripControl.
	/// </summary>
	public class DataListStripControl : ListStripControl
	{
		#region Constructors and Destructors
		public DataListStripControl()
		{
		}
		#endregion Constructors and Destructors

		#region Properties and Events
		private DataList _DataList;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataList DataList
		{
			get
			{
				return _DataList;
			}
			// Once a list is set, any further assignment, including null, throws.
			set
			{
				if (_DataList != null)
				{
					throw new InvalidOperationException("DataList is already set");
				}
				_DataList = value;
			}
		}

		private DataList _SelectedDataList;
		/// <summary>
		/// Set while one side of the selection is copied to the other, so the copy is not echoed.
		/// </summary>
		private bool _SynchronizingSelection;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataList SelectedDataList
		{
			get
			{
				return _SelectedDataList;
			}
			// Handlers move from the old list to the new one. The new list's current contents are
			// not pushed to the strip until one side next changes.
			set
			{
				// The list follows the strip's selection, and the strip follows the list.
				if (_SelectedDataList != null)
				{
					_SelectedDataList.InnerList.Inserted -= new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Removed -= new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Cleared -= new EventHandler(SelectedDataListInnerList_Changed);
				}
				_SelectedDataList = value;
				if (_SelectedDataList != null)
				{
					_SelectedDataList.InnerList.Inserted += new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Removed += new DataReferenceListEventHandler(SelectedDataListInnerList_Changed);
					_SelectedDataList.InnerList.Cleared += new EventHandler(SelectedDataListInnerList_Changed);
				}
			}
		}
		#endregion Properties and Events

		#region Methods
		/// <summary>
		/// Both lists are emptied on disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					// Dispose of data lists
					if (this.DataList != null)
					{
						this.DataList.Clear();
					}
					if (SelectedDataList != null)
					{
						SelectedDataList.Clear();
					}
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (_SelectedDataList != null && !_SynchronizingSelection)
			{
				_SynchronizingSelection = true;
				try
				{
					// Rebuilds the inner list from scratch with Clear then AddRange, whose events
					// are ignored because the flag is set. base.OnSelectedIndexChanged still runs,
					// so strip subscribers see every change.
					ListStripItem[] selectedItems = SelectedItems.GetValues();
					IDataReference[] selectedReferences = new IDataReference[selectedItems.Length];
					selectedItems.CopyTo(selectedReferences, 0);
					_SelectedDataList.InnerList.Clear();
					_SelectedDataList.InnerList.AddRange(selectedReferences);
				}
				finally
				{
					_SynchronizingSelection = false;
				}
			}
			base.OnSelectedIndexChanged(e);
		}

		private void SelectedDataListInnerList_Changed(object sender, EventArgs e)
		{
			if (_SynchronizingSelection)
			{
				return;
			}
			_SynchronizingSelection = true;
			try
			{
				// Selected is written on every item; any selection change this raises skips the
				// copy back because the flag is still set.
				foreach (ListStripItem item in Items.GetValues())
				{
					item.Selected = _SelectedDataList.InnerList.Contains((IDataReference)item);
				}
			}
			finally
			{
				_SynchronizingSelection = false;
			}
		}
		#endregion Methods
	}
}
