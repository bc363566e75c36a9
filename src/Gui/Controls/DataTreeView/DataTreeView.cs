/*
 * Extends BetterTreeView to display a DataList of DataTreeNode items and to find the node holding
 * a given data object. Lookup checks a list's own references, then recurses depth-first into each
 * node's child DataList. Nodes that load children lazily hold a placeholder until OnBeforeExpand
 * fills them. When a sub-data provider of the attached DataTreeNodeFactory raises
 * HasSubDataChanged, FullRefresh rebuilds the list while keeping the visible state, and selection,
 * expand, collapse and check changes make the affected node refresh its display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Controls.DataListView;
using Cytera.Mesa.Gui.DataReference.Collections;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
	public class DataTreeView : BetterTreeView, IDataListDescriptorFactory
	{
		#region Properties

		private DataList _DataList;
		/// <summary>
		/// This is only used internally.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public DataList DataList
		{
			get { return _DataList; }
			set
			{
				// The list can be assigned only once; any later assignment, even null, throws
				// while a list is held, but assigning null first leaves it open to be set later.
				if (_DataList != null)
				{
					throw new InvalidOperationException("DataList is already set");
				}
				_DataList = value;

				if (_DataList != null)
				{
					RegisterWithDataList();
				}
			}
		}

		private DataTreeNodeFactory _DataTreeNodeFactory;
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public DataTreeNodeFactory DataTreeNodeFactory
		{
			get { return _DataTreeNodeFactory; }
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public object SelectedData
		{
			// Returns null when nothing is selected or the selected node is not a DataTreeNode.
			get
			{
				DataTreeNode node = this.SelectedNode as DataTreeNode;
				if (node == null)
				{
					return null;
				}
				return node.Data;
			}
			set
			{
                // Null clears the selection and raises AfterSelect with a null node; the lookup
                // below then finds nothing for null, so no other change follows.
                if (value == null && this.SelectedNode != null)
                {
                    SelectedNode = null;
                    OnAfterSelect(new TreeViewEventArgs(null));
                }

				// Data not found in the tree leaves the selection unchanged; a found node is first
				// scrolled into view, expanding its ancestors, and then selected.
				DataTreeNode node = this.GetNodeForData(value);
				if (node != null)
				{
					node.EnsureVisible();
					this.SelectedNode = node;
				}
			}
		}

		private IDataTreeViewDataListDescriptorFactory _DataListDescriptorFactory;
		public IDataTreeViewDataListDescriptorFactory DataListDescriptorFactory
		{
			get { return _DataListDescriptorFactory; }
			set	{ _DataListDescriptorFactory = value; }
		}

		private bool _FullRefreshOnDataChange;
		public bool FullRefreshOnDataChange
		{
			get { return _FullRefreshOnDataChange; }
			set { _FullRefreshOnDataChange = value; }
		}
		#endregion


		#region Construction

		public DataTreeView() : base()
		{
		}

		#endregion


		#region Public Methods

		public DataTreeNode GetNodeForData(object data)
		{
			return GetNodeForData(data, DataList);
		}

		/// <summary>
		/// DataList must be set. The items are copied out, the list is cleared and refilled with
		/// the same items, and the finally block restores captured visible state, redraw and cursor
		/// even when refilling throws.
		/// </summary>
		public void FullRefresh()
		{
			Cursor savecursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			this.BeginUpdate();
			TreeViewVisibleState state = TreeViewVisibleState.Capture(this);
			try
			{
				// Update
				object[] a = new object[this.DataList.Count];
				this.DataList.CopyTo(a);
				this.DataList.Clear();
				this.DataList.Set(a);
			}
			finally
			{
				state.Apply(this);
				this.EndUpdate();
				this.Cursor = savecursor;
			}
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Null data, the placeholder object and a missing list all yield null. Every item in the
		/// lists must be a DataTreeNode or the casts throw. Example: data held two levels down is
		/// found by searching the top list, then the first child list, and so on depth-first,
		/// returning the first match.
		/// </summary>
		protected DataTreeNode GetNodeForData(object data, DataList dataList)
		{
			if (data == null || data == DataTreeNode.PlaceHolderForSubData || dataList == null)
			{
				return null;
			}
			else
			{
				DataTreeNode dataReference = (DataTreeNode)dataList.GetDataReferenceForData(data);
				if (dataReference != null)
				{
					return dataReference;
				}
				else
				{
					IDataReferenceList innerList = dataList.InnerList;
					foreach (DataTreeNode node in innerList)
					{
						dataReference = GetNodeForData(data, node.DataList);
						if (dataReference != null)
						{
							return dataReference;
						}
					}
					return null;
				}
			}
		}

		#endregion


		#region Cleanup

		/// <summary>
		/// Detaches from the data list and clears it, and unsubscribes from the providers of the
		/// factory held at this moment.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					if (DataList != null)
					{
						UnregisterFromDataList();
						DataList.Clear();
					}

					UnregisterFromDataTreeNodeFactory();
				}
			}
			base.Dispose(disposing);
		}
		#endregion


		#region Event Raisers

		/// <summary>
		/// Lazy children are created before the base call so BeforeExpand handlers and the
		/// expansion see the real nodes; every node is assumed to be a DataTreeNode.
		/// </summary>
		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			DataTreeNode node = (DataTreeNode)e.Node;
			if (node.UsePlaceHolderForSubData && node.HasPlaceHolderForSubData())
			{
				Cursor savecursor = this.Cursor;
				this.Cursor = Cursors.WaitCursor;
				this.BeginUpdate();
				try
				{
					node.SetSubDataNodes();
				}
				finally
				{
					this.EndUpdate();
					this.Cursor = savecursor;
				}
			}

			base.OnBeforeExpand(e);
		}

		/// <summary>
		/// The node may be null when the selection was cleared, hence the soft cast.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);

			DataTreeNode node = e.Node as DataTreeNode;
			if (node != null)
			{
				node.RefreshDisplay();
			}
		}

		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			base.OnAfterExpand(e);

			DataTreeNode node = (DataTreeNode)e.Node;
			node.RefreshDisplay();
		}

		protected override void OnAfterCollapse(TreeViewEventArgs e)
		{
			base.OnAfterCollapse(e);

			DataTreeNode node = (DataTreeNode)e.Node;
			node.RefreshDisplay();
		}

		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			base.OnAfterCheck(e);

			DataTreeNode node = (DataTreeNode)e.Node;
			node.RefreshDisplay();
		}

		#endregion


		#region IDataListDescriptorFactory Member

		public IDataListDescriptor CreateDataListDescriptor()
		{
			if (this.DataListDescriptorFactory != null)
			{
				return this.DataListDescriptorFactory.CreateDataListDescriptor(this);
			}
			return null;
		}

		#endregion


		#region Internal Methods
		
		/// <summary>
		/// Each call subscribes this view to every provider in the factory's map.
		/// </summary>
		internal void SetDataTreeNodeFactory(DataTreeNodeFactory dataTreeNodeFactory)
		{
			this._DataTreeNodeFactory = dataTreeNodeFactory;
			RegisterWithDataTreeNodeFactory();
		}

		#endregion

		#region Framework Event Handlers

		/// <summary>
		/// Any provider change rebuilds the whole tree rather than one branch.
		/// </summary>
		private void SubDataProvider_HasSubDataChanged(object sender, EventArgs e)
		{
			FullRefresh();
		}

		#endregion

		#region Framework Methods

		protected virtual void RegisterWithDataList()
		{
		}

		protected virtual void UnregisterFromDataList()
		{
		}

		/// <summary>
		/// Removal elsewhere with a new delegate works because delegates compare equal by target
		/// and method.
		/// </summary>
		protected virtual void RegisterWithDataTreeNodeFactory()
		{
			if (this.DataTreeNodeFactory != null)
			{
				if (this.DataTreeNodeFactory.SubDataProviderMap != null)
				{
					foreach (IDataTreeNodeSubDataProvider provider in this.DataTreeNodeFactory.SubDataProviderMap.AllDataTreeNodeSubDataProviders)
					{
						provider.HasSubDataChanged += new EventHandler(this.SubDataProvider_HasSubDataChanged);
					}
				}
			}
		}

		protected virtual void UnregisterFromDataTreeNodeFactory()
		{
			if (this.DataTreeNodeFactory != null)
			{
				if (this.DataTreeNodeFactory.SubDataProviderMap != null)
				{
					foreach (IDataTreeNodeSubDataProvider provider in this.DataTreeNodeFactory.SubDataProviderMap.AllDataTreeNodeSubDataProviders)
					{
						provider.HasSubDataChanged -= new EventHandler(this.SubDataProvider_HasSubDataChanged);
					}
				}
			}
		}

		#endregion
	}
}
