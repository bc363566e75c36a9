/*
 * Ties a view to its DataViewModel. Changes to the model's data update an optional location
 * control and maintain back and forward navigation history lists. When the view is installed, the
 * model's current data is replayed as a change from null. When closing is not canceled, the
 * history lists and navigation flags are reset.
 */
namespace Cytera.Mesa.Gui.Controls.Perspective.DataView
{
	using System;
	using System.ComponentModel;

	using Cytera.Mesa.Gui.Controls;
	using Cytera.Mesa.Gui.DataReference.Collections;
	using Cytera.Mesa.Gui.Util;
	
	/// <summary>
	/// Base class for controls that view data.
	/// </summary>
	public class DataViewControl : ViewControl
	{
		#region Constructors and Destructors
		public DataViewControl()
		{
		}
		#endregion Constructors and Destructors

		#region Properties and Events
		public DataViewModel DataViewModel
		{
			get
			{
				// Null when the view model is missing or of another type.
				return this.ViewModel as DataViewModel;
			}
		}

		private TextControl _DataLocationControl;
		public TextControl DataLocationControl
		{
			get
			{
				return _DataLocationControl;
			}
			// Set-once: after a non-null value, any further assignment throws.
			// DataLocationControlSet fires only for a non-null value.
			set
			{
				if (_DataLocationControl != null)
				{
					throw new ArgumentException("The Data Location Control can only be set once.");
				}
				_DataLocationControl = value;
				if (_DataLocationControl != null)
				{
					OnDataLocationControlSet(EventArgs.Empty);
				}
			}
		}
		public event EventHandler DataLocationControlSet;
		protected virtual void OnDataLocationControlSet(EventArgs e)
		{
			if (DataLocationControlSet != null)
			{
				DataLocationControlSet(this, e);
			}
		}

		private DataList _NavigationHistoryBackList = null;
		public DataList NavigationHistoryBackList
		{
			get
			{
				return _NavigationHistoryBackList;
			}
			set
			{
				_NavigationHistoryBackList = value;
			}
		}

		private DataList _NavigationHistoryForwardList = null;
		public DataList NavigationHistoryForwardList
		{
			get
			{
				return _NavigationHistoryForwardList;
			}
			set
			{
				_NavigationHistoryForwardList = value;
			}
		}

		/// <summary>
		/// NavigatingBack and NavigatingForward are plain flags; this class only reads them in
		/// DataViewModelDataChanged and resets them on close.
		/// </summary>
		private bool _NavigatingBack = false;
		public bool NavigatingBack
		{
			get
			{
				return _NavigatingBack;
			}
			set
			{
				_NavigatingBack = value;
			}
		}

		private bool _NavigatingForward = false;
		public bool NavigatingForward
		{
			get
			{
				return _NavigatingForward;
			}
			set
			{
				_NavigatingForward = value;
			}
		}
		#endregion Properties and Events

		#region Methods
		protected override void RegisterWithViewModel()
		{
			base.RegisterWithViewModel();
			this.DataViewModel.DataChanged += new DataChangedEventHandler(DataViewModel_DataChanged);
			this.DataViewModel.ReferencedDataChanged += new DataChangedEventHandler(DataViewModel_ReferencedDataChanged);
		}
		protected override void UnregisterFromViewModel()
		{
			base.UnregisterFromViewModel();
			this.DataViewModel.DataChanged -= new DataChangedEventHandler(DataViewModel_DataChanged);
			this.DataViewModel.ReferencedDataChanged -= new DataChangedEventHandler(DataViewModel_ReferencedDataChanged);
		}
		protected override void OnInstalled(EventArgs e)
		{
			// Initial data is applied before base.OnInstalled runs.
			InitFromData();
			base.OnInstalled(e);
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// History is only dropped once closing is known not to be canceled.
			if (!e.Cancel)
			{
				this.NavigatingBack = false;
				this.NavigatingForward = false;
				if (this.NavigationHistoryBackList != null)
				{
					this.NavigationHistoryBackList.Clear();
				}
				if (this.NavigationHistoryForwardList != null)
				{
					this.NavigationHistoryForwardList.Clear();
				}
			}
		}
		/// <summary>
		/// Replays the current data with oldData null, so no back entry is added; the forward list
		/// is still cleared unless a navigation flag is set.
		/// </summary>
		protected void InitFromData()
		{
			if (this.DataViewModel == null)
			{
				return;
			}
			object data = this.DataViewModel.Data;
			if (data != null)
			{
				DataViewModelDataChanged(null, data);
			}
		}
		
		protected virtual void DataViewModelDataChanged(object oldData, object newData)
		{
			if (this.DataLocationControl != null)
			{
				this.DataLocationControl.Data = newData;
			}

			// Example: data A changes to B during normal navigation, so A is appended to the back
			// list and the forward list is emptied. While going back, nothing is appended and the
			// forward list is kept. While going forward, A is appended and the forward list is
			// kept.
			if (!this.NavigatingBack && this.NavigationHistoryBackList != null && oldData != null)
			{
				this.NavigationHistoryBackList.Add(oldData);
			}
			if (!this.NavigatingBack && !this.NavigatingForward && this.NavigationHistoryForwardList != null)
			{
				this.NavigationHistoryForwardList.Clear();
			}
		}
		/// <summary>
		/// Empty hook for changes to referenced data, for derived classes to override.
		/// </summary>
		protected virtual void DataViewModelReferencedDataChanged(object oldData, object newData)
		{
		}

		private void DataViewModel_DataChanged(object sender, DataChangedEventArgs e)
		{
			DataViewModelDataChanged(e.OldData, e.NewData);
		}
		private void DataViewModel_ReferencedDataChanged(object sender, DataChangedEventArgs e)
		{
			DataViewModelReferencedDataChanged(e.OldData, e.NewData);
		}
		#endregion Methods
	}
}
