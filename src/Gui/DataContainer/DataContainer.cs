namespace Cytera.Mesa.Gui.DataContainer
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using System.Reflection;
	using Cytera.Mesa.Gui.DataContainer.DataTransfer;
	using Cytera.Mesa.Gui.DataReference;
	using Cytera.Mesa.Gui.DataContainer.Synchronization;
	
	/// <summary>
	/// Wraps a control that holds data of one DataType, wiring drag-over acceptance and raising
	/// selection events, including a debounced one. Disposing the control disposes this container.
	/// </summary>
	public abstract class DataContainer : DisposeNotifier
	{
		#region Member Variables
		/// <summary>
		/// Ids come from a static counter shared by every container, starting at 1; the increment
		/// is not synchronized, so containers are expected to be created on the UI thread.
		/// </summary>
		private static int __NextId = 1;
		private int _Id;
		private Control _Control;
		private DataType _DataType;
        private Type[] _AcceptableDataTypes;
		private System.Windows.Forms.Timer _DelayTimer;
		private int _DelayTime;

		private bool _CheckedForReadOnlyProperty = false;
		private MethodInfo _ReadOnlyPropertyGetMethod = null;
		private bool _ContainsRealData = false;
		private bool _ContainsSubordinateData = false;
		private bool _ContainsAllData = false;
		private bool _LabelEditSupported = false;
		private DataContainerSynchronizer _Synchronizer;
		#endregion
		#region Abstract Properties
		/// <summary>
		/// Get all Data in the Container
		/// </summary>
		/// <returns></returns>
		public abstract object Data
		{
			get;
			set;
		}
		/// <summary>
		/// Get or Set the currently selected data in the Container.
		/// In a multiselect box, this will be an array of Objects.
		/// </summary>
		/// <returns></returns>
		public abstract object SelectedData
		{
			get;
			set;
		}

		public abstract IDataDisplayItem SelectedDataDisplayItem
		{
			get;
		}
		#endregion
		#region Abstract Methods
		/// <summary>
		/// Add a given object to the Container.
		/// </summary>
		/// <param name="data"></param>
		public abstract void AddData(object data);
		/// <summary>
		/// Remove a given Data object from the Container.
		/// </summary>
		/// <param name="data"></param>
		public abstract void RemoveData(object data);
		/// <summary>
		/// Remove all Data from the Container.
		/// </summary>
		public abstract void RemoveAllData();
		/// <summary>
		/// See if the container contains a given object.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public abstract bool ContainsData(object data);
		/// <summary>
		/// Add an object to the container and select it all in one operation.
		/// </summary>
		/// <param name="data"></param>
		public abstract void AddAndSelectData(object data);
		/// <summary>
		/// Remove the currently selected date from the container.
		/// </summary>
		public abstract void RemoveSelectedData();
		/// <summary>
		/// Explicitly Select a given object in the Container.
		/// </summary>
		/// <param name="data"></param>
		public abstract void SelectData(object data);
		/// <summary>
		/// Explicitly Deselect a given object in the Container.
		/// </summary>
		/// <param name="data"></param>
		public abstract void DeselectData(object data);
		/// <summary>
		/// Explicitly Select all the data in the Container.
		/// </summary>
		public abstract void SelectAllData();
		/// <summary>
		/// Explicitly Deselect all the data in the Container.
		/// </summary>
		public abstract void DeselectAllData();
		/// <summary>
		/// Ensure that a given datum is visible in the container.
		/// </summary>
		/// <param name="data"></param>
		public abstract void EnsureDataVisible(object data);
		/// <summary>
		/// Return a container that includes a data reference for the given object.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public abstract IDataReference GetDataReferenceForData(object data);
		/// <summary>
		/// Set the cut state of the indicated data to reflect the given flag.
		/// A datum in a cut state will usually be displayed differently (grayed) to visually
		/// reflect the cut state.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="isCut"></param>
		public abstract void SetDataCutState(object data, bool isCut);
		/// <summary>
		/// Set the cut state of the selected data to reflect the given flag.
		/// A datum in a cut state will usually be displayed differently (grayed) to visually
		/// reflect the cut state.
		/// </summary>
		/// <param name="isCut"></param>
		public abstract void SetSelectedDataCutState(bool isCut);
		/// <summary>
		/// See if the container has any data following a given object.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public abstract bool HasNextData(object data);
		/// <summary>
		/// See if the container has any data before a given object.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public abstract bool HasPreviousData(object data);
		/// <summary>
		/// Get the next data object in the container, following the given datum.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public abstract object GetNextData(object data);
		/// <summary>
		/// Get the previous data object in the container, preceding the given datum.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public abstract object GetPreviousData(object data);
		#endregion
		#region Constructors
		public DataContainer(Control control, DataType dataType)
		{
			_Control = control;
			_Id = __NextId++;
			_Control.DragOver += new DragEventHandler(Control_DragOver);
			_Control.Disposed += new EventHandler(Control_Disposed);
			_DataType = dataType;
            // Accepts a single value of the data type or an array of it; for a type T this is { T,
            // T[] }, and an empty T[] is built only to obtain the array type.
            this._AcceptableDataTypes = new System.Type[] { this.DataType.Type, System.Array.CreateInstance(this.DataType.Type, 0).GetType() };
			// Default debounce delay in milliseconds for DelayedSelectedDataChanged.
			_DelayTime = 500;
		}
		#endregion
		#region Public Properties

		public Control Control
		{
			get
			{
				return _Control;
			}
		}

		public int Id
		{
			get
			{
				return _Id;
			}
		}

		public DataContainerSynchronizer Synchronizer
		{
			get
			{
				return _Synchronizer;
			}
			set
			{
				// Only one assignment is allowed; any later set throws, even one that passes null.
				if (_Synchronizer != null)
				{
					throw new InvalidOperationException("Synchronizer cannot be reset.");
				}
				_Synchronizer = value;
			}
		}

		public DataType DataType
		{
			get
			{
				return _DataType;
			}
		}

		public virtual object SelectedDataAsSingleObject
		{
			get
			{
				return GetAsSingleObject(this.SelectedData);
			}
		}
		

		/// <summary>
		/// Returns a boolean representing whether there's data
		/// selected or not. If this container type is a multi-select
		/// container, then it will definitely return false.
		/// 
		/// This should definitely be redefined in any multi-select inherited
		/// classes.
		/// </summary>
		public virtual bool HasSelectedData
		{
			get
			{
				return (this.SelectedData != null);
			}
		}

		/// <summary>
		/// A new value takes effect the next time the delay timer is started, not on a timer
		/// already running.
		/// </summary>
		public int DelayTime
		{
			get
			{
				return _DelayTime;
			}
			set
			{
				_DelayTime = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				// use reflection to check for a ReadOnly property on the
				// control
				if (!_CheckedForReadOnlyProperty)
				{
					PropertyInfo propInfo = _Control.GetType().GetProperty("ReadOnly", typeof(Boolean));
					if (propInfo != null)
					{
						_ReadOnlyPropertyGetMethod = propInfo.GetGetMethod();
					}
					_CheckedForReadOnlyProperty = true;
				}
				bool retval = false;
				if (_ReadOnlyPropertyGetMethod != null)
				{
					retval = (bool) _ReadOnlyPropertyGetMethod.Invoke(_Control, null);
				}
				return retval;
			}
		}

		/// <summary>
		/// Get/Set a boolean values indicating whether this DataContainer contains any
		/// Subordinate data.  The definition of "Subordinate data" depends on the nature of the
		/// DataContainer: For example, an EmpTimeData object should have ContainsSubordinateData
		/// set to true, because it holds some Punch data.
		/// </summary>
		public bool ContainsSubordinateData
		{
			get
			{
				return _ContainsSubordinateData;
			}
			set
			{
				_ContainsSubordinateData = value;
			}
		}
		/// <summary>
		/// Get/Set a boolean values indicating whether this DataContainer contains All of the data 
		/// such a container of this type normally would.  This is somewhat limited in its
		/// generality at the moment - currently the only sets of data that are grouped
		/// together into containers cannot be added to, since others have a reference to them
		/// that cannot be updated.  In the future this may be more of a concern.
		/// </summary>
		public bool ContainsAllData
		{
			get
			{
				return _ContainsAllData;
			}
			set
			{
				_ContainsAllData = value;
			}
		}
		/// <summary>
		/// Get/Set a boolean values indicating whether the data used in this DataContainer 
		/// Represents the actual underlying physical data store - such as a Datastore object,
		/// or a DataSet, or a DataTable, or a DataRow - as opposed to an intermediate data 
		/// structure generated on the fly.
		/// </summary>
		public bool ContainsRealData
		{
			get
			{
				return _ContainsRealData;
			}
			set
			{
				_ContainsRealData = value;
			}
		}
		/// <summary>
		/// Get/Set a boolean values indicating whether it is possible to edit the data in this Data Container
		/// using the default editing facilities in an UltraTree control.
		/// </summary>
		public bool LabelEditSupported
		{
			get
			{
				return _LabelEditSupported;
			}
			set
			{
				_LabelEditSupported = value;
			}
		}
		#endregion
		#region Public Events
		public event EventHandler DataChanged;

		public event DataChangedEventHandler ContainedDataChanged;

		public event EventHandler SelectedDataChanged;

		public event EventHandler DelayedSelectedDataChanged;

		public event EventHandler SelectedDataActivated;
		#endregion
		#region Voodoo Event Methods
		protected virtual void OnDataChanged(EventArgs e)
		{
			if (DataChanged != null)
			{
				DataChanged(this, e);
			}
		}

		protected virtual void OnContainedDataChanged(DataChangedEventArgs e)
		{
			if (ContainedDataChanged != null)
			{
				ContainedDataChanged(this, e);
			}
		}

		protected virtual void OnSelectedDataChanged(EventArgs e)
		{
			if (SelectedDataChanged != null)
			{
				SelectedDataChanged(this, e);
			}
			// Every selection change restarts the debounce, so rapid changes within DelayTime
			// raise DelayedSelectedDataChanged only once, after the last of them.
			RestartDelayTimer();
		}

		protected virtual void OnDelayedSelectedDataChanged(EventArgs e)
		{
			if (DelayedSelectedDataChanged != null)
			{
				DelayedSelectedDataChanged(this, e);
			}
		}

		protected virtual void OnSelectedDataActivated(EventArgs e)
		{
			if (SelectedDataActivated != null)
			{
				SelectedDataActivated(this, e);
			}
		}
		#endregion
		#region Public Methods
		public virtual Type[] GetAcceptableDataTypes()
		{
            return _AcceptableDataTypes;
		}

		/// <summary>
		/// Null is never acceptable; otherwise the runtime type must be assignable to one of
		/// GetAcceptableDataTypes, so subclasses of the data type also pass.
		/// </summary>
		public virtual bool DataAcceptable(object data)
		{
			if (data == null)
			{
				return false;
			}

			Type[] acceptableTypes = GetAcceptableDataTypes();
			if (acceptableTypes == null)
			{
				return false;
			}

			Type testType = data.GetType();
			foreach (Type curType in acceptableTypes)
			{
				if (curType.IsAssignableFrom(testType))
				{
					return true;
				}
			}
			return false;
		}

		public virtual object GetAcceptableDataFromDataTransfer(IDataTransfer dataTransfer)
		{
			if (dataTransfer == null)
			{
				return null;
			}
			object data = dataTransfer.Data;
			if (DataAcceptable(data))
			{
				return data;
			}
			return null;
		}

		public virtual bool DataTransferContainsAcceptableData(IDataTransfer dataTransfer)
		{
			if (dataTransfer == null || dataTransfer.Data == null || dataTransfer.Descriptor == null)
			{
				return false;
			}
			// first make sure any necessary internal information is present
			// in the data transfer - for example, data actually referenced in this system
			// must have a Descriptor of DataDescriptors.CONTAINS_REAL_DATA set to true.
			if (this.ContainsRealData && !dataTransfer.Descriptor.ContainsRealData)
			{
				return false;
			}

			// then make sure the data is acceptable to this data container
			return DataAcceptable(dataTransfer.Data);
		}

		public virtual bool BeginLabelEdit()
		{
			return false;
		}

		#endregion
		#region Protected Methods
		/// <summary>
		/// Reduces a multi-selection to its first element; an empty object[] gives null, and
		/// anything that is not an object[] comes back unchanged.
		/// </summary>
		protected object GetAsSingleObject(object data)
		{			
			if (data is object[])
			{
				object[] objArray = (object[])data;
				if (objArray.Length > 0)
				{
					return objArray[0];
				}
				return null;
			}
			return data;
		}

		protected void RestartDelayTimer()
		{			
			// if there is no reason to use the timer,
			// leave it running so that if there eventually is, 
			// the counter will already have started... weird, but better in normal
			// cases
			if (DelayedSelectedDataChanged == null)
			{
				return;
			}
			// Stopping first discards the pending tick, so only one timer and one handler are live
			// at a time.
			StopDelayTimer();
			StartDelayTimer();
		}

		protected void StartDelayTimer()
		{
			// A fresh timer each start picks up the current DelayTime; the WinForms timer ticks on
			// the UI thread.
			_DelayTimer = new System.Windows.Forms.Timer();
			_DelayTimer.Interval = DelayTime;
			_DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
			_DelayTimer.Enabled = true;
		}

		protected void StopDelayTimer()
		{
			if (_DelayTimer != null)
			{
				// Unhooking before disposal keeps a disposed timer from calling back into this
				// container.
				_DelayTimer.Tick -= new EventHandler(DelayTimer_Tick);
				_DelayTimer.Enabled = false;
				_DelayTimer.Dispose();
				_DelayTimer = null;
			}

		}

		#endregion
		#region Private Methods		
		/// <summary>
		/// Dispose of resources.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			// Stops the timer so no delayed event fires after disposal, and unhooks from the
			// control so it stops calling back into this container.
			base.DisposeManagedResources();
			this.StopDelayTimer();
			Control.Disposed -= new EventHandler(Control_Disposed);
			Control.DragOver -= new DragEventHandler(Control_DragOver);
		}
		#endregion
		#region Private Event Methods		
		private void Control_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// shortcut:
			if (!_Control.AllowDrop || ReadOnly)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			DragDropEffects effect = DragDropEffects.None;

			// The drag payload comes from the shared DataTransferManager, not from the drag
			// event's own data object.
			IDataTransfer dataTransfer = DataTransferManager.Instance.DragDataTransfer;

			if (this.DataTransferContainsAcceptableData(dataTransfer))
			{
				// Acceptable data is only ever offered as a copy, never as a move.
				effect = DragDropEffects.Copy;
			}
			e.Effect = effect;

		}
		/// <summary>
		/// This method will be called when the underlying control is being disposed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Disposed(object sender, System.EventArgs e)
		{
			// Ties this container's lifetime to the control's, so handlers and the timer are
			// released with it.
			this.Dispose();
		}
		private void DelayTimer_Tick(object sender, System.EventArgs e)
		{
			// Stops first so the timer fires once per restart rather than repeating every
			// DelayTime.
			StopDelayTimer();
			OnDelayedSelectedDataChanged(e);
		}
		#endregion
	}
}
