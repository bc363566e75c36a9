/*
 * Pairs a tree view with a streaming list view in a horizontal strip, with a splitter between
 * them, and keeps the list showing whatever the tree describes. The tree's AfterSelectDelay event
 * and the AfterSet event of its data list both call StartListLoad. StartListLoad asks the tree for
 * a list descriptor and streams it into the list view. Disposal unhooks these events before
 * disposing the three child controls.
 */
namespace Cytera.Mesa.Gui.Controls
{
	using System.Drawing;

	using Cytera.Mesa.Collections;
	using Cytera.Mesa.Gui.Controls.DataListView;
	using Cytera.Mesa.Gui.Controls.DataTreeView;
	using Cytera.Mesa.Gui.DataContainer;
	using Cytera.Mesa.Gui.Util;

	/// <summary>
	/// This is a minimal data explorer control
	/// It should work for most simple usages
	/// But folks will probably derive from it to do real work 
	/// That's how Shared stuff.
	/// </summary>
	public class DataExplorerControl : StripControl
	{
		#region Constructors and Destructors
		public DataExplorerControl(DataTreeView.DataTreeView dataTreeView, StreamingDataListView streamingDataListView)
		{
			_DataTreeView = dataTreeView;
			_StreamingDataListView = streamingDataListView;

			// Both views spring in both directions and start with half the space each, never
			// narrower than 10 pixels; the splitter keeps a fixed 4-pixel thickness.
			this.SuspendLayout();

			this.PaddingBorder = new Border(1, SystemColors.ControlDark);
			this.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.SpringDivisionMode = SpringDivisionMode.Specified;
			this.BackColor = SystemColors.Control;
			this.Size = new System.Drawing.Size(200, 200);

			this.Controls.Add(_DataTreeView);
			this.SetHeightSpring(_DataTreeView, true);
			this.SetWidthSpring(_DataTreeView, true);
			this.SetSpringPercentage(_DataTreeView, .5f);
			this.SetMinimumSpringSize(_DataTreeView, new System.Drawing.Size(10, 0));

			_SplitterControl = new SplitterControl();
			_SplitterControl.Thickness = 4;
			this.Controls.Add(_SplitterControl);

			this.Controls.Add(_StreamingDataListView);
			this.SetHeightSpring(_StreamingDataListView, true);
			this.SetWidthSpring(_StreamingDataListView, true);
			this.SetSpringPercentage(_StreamingDataListView, .5f);
			this.SetMinimumSpringSize(_StreamingDataListView, new System.Drawing.Size(10, 0));

			this.ResumeLayout(false);

			// Initialize the data container to be the one registered with the control
			DataContainer dataContainer = DataContainerManager.Instance[_StreamingDataListView];
			if (dataContainer != null)
			{
				DataContainerManager.Instance[this] = dataContainer;
			}

			// These virtual calls run during construction, so an override in a derived class runs
			// before that class's constructor body.
			RegisterWithDataTreeView();
			RegisterWithStreamingDataListView();

			// Loads once up front so the list reflects the tree's initial state.
			StartListLoad();
		}
		#endregion Constructors and Destructors

		#region Properties and Events
		private DataTreeView.DataTreeView _DataTreeView;
		public DataTreeView.DataTreeView DataTreeView
		{
			get
			{
				return _DataTreeView;
			}
		}

		private StreamingDataListView _StreamingDataListView;
		public StreamingDataListView StreamingDataListView
		{
			get
			{
				return _StreamingDataListView;
			}
		}

		private SplitterControl _SplitterControl;

		/// <summary>
		/// Reads from the list view only, while writing sets both views.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return this.StreamingDataListView.ReadOnly;
			}
			set
			{
				this.DataTreeView.ReadOnly = value;
				this.StreamingDataListView.ReadOnly = value;
			}
		}
		#endregion Properties and Events

		#region Methods
		/// <summary>
		/// With no descriptor, the list stops any running load and is emptied instead of keeping
		/// stale rows.
		/// </summary>
		public void StartListLoad()
		{
			IDataListDescriptor dataListDescriptor = this.DataTreeView.CreateDataListDescriptor();
			if (dataListDescriptor != null)
			{
				this.StreamingDataListView.StartLoad(dataListDescriptor);
			}
			else
			{
				this.StreamingDataListView.StopLoad();
				this.StreamingDataListView.DataList.Clear();
			}
		}
		protected virtual void RegisterWithDataTreeView()
		{
			_DataTreeView.AfterSelectDelay += new System.Windows.Forms.TreeViewEventHandler(DataTreeView_AfterSelectDelay);
			_DataTreeView.DataList.AfterSet += new Cytera.Mesa.Gui.DataReference.Collections.DataListEventHandler(DataTreeViewDataList_AfterSet);
		}
		protected virtual void UnregisterFromDataTreeView()
		{
			_DataTreeView.AfterSelectDelay -= new System.Windows.Forms.TreeViewEventHandler(DataTreeView_AfterSelectDelay);
			this.DataTreeView.DataList.AfterSet -= new Cytera.Mesa.Gui.DataReference.Collections.DataListEventHandler(DataTreeViewDataList_AfterSet);
		}

		/// <summary>
		/// Empty hooks for derived classes; each Register override should be matched by its
		/// Unregister counterpart, which Dispose calls.
		/// </summary>
		protected virtual void RegisterWithStreamingDataListView()
		{
		}
		protected virtual void UnregisterFromStreamingDataListView()
		{
		}

		protected override void OnEnter(System.EventArgs e)
		{
			base.OnEnter(e);
			// Focus entering the explorer is passed on to the tree view.
			_DataTreeView.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					UnregisterFromDataTreeView();
					UnregisterFromStreamingDataListView();

					// Children leave Controls first and are disposed here one by one, so
					// base.Dispose does not reach them again through the collection.
					this.Controls.Clear();

					_DataTreeView.Dispose();
					_StreamingDataListView.Dispose();
					_SplitterControl.Dispose();
				}
			}
			base.Dispose (disposing);
		}
		#endregion Methods

		#region Delegate Implementations
		private void DataTreeViewDataList_AfterSet(object sender, Cytera.Mesa.Gui.DataReference.Collections.DataListEventArgs e)
		{
			StartListLoad();
		}

		private void DataTreeView_AfterSelectDelay(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			StartListLoad();
		}
		#endregion Delegate Implementations
	}
}
