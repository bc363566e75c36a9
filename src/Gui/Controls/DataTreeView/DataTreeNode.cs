/*
 * Tree node that wraps one data object and shows it through a display strategy; its child data
 * come from a sub-data provider and are written into the node's DataList. RefreshDisplay is the
 * central step: it sets the text and image, using "cut" image keys while the node is cut, and
 * re-sorts the tree when the text changed. It then either loads the sub data or, in placeholder
 * mode, adds one placeholder item instead of the real sub data. Changing Data, IsCut or the
 * provider's HasSubData leads to RefreshDisplay, and the DataList's clear, remove and set events
 * collapse the node once the list is empty. Disposing drops the provider and clears the list
 * before Disposed is raised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
	public class DataTreeNode : TreeNode, IDataDisplayItem, IDataReference, IDisposeNotifier, IDisposable
	{	
		private object _Data;
		private DataList _DataList;
		private IDataDisplayStrategy _DataDisplayStrategy;
		private IDataTreeNodeSubDataProvider _SubDataProvider;

		private bool _UsePlaceHolderForSubData;

		/// <summary>
		/// Sentinel item added to the DataList in place of the real sub data;
		/// HasPlaceHolderForSubData finds it by Contains.
		/// </summary>
		internal readonly static object PlaceHolderForSubData = "<children>";
		
		private bool _IsDisposed;
		private bool _IsCut;

		public DataTreeNode(object data)
		{			
			// With non-null data this runs the change handling during construction, while the node
			// has no TreeView and no display strategy, so RefreshDisplay does nothing visible
			// then.
			Data = data;
		}

		#region Public Properties

		public virtual DataTreeView DataTreeView
		{
			get
			{
				return TreeView as DataTreeView;
			}
		}

		public object Data
		{
			get
			{
				return _Data;
			}
			set
			{				
				// Only null over null is skipped; assigning the same non-null object again still
				// runs the change handling.
				if(_Data != null || value != null)
				{
					object oldData = _Data;
					_Data = value;
					OnDataChanged(new DataChangedEventArgs(oldData, _Data));
				}
			}
		}

		public DataList DataList
		{
			get
			{
				return _DataList;
			}
			set
			{
				// The three handlers move from the old list to the new one, so only the current
				// list can collapse this node.
				if(DataList == value)
					return;

				if(_DataList != null)
				{
					_DataList.AfterSet -= new DataReference.Collections.DataListEventHandler(DataList_AfterSet);
					_DataList.Cleared -= new EventHandler(DataList_Cleared);
					_DataList.Removed -= new DataReference.Collections.DataListEventHandler(DataList_Removed);
				}

				_DataList = value;

				if(_DataList != null)
				{
					_DataList.AfterSet += new DataReference.Collections.DataListEventHandler(DataList_AfterSet);
					_DataList.Cleared += new EventHandler(DataList_Cleared);
					_DataList.Removed += new DataReference.Collections.DataListEventHandler(DataList_Removed);
				}
			}
		}

		public bool IsDisposed
		{
			get
			{
				return _IsDisposed;
			}
		}

		public Image Image
		{
			get
			{
				if(TreeView == null || TreeView.ImageList == null)
					return null;
				
				ImageList imageList = TreeView.ImageList;
				
				int idx = ImageIndex;
				string key = ImageKey;

				// A selected node uses its selected key and index.
				if(IsSelected)
				{
					idx = SelectedImageIndex;
					key = SelectedImageKey;
				}

				// A key found in the image list wins over the index; an index outside 0 to Count-1
				// yields null.
				if(key != null && imageList.Images.ContainsKey(key))
					return imageList.Images[key];
				
				if(idx >= 0 && idx < imageList.Images.Count)
					return imageList.Images[idx];
				
				return null;
			}
		}

		public bool IsCut
		{
			get
			{
				return _IsCut;
			}
			set
			{
				// A real change refreshes the display so the image switches between the "cut" keys
				// and the plain indexes.
				if(_IsCut == value)
					return;

				_IsCut = value;

				RefreshDisplay();

				OnIsCutChanged(EventArgs.Empty);
			}
		}

		#endregion
		
		#region Internal Properties
		
		internal IDataDisplayStrategy DataDisplayStrategy
		{
			get
			{
				return _DataDisplayStrategy;
			}
			set
			{
				_DataDisplayStrategy = value;
			}
		}

		internal IDataTreeNodeSubDataProvider SubDataProvider
		{
			get
			{
				return _SubDataProvider;
			}
			set
			{
				// Turning a provider or filter on or off refreshes the node.
				if (_SubDataProvider != null)
					_SubDataProvider.HasSubDataChanged -= new EventHandler(SubDataProvider_SubDataProviderEnabledChanged);
				// The HasSubDataChanged handler is taken off the old provider and put on the new
				// one, so only the current provider can trigger a refresh.
				_SubDataProvider = value;
				if (_SubDataProvider != null)
					_SubDataProvider.HasSubDataChanged += new EventHandler(SubDataProvider_SubDataProviderEnabledChanged);
			}
		}

		internal bool UsePlaceHolderForSubData
		{
			get
			{
				return _UsePlaceHolderForSubData;
			}
			set
			{
				_UsePlaceHolderForSubData = value;
			}
		}
		#endregion

		#region Public Events

		public event DataChangedEventHandler DataChanged;
		
		public event EventHandler Disposed;

		public event EventHandler IsCutChanged;
		
		#endregion
		
		#region Public Methods

		public virtual void RefreshDisplay()
		{
			if(TreeView != null)
				TreeView.BeginUpdate();

			if(DataDisplayStrategy != null)
			{
				string oldText = Text;
				Text = DataDisplayStrategy.GetText(this);
				
				int idx = DataDisplayStrategy.GetImageIndex(this);
				int selectedIdx = idx;
				// The selected image shows the same index as the normal image unless the strategy
				// is an IDataTreeNodeDisplayStrategy.
				if(DataDisplayStrategy is IDataTreeNodeDisplayStrategy)
				{
					selectedIdx = ((IDataTreeNodeDisplayStrategy) DataDisplayStrategy).GetSelectedImageIndex(this);
				}

				if(IsCut)
				{
					// Cut images are named by string keys built from the index, e.g. index 3 gives
					// key "3cut", which the tree's image list is searched for.
					ImageKey = idx + "cut";
					SelectedImageKey = selectedIdx + "cut";
				}
				else
				{
					ImageIndex = idx;
					SelectedImageIndex = selectedIdx;
				}
				
				// The tree re-sorts only when the text really changed, so a refresh that keeps the
				// same text leaves the order alone.
				if(TreeView != null && oldText != null && !oldText.Equals(Text))
					TreeView.Sort();
			}
						
			if(DataList != null && SubDataProvider != null)
			{
				// In placeholder mode one placeholder is added, and the node collapsed, when the
				// provider has sub data and there are no child nodes; the whole list is cleared
				// when a placeholder is present but there is no sub data left.
				if(UsePlaceHolderForSubData)
				{
					bool hasSubData = HasSubData();
					if(hasSubData && Nodes.Count == 0)
					{
						DataList.Add(PlaceHolderForSubData);
						Collapse(true);
					}
					else if(HasPlaceHolderForSubData() && !hasSubData)
					{
						DataList.Clear();
					}
				}
				else
				{
					SetSubDataNodes();
				}
			}
			
			if(TreeView != null)
				TreeView.EndUpdate();
		}

		public virtual bool HasSubData()
		{
			if(SubDataProvider != null)
				return SubDataProvider.HasSubData(this);
			
			return false;
		}

		public virtual object[] GetSubData()
		{
			if(SubDataProvider != null)
			{
				return SubDataProvider.GetSubData(this);
			}
			return null;
		}

		public virtual void SetSubDataNodes()
		{
			if(SubDataProvider != null)
			{	
				object[] subDataNodes = GetSubData();
				// Requires a non-null DataList; RefreshDisplay only calls this when DataList is
				// set.
				DataList.Set(subDataNodes);
			}
			else
			{
				DataList.Clear();
			}
		}

		public override string ToString()
		{
			return GetType().Name + ": {" + this.Data + "}";
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
		
		#region Protected Methods

		protected void Dispose(bool disposing)
		{
			// Managed cleanup and the Disposed event run only on an explicit Dispose, not from the
			// finalizer; the flag is set in both cases, so a second call does nothing.
			if ( !IsDisposed )
			{
				if ( disposing ) 
				{
					DisposeManagedResources();
					OnDisposed(EventArgs.Empty);
				}
			
				DisposeUnmanagedResources();
			}
			_IsDisposed = true;
		}

		protected virtual void DisposeManagedResources()
		{
			// Setting the provider to null also removes its HasSubDataChanged handler.
			SubDataProvider = null;
			if(DataList != null)
				DataList.Clear();
		}

		protected virtual void DisposeUnmanagedResources()
		{
		}
		#endregion
		
		#region Internal Methods

		internal bool HasPlaceHolderForSubData()
		{
			return DataList.Contains(PlaceHolderForSubData);
		}
		#endregion

		#region Protected Methods

		protected virtual void OnDataChanged(DataChangedEventArgs e)
		{
			// When the tree asks for full refreshes, the tree rebuilds instead, and DataChanged is
			// not raised on this path.
			if(DataTreeView != null && DataTreeView.FullRefreshOnDataChange)
			{
				DataTreeView.FullRefresh();
				return;
			}

			RefreshDisplay();

			if(DataChanged != null)
			{	
				DataChanged(this, e);
			}
		}

		protected virtual void OnDisposed(EventArgs e)
		{
			if(Disposed != null)
				Disposed(this, e);
		}

		protected virtual void OnIsCutChanged(EventArgs e)
		{		
			if(IsCutChanged != null)
				IsCutChanged(this, e);
		}

		#endregion

		private void SubDataProvider_SubDataProviderEnabledChanged(object sender, EventArgs e)
		{			
			RefreshDisplay();
		}

		private void CollapseLeaf()
		{
			// Collapses only when the change left the list empty.
			if(DataList.Count == 0)
				Collapse();
		}

		private void DataList_Removed(object sender, DataListEventArgs e)
		{
			CollapseLeaf();
		}

		private void DataList_Cleared(object sender, EventArgs e)
		{
			CollapseLeaf();
		}

		private void DataList_AfterSet(object sender, DataListEventArgs e)
		{
			CollapseLeaf();
		}
				
		/// <summary>
		/// The finalizer path runs only DisposeUnmanagedResources.
		/// </summary>
		~DataTreeNode()
		{
			Dispose(false);
		}

		#region IDataDisplayItem Members

		string IDataDisplayItem.Text
		{
			get{
				return Text;
			}
		}

		#endregion
	}
}
