using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;
using System.Data;
using Cytera.Mesa.Gui;

namespace Cytera.Mesa.Gui.DataContainer
{
	/// <summary>
	/// Provides an abstract base class for a data container that contains
	/// a list of data.
	/// </summary>
	public abstract class DataListContainer : DataContainer
	{
		/// <summary>
		/// Provides a new instance of the DataListContainer class.
		/// </summary>
		/// <param name="control">Control that contains the data.</param>
		/// <param name="dataType">Data type object that describes the type of data in the container.</param>
		/// <param name="dataList">Data list that contains the collection of data.</param>
		/// <param name="selectedDataList">Data list that contains the collection of selected data.</param>
		public DataListContainer(Control control, DataType dataType, DataList dataList, DataList selectedDataList)
			: base(control, dataType)
		{
			_DataList = dataList;
			// Each list's events are hooked up as soon as its field is assigned. Neither list is
			// checked for null, so a null list throws a NullReferenceException here.
			RegisterWithDataList();
			_SelectedDataList = selectedDataList;
			RegisterWithSelectedDataList();
		}

		#region Abstract Members

		/// <summary>
		/// Gets the index of the data reference at the given point in the container.
		/// </summary>
		/// <param name="point">Point in the container.</param>
		/// <returns>Index of the data reference at the given point.</returns>
		public abstract int GetDataReferenceIndex(Point point);

		/// <summary>
		/// Begins a batch of updates to the container.
		/// </summary>
		public abstract void BeginUpdate();

		/// <summary>
		/// Ends a batch of updates to the container.
		/// </summary>
		public abstract void EndUpdate();

		/// <summary>
		/// Sorts the data in the container.
		/// </summary>
		public abstract void Sort();

		/// <summary>
		/// Ensures the given data reference is visible in the container.
		/// </summary>
		/// <param name="dataReference">Data reference to make visible.</param>
		protected abstract void EnsureDataReferenceVisible(IDataReference dataReference);

		#endregion

		#region Data


        /// <summary>
        /// Gets the set of data in the container.
        /// </summary>
        public override object Data
        {
			get
			{
				int count = _DataList.Count;

				if(count == 0)
				{
					// An empty list gives null rather than a zero-length array, so callers must
					// check for null before reading Length.
					return(null);
				}
				else
				{
				
					// Array.CreateInstance builds an array of DataType.Type, not a plain object[],
					// so callers can cast the result to the element type. The cast to object[]
					// only succeeds for reference types, because a value-type array such as int[]
					// is not an object[].
					object[] data = (object[])Array.CreateInstance(this.DataType.Type, count);
					_DataList.CopyTo(data);
				
					return data;
				}
			}
			set
			{
				// The Set call sits inside BeginUpdate/EndUpdate so the container can batch the
				// change. A value that is an object[] is passed as an array; any other value,
				// including null, goes to the object overload.
				BeginUpdate();
				if(value is object[])
				{
					_DataList.Set((object[])value);
				}
				else
				{
					_DataList.Set(value);
				}
				EndUpdate();
			}
        }


        /// <summary>
        /// Gets the set of selected data.
        /// </summary>
        public override object SelectedData
        {
			get
			{
				int count = _SelectedDataList.Count;

				if(count == 0)
				{
					// With nothing selected this returns null, not an empty array. The
					// SelectedData setter and AddAndSelectData pass values of this shape on to
					// SelectData, which ignores null.
					return(null);
				}

				// As with Data, the array's element type is DataType.Type, so the cast to object[]
				// holds only for reference types.
				object[] data = (object[])Array.CreateInstance(this.DataType.Type, count);
				_SelectedDataList.CopyTo(data);

				return(data);				
			}
			set
			{
				// Clearing first makes the assignment replace the selection instead of adding to
				// it. Assigning null therefore leaves nothing selected.
				DeselectAllData();
				SelectData(value);
			}
        }

        /// <summary>
        /// Gets the selected data as a single object. This is useful for data sets
        /// that can only contain zero or one item (such as DataView, etc.)
        /// </summary>
        public override object SelectedDataAsSingleObject
        {
			get
			{
				if(SelectedDataDisplayItem == null)
				{
					return(null);
				}
				return(SelectedDataDisplayItem.Data);
			}
        }

        /// <summary>
		/// Gets the display item for the selected data object.
		/// </summary>
		public override IDataDisplayItem SelectedDataDisplayItem
		{
			get
			{
				if(_SelectedDataList.Count == 0)
				{
					return(null);
				}
				IDataReferenceList list = _SelectedDataList.InnerList;
				return(list[0] as IDataDisplayItem);
			}
		}

		/// <summary>
		/// Gets a value that indicates whether there is any data selected in the container.
		/// </summary>
		public override bool HasSelectedData
		{
			get { return(SelectedDataList.Count > 0); }
		}

		/// <summary>
		/// Gets the DataList object that contains the collection of objects.
		/// </summary>
		public DataList DataList
		{
			get { return(_DataList); }
		}

		/// <summary>
		/// Gets the DataList object that contains the collection of selected 
		/// objects.
		/// </summary>
		public DataList SelectedDataList
		{
			get { return(_SelectedDataList); }
		}
		#endregion

		#region Editing

        /// <summary>
        /// Event that occurs when one or more data objects are inserted into
        /// the data list.
        /// </summary>
        public event DataListEventHandler Inserted;

        /// <summary>
        /// Event that occurs when one or more data objects are removed from the
        /// data list.
        /// </summary>
        public event DataListEventHandler Removed;

        /// <summary>
        /// Event that occurs when one or more objects are moved in the data list.
        /// </summary>
        public event DataListEventHandler Moved;

        /// <summary>
        /// Event that occurs when the data list is cleared.
        /// </summary>
        public event EventHandler Cleared;
	
		
        /// <summary>
        /// Inserts a data object at the point specified by the given index.
        /// </summary>
        /// <param name="index">Index position where the item should be inserted.</param>
        /// <param name="data">Data to be inserted.</param>
		public virtual void InsertData(int index, object data)
        {
        
            // A negative index means there is no position, which is what GetDataReferenceIndex
            // returns for a point with no item, so the data is appended instead.
            if(index < 0)
			{
				AddData(data);
				return;
			}
			else if(data is object[])
			{
				// If AddRange or MoveDataReferences throws, EndUpdate is never reached, because
				// there is no try/finally here or in the other batched methods.
				BeginUpdate();
				object[] objects = (object[])data;
				_DataList.AddRange(objects);
				// The range is appended to the end first and then relocated to index. The
				// references are looked up after AddRange because that is the point at which they
				// exist in the list.
				IDataReference[] dataReferences = _DataList.GetDataReferencesForData(objects);
				_DataList.MoveDataReferences(index, dataReferences);
				EndUpdate();
			}
			else if(data != null)
			{
				BeginUpdate();
				// After Insert the item is moved to index by its reference as well. A null data
				// argument falls through every branch and does nothing.
				_DataList.Insert(index, data);
				IDataReference dataRef = _DataList.GetDataReferenceForData(data);
				_DataList.MoveDataReference(index, dataRef);
				EndUpdate();
			}
        }

        /// <summary>
        /// Insert a data object at the given point in the container.
        /// </summary>
        /// <param name="point">Location where the data object should be inserted.</param>
        /// <param name="data">Data to be inserted.</param>
        public virtual void InsertData(Point point, object data)
        {
			int index = GetDataReferenceIndex(point);
			InsertData(index, data);
        }

		/// <summary>
		/// Adds a data object to the collection of data.
		/// </summary>
		/// <param name="data">Data object to be added.</param>
		public override void AddData(object data)
		{
			BeginUpdate();
			if(data is object[])
			{
				_DataList.AddRange((object[])data);
			}
			else if(data != null)
			{
				_DataList.Add(data);
			}
			EndUpdate();
		}

        /// <summary>
        /// Moves the position of the given data object in the container.
        /// </summary>
        /// <param name="index">Index where the data object should be moved to.</param>
        /// <param name="data">Data object to be moved.</param>
        public void MoveData(int index, object data)
        {
			// Index may equal Count, which means a move to the end. A null value or an index
			// outside 0..Count is ignored silently.
			if(data == null || index < 0 || index > _DataList.Count)
			{
				return;
			}
			else if(data is object[])
			{
				IDataReference [] refs = _DataList.GetDataReferencesForData ((object[])data);
				MoveDataReferences(index, refs);
			}
			else
			{
				IDataReference dataRef = _DataList.GetDataReferenceForData(data);
				MoveDataReference(index, dataRef);
			}
        }

        /// <summary>
        /// Move the selected container data to the specified data index.
        /// </summary>
        /// <param name="index">Index where the data should be moved to.</param>
        public void MoveSelectedDataTo(int index)
        {
			// A negative index, for example -1 from MoveSelectedDataUp when the first selected
			// item is already at the top, makes this a no-op.
			if(index < 0)
			{
				return;
			}
			int count = _SelectedDataList.InnerList.Count;
			// Nothing is moved when the whole list is selected, since moving every item as a block
			// would not change anything.
			if(count == 0 || count == _DataList.Count)
			{
				return;
			}
			else if(count == 1)
			{
				// A single selection uses the single-reference overload, so no array is built for
				// it.
				MoveDataReference(index, _SelectedDataList.InnerList[0]);
			}
			else
			{
				IDataReference[] dataRefs = CreateDataReferenceArray(count);
				// The references are copied into an array of the factory's element type before the
				// move, which also keeps the move from iterating over the live selected list.
				_SelectedDataList.InnerList.CopyTo(dataRefs, 0);
				MoveDataReferences(index, dataRefs);
			}
        }

        /// <summary>
        /// Move the selected container data to the specified point in the container.
        /// </summary>
        /// <param name="point">Point where the data should be moved to.</param>
        public void MoveSelectedDataTo(Point point)
        {
			int index = GetDataReferenceIndex(point);
			MoveSelectedDataTo(index);
        }

        /// <summary>
        /// Move the selected container data up one position in the container.
        /// </summary>
        public void MoveSelectedDataUp()
        {
			// the move is to the index of the first selected item in the
			// direction we are moving minus the amount we are moving. 

			if(_SelectedDataList.InnerList.Count == 0)
			{
				return;
			}
			// The first entry of the selected list is used as the top item. That assumes the
			// selected list keeps the same order as the data list, for example selected items at 3
			// and 5 move to 2.
			IDataReference dataReference = _SelectedDataList.InnerList[0];
			int index = _DataList.InnerList.IndexOf(dataReference);
			MoveSelectedDataTo(index - 1);
		}

        /// <summary>
        /// Move the selected container data down one position in the container.
        /// </summary>
        public void MoveSelectedDataDown()
        {
			// the move is to the index of the last selected item in the
			// direction we are moving plus the amount we are moving. 

			int lastSelectedIndex = _SelectedDataList.InnerList.Count - 1;
			if(lastSelectedIndex < 0)
			{
				return;
			}
			IDataReference dataReference = _SelectedDataList.InnerList[lastSelectedIndex];
			int index = _DataList.InnerList.IndexOf(dataReference);
			// Moving to index + 1 while the last selected item is also the last item gives Count.
			// MoveSelectedDataTo accepts that index and forwards it to the data list.
			MoveSelectedDataTo(index + 1);
		}

		#region Remove Data
        /// <summary>
        /// Removes the data object (or objects) from the container.
        /// </summary>
        /// <param name="data">Data object (or objects) to be removed.</param>
        public override void RemoveData(object data)
        {
			if(data is object[])
			{
				_DataList.RemoveRange((object[])data);
			}
			else if(data != null)
			{
				_DataList.Remove(data);
			}
        }
    
        /// <summary>
		/// Removes all data in the data container.
		/// </summary>
		public override void RemoveAllData()
		{
			_DataList.Clear();
		}
		/// <summary>
		/// Sees if the DataList contains the object passed in
		/// </summary>
		/// <param name="data">Data idenitifier to search for in the DataList.</param>
		/// <returns>True if the data object is found, false otherwise</returns>
		public override bool ContainsData(object data)
		{
			return _DataList.Contains (data);
		}

        /// <summary>
        /// Adds and selects the given data object (or objects) in the container.
        /// </summary>
        /// <param name="data">Data object (or objects) to be added and selected.</param>
        public override void AddAndSelectData(object data)
        {
			AddData(data);
			// SelectedData replaces the whole selection, so after this call only the added data is
			// selected.
			SelectedData = data;
        }

        /// <summary>
        /// Removes the selected data from the container.
        /// </summary>
        public override void RemoveSelectedData()
        {
			BeginUpdate();
			// RemoveData is given the array from SelectedData, which is null when nothing is
			// selected, so nothing is removed in that case. Every selected item is removed in one
			// batch.
			RemoveData(SelectedData);
			EndUpdate();
        }
		#endregion

		#region Selection

		/// <summary>
		/// Selects the given data object (or objects) in the container.
		/// </summary>
		/// <param name="data">Data object (or objects) to be selected.</param>
		public override void SelectData(object data)
		{
			BeginUpdate();
			if(data is object[])
			{
				_SelectedDataList.AddRange((object[])data);
			}
			else if(data != null)
			{
				_SelectedDataList.Add(data);
			}
			EndUpdate();
		}

		/// <summary>
		/// Deselects the given data object (or objects) in the container.
		/// </summary>
		/// <param name="data">Data object (or objects) to be deselected.</param>
		public override void DeselectData(object data)
		{
			BeginUpdate();
			if(data is object[])
			{
				_SelectedDataList.RemoveRange((object[])data);
			}
			else if(data != null)
			{
				_SelectedDataList.Remove(data);
			}
			EndUpdate();
		}

		/// <summary>
		/// Selects all data in the container.
		/// </summary>
		public override void SelectAllData()
		{
			// Comparing counts is enough to detect "everything already selected" only when the
			// selected list holds no duplicates and no items outside the data list.
			if(_DataList.Count == _SelectedDataList.Count)
			{
				return;
			}
			BeginUpdate();
			IDataReference[] dataReferences = CreateDataReferenceArray(_DataList.InnerList.Count);
			_DataList.InnerList.CopyTo(dataReferences, 0);
			// Every data reference is added, including the ones already selected. This relies on
			// the selected list ignoring references it already holds.
			_SelectedDataList.InnerList.AddRange(dataReferences);
			EndUpdate();
		}

		/// <summary>
		/// Inverts the current data selection in the container.
		/// </summary>
		public virtual void InvertSelection()
		{
            // The current selection is taken before the list changes, so that these references can
            // be removed after all the others are added.
            IDataReference[] selectedReferences = CreateDataReferenceArray(_SelectedDataList.InnerList.Count);
            _SelectedDataList.InnerList.CopyTo(selectedReferences, 0);
            
		    BeginUpdate();

		    // When everything is selected, nothing is added, and removing the old selection below
		    // leaves the selection empty.
		    if(_DataList.Count != _SelectedDataList.Count)
            {
                IDataReference[] unselectedReferences = CreateDataReferenceArray(_DataList.InnerList.Count);
                _DataList.InnerList.CopyTo(unselectedReferences, 0);
                _SelectedDataList.InnerList.AddRange(unselectedReferences);
            }

            // Add-all followed by remove-old leaves exactly the items that were not selected, for
            // example 5 items with 2 selected ends with the other 3 selected.
            _SelectedDataList.InnerList.RemoveRange(selectedReferences);
			EndUpdate();
		}

		/// <summary>
		/// Clears the current data selection in the container.
		/// </summary>
		public override void DeselectAllData()
		{
			BeginUpdate();
			_SelectedDataList.Clear();
			EndUpdate();
		}

		/// <summary>
		/// Ensures the given object is visible in the container.
		/// </summary>
		/// <param name="data">Data object to make visible in the container.</param>
		public override void EnsureDataVisible(object data)
		{
			IDataReference dataRef = null;

			// Only one object is used to scroll into view; when that object is null, nothing
			// happens.
			object singleObject = GetAsSingleObject(data);
			if(singleObject == null)
			{
				return;
			}

			dataRef = DataList.GetDataReferenceForData(singleObject);
			if(dataRef != null)
			{
				EnsureDataReferenceVisible(dataRef);
			}
		}
		#endregion

		#region Data References

        /// <summary>
        /// Moves the container's selected data object to the position of the index.
        /// </summary>
        /// <param name="index">Index where the data reference should be moved to.</param>
        /// <param name="dataReference">Reference to the data object to be moved.</param>
        public virtual void MoveDataReference(int index, IDataReference dataReference)
        {
			BeginUpdate();
			_DataList.MoveDataReference(index, dataReference);
			EndUpdate();
        }

        /// <summary>
        /// Moves the container's selected data to the position of the index.
        /// </summary>
        /// <param name="index">Index where the data references should be moved to.</param>
        /// <param name="dataReferences">References to the data objects to be moved.</param>
        public virtual void MoveDataReferences(int index, IDataReference[] dataReferences)
        {
			BeginUpdate();
			_DataList.MoveDataReferences(index, dataReferences);
			EndUpdate();
        }

		#endregion

		/// <summary>
		/// Gets an IDataReference for the given data object.
		/// </summary>
		/// <param name="data">Data object for which to retrieve a reference.</param>
		/// <returns>IDataReference for the given data object.</returns>
		/// <remarks>If no reference can be found, a null reference is returned.</remarks>
		public override IDataReference GetDataReferenceForData(object data)
		{
			return(DataList.GetDataReferenceForData(data));
		}
		#endregion

        #region Other Methods

        /// <summary>
        /// Gets a string containing the count of the data in the container.
        /// </summary>
        /// <returns>String containing the count of the data in the container.</returns>
        public virtual string GetItemCountsString()
		{
            string countString = null;
			int dataCount = DataList.Count;
			int selectedCount = SelectedDataList.Count;

			// The plural name is used for any count other than 1, including 0, for example "0
			// <plural>, 1 <singular> selected".
			if(dataCount != 1)
			{
				countString = dataCount + " " + this.DataType.TypeNamePlural;
			}
			else
			{
				countString = dataCount + " " + this.DataType.TypeNameSingular;
			}
			// The selected part is added only when at least one item is selected. countString is
			// never null at this point.
			if(countString != null && selectedCount > 0)
			{
				countString += ", " + selectedCount;
				if(selectedCount != 1)
				{
					countString += " " + this.DataType.TypeNamePlural + " selected";
				}
				else
				{
					countString += " " + this.DataType.TypeNameSingular + " selected";
				}
			}
			return(countString);			
		}

		#endregion

		#region Clipboard

		/// <summary>
		/// Sets the cut state for the specified data in the container.
		/// </summary>
		/// <param name="data">Data for which to change the cut state.</param>
		/// <param name="isCut">Determines if the data should be set to be cut.</param>
		public override void SetDataCutState(object data, bool isCut)
		{
			if(data is object[])
			{
				BeginUpdate();
				IDataReference[] dataReferences = _DataList.GetDataReferencesForData((object[])data);
				// The foreach casts each reference to IDataDisplayItem and throws
				// InvalidCastException if a reference does not implement it. The single-object
				// branch below uses 'as' and skips such items instead.
				foreach(IDataDisplayItem dataDisplayItem in dataReferences)
				{
					dataDisplayItem.IsCut = isCut;
				}
				EndUpdate();
			}
			else if(data != null)
			{
				IDataDisplayItem dataDisplayItem = _DataList.GetDataReferenceForData(data)
					as IDataDisplayItem;
				if(dataDisplayItem != null)
				{
					dataDisplayItem.IsCut = isCut;
				}
			}
		}

		/// <summary>
		/// Sets the cut state for the selected data in the container.
		/// </summary>
		/// <param name="isCut">Determines if the selected data should be set to be cut.</param>
		public override void SetSelectedDataCutState(bool isCut)
		{
			BeginUpdate();
			// The same cast applies here: every selected reference must implement
			// IDataDisplayItem.
			foreach(IDataDisplayItem dataDisplayItem in _SelectedDataList.InnerList)
			{
				dataDisplayItem.IsCut = isCut;
			}
			EndUpdate();
		}
		#endregion

		#region Navigation
		/// <summary>
		/// Determines if there is a next data item in the container.
		/// </summary>
		/// <param name="data">Reference to data to be examined</param>
		/// <returns>True if there is a next data item, false otherwise</returns>
		public override bool HasNextData(object data)
		{
			int index = DataList.IndexOf(data);
			// An item that is missing (-1) or already last has no next item.
			if(index == -1 || index == DataList.Count - 1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Determines if there is a previous data item in the container.
		/// </summary>
		/// <param name="data">Reference to data to be examined</param>
		/// <returns>True if there is a previous data item, false otherwise</returns>
		public override bool HasPreviousData(object data)
		{
			int index = DataList.IndexOf(data);
			// An item that is missing or already first has no previous item.
			if(index == -1 || index == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the next data item in the collection.
		/// </summary>
		/// <param name="data">Data from which to get the next data</param>
		/// <returns>Next data item or null if none is found</returns>
		public override object GetNextData(object data)
		{
			int index = DataList.IndexOf(data);
			if(index == -1 || index == DataList.Count - 1)
			{
				return null;
			}
			int newIndex = index + 1;
			return DataList[newIndex];
		}

		/// <summary>
		/// Returns the previous data item in the collection.
		/// </summary>
		/// <param name="data">Data from which to get the previous data</param>
		/// <returns>Previous data item or null if none is found</returns>
		public override object GetPreviousData(object data)
		{
			int index = DataList.IndexOf(data);
			if(index == -1 || index == 0)
			{
				return null;
			}
			int newIndex = index - 1;
			return DataList[newIndex];
		}
		#endregion

		#region Misc


		/// <summary>
		/// Creates an IDataReference array of the given size.
		/// </summary>
		/// <param name="size">Size of the desired array.</param>
		/// <returns>IDataReference array of the given size.</returns>
		protected IDataReference[] CreateDataReferenceArray(int size)
		{
			return(DataList.DataReferenceFactory.CreateDataReferenceArray(size));
		}
		#endregion

		#region Disposal

		/// <summary>
		/// Disposes of the resources (other than memory) used by 
		/// this instance.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
			// Unsubscribing stops the data lists, which may live longer than this container, from
			// keeping it alive and from calling into a disposed control.
			UnregisterFromDataList();
			UnregisterFromSelectedDataList();
		}
		#endregion

		#region Event Handling Support

		/// <summary>
		/// Registers this object to receive events from the
		/// data list.
		/// </summary>
		protected virtual void RegisterWithDataList()
		{
			_DataList.DataChanged += new DataChangedEventHandler(DataList_DataChanged);
			_DataList.Inserted += new DataListEventHandler(DataList_Inserted);
			_DataList.Removed += new DataListEventHandler(DataList_Removed);
			_DataList.Moved += new DataListEventHandler(DataList_Moved);
			_DataList.Cleared += new EventHandler(DataList_Cleared);
		}

		/// <summary>
		/// Unregisters this object from events from the
		/// data list.
		/// </summary>
		protected virtual void UnregisterFromDataList()
		{			
			// Removing a newly created delegate still works, because delegate equality compares
			// the target and the method.
			_DataList.DataChanged -= new DataChangedEventHandler(DataList_DataChanged);
			_DataList.Inserted -= new DataListEventHandler(DataList_Inserted);
			_DataList.Removed -= new DataListEventHandler(DataList_Removed);
			_DataList.Moved -= new DataListEventHandler(DataList_Moved);
			_DataList.Cleared -= new EventHandler(DataList_Cleared);
		}

		/// <summary>
		/// Registers this object to receive events from the
		/// selected data list.
		/// </summary>
		protected virtual void RegisterWithSelectedDataList()
		{
			_SelectedDataList.Inserted += new DataListEventHandler(SelectedDataList_Inserted);
			_SelectedDataList.Removed += new DataListEventHandler(SelectedDataList_Removed);
			_SelectedDataList.Cleared += new EventHandler(SelectedDataList_Cleared);
		}

		/// <summary>
		/// Unregisters this object from events from the
		/// selected data list.
		/// </summary>
		protected virtual void UnregisterFromSelectedDataList()
		{			
			_SelectedDataList.Inserted -= new DataListEventHandler(SelectedDataList_Inserted);
			_SelectedDataList.Removed -= new DataListEventHandler(SelectedDataList_Removed);
			_SelectedDataList.Cleared -= new EventHandler(SelectedDataList_Cleared);
		}
		#endregion

		#region Events

		/// <summary>
		/// Raises the Inserted event.
		/// </summary>
		/// <param name="e">Parameters for the event.</param>
		protected virtual void OnInserted(DataListEventArgs e)
		{
			if(Inserted != null)
			{
				Inserted(this, e);
			}
		}

		/// <summary>
		/// Raises the Removed event.
		/// </summary>
		/// <param name="e">Parameters for the event.</param>
		protected virtual void OnRemoved(DataListEventArgs e)
		{
			if(Removed != null)
			{
				Removed(this, e);
			}
		}

		/// <summary>
		/// Raises the Cleared event.
		/// </summary>
		/// <param name="e">Parameters for the event.</param>
		protected virtual void OnCleared(EventArgs e)
		{
			if(Cleared != null)
			{
				Cleared(this, e);
			}
		}

		/// <summary>
		/// Raises the Moved event.
		/// </summary>
		/// <param name="e">Parameters for the event.</param>
		protected virtual void OnMoved(DataListEventArgs e)
		{
			if(Moved != null)
			{
				Moved(this, e);
			}
		}	

		#endregion

		#region Event Handlers

		private void DataList_DataChanged(object sender, DataChangedEventArgs e)
		{
			OnContainedDataChanged(e);
		}

		private void DataList_Inserted(object sender, DataListEventArgs e)
		{
			// A range operation raises one Inserted per item, and DataChanged is raised only on
			// the last one. Inserted itself is still forwarded for every item.
			if(e.LastInRange)
			{
				OnDataChanged(EventArgs.Empty);
			}
			OnInserted(e);
		}

		private void DataList_Removed(object sender, DataListEventArgs e)
		{
			if(e.LastInRange)
			{
				OnDataChanged(EventArgs.Empty);
			}
			OnRemoved(e);
		}

		private void DataList_Cleared(object sender, EventArgs e)
		{
			// DataChanged is raised before Cleared, in the same order as the other handlers, so
			// Cleared subscribers see state that has already been refreshed.
			OnDataChanged(EventArgs.Empty);
			OnCleared(e);
		}
		private void DataList_Moved(object sender, DataListEventArgs e)
		{
			if(e.LastInRange)
			{
				OnDataChanged(EventArgs.Empty);
			}
			OnMoved(e);
		}
		private void SelectedDataList_Inserted(object sender, DataListEventArgs e)
		{
			// Changes to the selection raise SelectedDataChanged for every item. Unlike the
			// data-list handlers, there is no LastInRange filter.
			OnSelectedDataChanged(EventArgs.Empty);
		}

		private void SelectedDataList_Removed(object sender, DataListEventArgs e)
		{
			OnSelectedDataChanged(EventArgs.Empty);
		}

		private void SelectedDataList_Cleared(object sender, EventArgs e)
		{
			OnSelectedDataChanged(EventArgs.Empty);
		}
		#endregion

		#region Fields
		private DataList _DataList;
		private DataList _SelectedDataList;
		#endregion
	}
}
