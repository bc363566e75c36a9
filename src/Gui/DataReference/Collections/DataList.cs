/*
 * Presents a list of raw data objects on top of an IDataReferenceList, which stores IDataReference
 * wrappers made by the supplied IDataReferenceFactory. Add, Insert and the range methods wrap
 * incoming objects. Lookups, indexing, enumeration and copying unwrap each reference's Data. The
 * constructor subscribes to the inner list's Inserted, Removed, Moved, Cleared and
 * DataReferenceDataChanged events, and the class re-raises them as its own events with the data
 * unwrapped, so subscribers never handle the references. Set replaces the whole content and raises
 * AfterSet, and it hides the intermediate Cleared event when new data follows.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Cytera.Mesa.Gui.DataReference.Collections
{
    public class DataList : IList
    {
		/// <summary>
		/// True only while Set is running with new data. It makes InnerList_Cleared swallow the
		/// clear, so listeners get AfterSet for the replacement instead of a separate Cleared
		/// notification.
		/// </summary>
		private bool					_SupressClearedEvent;
        private IDataReferenceList      _InnerList;
        private IDataReferenceFactory   _DataReferenceFactory;

        public DataList(IDataReferenceList innerList, IDataReferenceFactory dataReferenceFactory)
        {
			_SupressClearedEvent	= false;
			_InnerList				= innerList;
			_DataReferenceFactory	= dataReferenceFactory;

			// Subscribing here forwards inner-list changes from construction onward.
			// RegisterWithInnerList is virtual, so a derived override runs before the derived
			// constructor body.
			RegisterWithInnerList();
        }

		public virtual IDataReferenceList InnerList
		{
			get	{ return _InnerList; }
		}

        public IDataReferenceFactory DataReferenceFactory
        {
            get { return _DataReferenceFactory; }
        }

		public event	DataListEventHandler	AfterSet;
        public event	DataListEventHandler	Inserted;
        public event	DataListEventHandler	Removed;
        public event	DataListEventHandler	Moved;
        public event	EventHandler			Cleared;
        public event	DataChangedEventHandler	DataChanged;

		public void Set(object data)
		{
			// Suppression is turned on only for non-null data. Set(null) lets Cleared through,
			// adds nothing because Add ignores null, and still raises AfterSet with null data at
			// index 0.
			if (data != null)
			{
				_SupressClearedEvent = true;
			}

			Clear();
			Add(data);
			OnAfterSet(new DataListEventArgs(data, 0));

			_SupressClearedEvent = false;
		}

		public void Set(object[] dataArray)
		{
			// For a null or empty array, Cleared is raised as for a normal clear. AfterSet then
			// carries the whole array as its Data, not a single item.
			if (dataArray != null && dataArray.Length > 0) 
			{
				_SupressClearedEvent = true;
			}

			Clear();										 		
			AddRange(dataArray);		
			OnAfterSet(new DataListEventArgs(dataArray, 0));		

			_SupressClearedEvent = false;
		}

        #region --- Indexer ---
        public virtual object this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing, so a null result can
                // also mean there is no item at that position.
                if (index >= 0 && index < InnerList.Count)
                {
                    return InnerList[index].Data;
                }

                return null;
            }
            // Writing by index is not supported, so callers must use Insert, RemoveAt or Set
            // instead.
            set { throw new InvalidOperationException(); }
        }
        #endregion

        #region --- IList Members ---
		protected IList InnerListAsList
		{
			get { return InnerList; }
		}
	
        /// <summary>
        /// Returns the inner list's index of the new reference. Returns -1 when data is null or
        /// when the factory gives no reference.
        /// </summary>
        public virtual int Add(object data)
        {
            if (data != null)
            {
                IDataReference dataReference = CreateDataReference(data);

                if (dataReference != null)
                {
                    return InnerListAsList.Add(dataReference);
                }
            }

            return -1;
        }

        public virtual void AddRange(object[] dataArray)
        {
            AddRange(dataArray, dataArray == null ? 0 : dataArray.Length);
        }

        /// <summary>
        /// Only the first dataArrayLength items are used. For example, a 5-item array with length 3
        /// wraps items 0 to 2, and nulls among them are skipped, so one inner AddRange call may
        /// receive fewer than 3 references.
        /// </summary>
        public virtual void AddRange(object[] dataArray, int dataArrayLength)
        {
            if (dataArray != null && dataArrayLength > 0)
            {
                InnerList.AddRange(CreateDataReferences(dataArray, dataArrayLength));
            }
        }

        public virtual void Insert(int index, object data)
        {
            if (data != null)
            {
                IDataReference dataReference = CreateDataReference(data);

                if (dataReference != null)
                {
                    InnerList.Insert(index, dataReference);
                }
            }
        }

        public virtual void Remove(object data)
        {
            if (data != null)
            {
                // The reference is found by Equals on its Data, so only the first matching entry
                // is removed.
                InnerList.Remove(GetDataReferenceForData(data));
            }
        }

        public virtual void RemoveRange(object[] dataArray)
        {
            if (dataArray != null && dataArray.Length > 0)
            {
                // Items with no matching reference are dropped by GetDataReferencesForData, so
                // only the items found reach the inner RemoveRange.
                InnerList.RemoveRange(GetDataReferencesForData(dataArray));
            }
        }

		/// <summary>
		/// Moves the referenced data to the specified index
		/// and its surounding ranges
		/// </summary>
		public void Move(int index, object data)
		{
			if(data != null)
			{
				// The index may equal Count, meaning the end of the list. Any index outside
				// 0..Count is ignored without an error.
				if(index >= 0 && index <= this.Count)
				{
					// An object[] is treated as a group of items to move together, not as one
					// item. Each member is matched on its own, and members that match nothing are
					// left out.
					if(data is object[])
					{
						IDataReference[]	dataReferences	= GetDataReferencesForData( (object[])data );
						MoveDataReferences(index, dataReferences);
					}
					else
					{
						IDataReference	dataReference = GetDataReferenceForData( data );
						MoveDataReference(index, dataReference );
					}
				}
			}
		}
	
        public virtual void RemoveAt(int index)
        {
            InnerList.RemoveAt(index);
        }

        public virtual void Clear()
        {
            InnerList.Clear();
        }

        public virtual bool Contains(object data)
        {
            return (IndexOf(data) != -1);
        }

        public virtual int IndexOf(object data)
        {
            if (data == null)
            {
                return -1;
            }

            // Linear scan using data.Equals, so the first equal item wins and null slots are
            // skipped. DataSet replaces the presence test with a hash lookup.
            for (int i = 0; i < InnerList.Count; i++)
            {
                IDataReference dataReference = InnerList[i];

                if (dataReference != null && data.Equals(dataReference.Data))
                {
                    return i;
                }
            }

            return -1;
        }

        public virtual bool IsFixedSize
        {
            get { return InnerList.IsFixedSize; }
        }

        public virtual bool IsReadOnly
        {
            get { return InnerList.IsReadOnly; }
        }
        #endregion

        #region --- ICollection Members ---
        public virtual void CopyTo(Array array)
        {
            CopyTo(array, 0);
        }

        public virtual void CopyTo(Array array, int index)
        {
            // Unwraps every reference into a new object array first, then copies all of it
            // starting at array[index]. The target therefore needs room for Count items from that
            // index.
            object[] dataArray = GetDataFromDataReferences(InnerList);
            System.Array.Copy(dataArray, 0, array, index, dataArray.Length);
        }

        public virtual int Count
        {
            get { return InnerList.Count; }
        }

        public virtual bool IsSynchronized
        {
            get { return InnerList.IsSynchronized; }
        }

        public virtual object SyncRoot
        {
            get { return InnerList.SyncRoot; }
        }
        #endregion

        #region --- IEnumerable Members ---
        public virtual IEnumerator GetEnumerator()
        {
            return new DataReferenceEnumerator(InnerList.GetEnumerator());
        }

        /// <summary>
        /// Walks the inner list and yields each reference's Data instead of the reference itself.
        /// MoveNext and Reset go straight to the inner enumerator.
        /// </summary>
        protected class DataReferenceEnumerator : IEnumerator
        {
            private IEnumerator _InnerEnumerator;

            public DataReferenceEnumerator(IEnumerator innerEnumerator)
            {
                _InnerEnumerator = innerEnumerator;
            }

            object IEnumerator.Current
            {
                get { return ((IDataReference)InnerEnumerator.Current).Data; }
            }

            protected IEnumerator InnerEnumerator
            {
                get { return _InnerEnumerator; }
            }

            bool IEnumerator.MoveNext()
            {
                return InnerEnumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                InnerEnumerator.Reset();
            }
        }
        #endregion

        #region --- Methods ---

		/// <summary>
		/// Move a single DataReference
		/// </summary>
		/// <param name="index">The new index</param>
		/// <param name="dataReference">The reference to move</param>
        public virtual void MoveDataReference(int index, IDataReference dataReference)
        {
			InnerList.Move( index, dataReference );
        }


		/// <summary>
		/// Moves a range of DataReferences
		/// </summary>
		/// <param name="index">The new index of the starting reference, all surounding references will be moved as well</param>
		/// <param name="dataReferences">The references that are to be moved</param>
        public virtual void MoveDataReferences(int index, IDataReference[] dataReferences)
        {
			InnerList.MoveRange(index, dataReferences);
        }

        /// <summary>
        /// Sizes the array from Count and fills it in enumeration order, so every item in the
        /// collection must be an IDataReference.
        /// </summary>
        public virtual object[] GetDataFromDataReferences(ICollection dataReferences)
        {
            object[] dataArray = new object[dataReferences.Count];
            int index = 0;
			
            foreach (IDataReference dataReference in dataReferences)
            {
                dataArray[index] = dataReference.Data;
                index += 1;
            }

            return dataArray;
        }

        /// <summary>
        /// Returns the first reference whose Data equals data. Returns null when data is null or
        /// not present.
        /// </summary>
        public virtual IDataReference GetDataReferenceForData(object data)
        {
            if (data == null)
            {
                return null;
            }

            foreach (IDataReference dataReference in InnerList)
            {
                if (data.Equals(dataReference.Data))
                {
                    return dataReference;
                }
            }

            return null;
        }

        /// <summary>
        /// Results keep the input order but leave out unmatched items, so the array can be shorter
        /// than dataArray. For example, three items with one absent give a two-element array
        /// created by the factory.
        /// </summary>
        public virtual IDataReference[] GetDataReferencesForData(object[] dataArray)
        {
            if (dataArray == null)
            {
                return null;
            }

            IList dataReferenceList = new ArrayList(dataArray.Length);

            foreach (object data in dataArray)
            {
                IDataReference dataReference = GetDataReferenceForData(data);

                if (dataReference != null)
                {
                    dataReferenceList.Add(dataReference);
                }
            }

            IDataReference[] dataReferenceArray = DataReferenceFactory.CreateDataReferenceArray(dataReferenceList.Count);
            dataReferenceList.CopyTo(dataReferenceArray, 0);
            return dataReferenceArray;
        }

        protected virtual IDataReference CreateDataReference(object data)
        {
            if (data == null)
            {
                return null;
            }

            return DataReferenceFactory.CreateDataReference(data);
        }

        protected virtual IDataReference[] CreateDataReferences(object[] dataArray, int dataArrayLength)
        {
            // Null input or a zero length yields an empty array from the factory rather than null.
            if (dataArray == null || dataArrayLength == 0)
            {
                return DataReferenceFactory.CreateDataReferenceArray(0);
            }

            // Clamps the requested length to the real array size. For example, length 10 on a
            // 4-item array processes only 4 items.
            dataArrayLength = Math.Min(dataArray.Length, dataArrayLength);
            IList dataReferenceList = new ArrayList(dataArrayLength);

            for (int i = 0; i < dataArrayLength; i++)
            {
                IDataReference dataReference = CreateDataReference(dataArray[i]);

                if (dataReference != null)
                {
                    dataReferenceList.Add(dataReference);
                }
            }

            IDataReference[] dataReferenceArray = DataReferenceFactory.CreateDataReferenceArray(dataReferenceList.Count);
            dataReferenceList.CopyTo(dataReferenceArray, 0);
            return dataReferenceArray;
        }

        /// <summary>
        /// Each handler is a virtual method, so a derived list such as DataSet can keep its own
        /// state in step with the inner list by overriding it.
        /// </summary>
        protected virtual void RegisterWithInnerList()
        {
            _InnerList.Inserted += new DataReferenceListEventHandler(InnerList_Inserted);
            _InnerList.Removed += new DataReferenceListEventHandler(InnerList_Removed);
            _InnerList.Moved += new DataReferenceListEventHandler(InnerList_Moved);
            _InnerList.Cleared += new EventHandler(InnerList_Cleared);
            _InnerList.DataReferenceDataChanged += new DataReferenceDataChangedEventHandler(InnerList_DataReferenceDataChanged);
        }

        /// <summary>
        /// Removes the same handlers. New delegates to the same method on the same instance compare
        /// equal, so they unsubscribe the ones added by RegisterWithInnerList.
        /// </summary>
        protected virtual void UnregisterFromInnerList()
        {
            _InnerList.Inserted -= new DataReferenceListEventHandler(InnerList_Inserted);
            _InnerList.Removed -= new DataReferenceListEventHandler(InnerList_Removed);
            _InnerList.Moved -= new DataReferenceListEventHandler(InnerList_Moved);
            _InnerList.Cleared -= new EventHandler(InnerList_Cleared);
            _InnerList.DataReferenceDataChanged -= new DataReferenceDataChangedEventHandler(InnerList_DataReferenceDataChanged);
        }

		#region --- Event Firing Helpers ---
		/// <summary>
		/// Raised only by Set, after its clear and add have both finished.
		/// </summary>
		protected virtual void OnAfterSet(DataListEventArgs e)
		{
			if (AfterSet != null)
			{
				AfterSet(this, e);
			}
		}

        protected virtual void OnInserted(DataListEventArgs e)
        {
            if (Inserted != null)
            {
                Inserted(this, e);
            }
        }

        protected virtual void OnRemoved(DataListEventArgs e)
        {
            if (Removed != null)
            {
                Removed(this, e);
            }
        }

        protected virtual void OnMoved(DataListEventArgs e)
        {
            if (Moved != null)
            {
                Moved(this, e);
            }
        }

        protected virtual void OnCleared(EventArgs e)
        {
            if (Cleared != null)
            {
                Cleared(this, e);
            }
        }

        protected virtual void OnDataChanged(DataChangedEventArgs e)
        {
            if (DataChanged != null)
            {
                DataChanged(this, e);
            }
        }
        #endregion

        #region --- InnerList Event Handlers ---
        protected virtual void InnerList_Inserted(object sender, DataReferenceListEventArgs e)
        {
            // Forwards the inner event with the reference replaced by its Data, keeping the index
            // and the LastInRange flag unchanged.
            OnInserted(new DataListEventArgs(e.DataReference.Data, e.Index, e.LastInRange));
        }

        protected virtual void InnerList_Removed(object sender, DataReferenceListEventArgs e)
        {
            OnRemoved(new DataListEventArgs(e.DataReference.Data, e.Index, e.LastInRange));
        }

        protected virtual void InnerList_Moved(object sender, DataReferenceListEventArgs e)
        {
            OnMoved(new DataListEventArgs(e.DataReference.Data, e.Index, e.LastInRange));
        }

        protected virtual void InnerList_Cleared(object sender, EventArgs e)
        {
			// The clear is hidden only while Set adds new data. Overrides of this handler in
			// subclasses still do their own work before calling here.
			if ( !_SupressClearedEvent)
			{
				OnCleared(EventArgs.Empty);
			}
        }

        protected virtual void InnerList_DataReferenceDataChanged(object sender, DataReferenceDataChangedEventArgs e)
        {
			// Passes the inner DataChangedEventArgs through unchanged, so fields such as OldData
			// reach subscribers exactly as the inner list reported them.
			OnDataChanged(e.DataChangedEventArgs);
        }
        #endregion
        #endregion
    }
}
