using System;
using System.Collections;
using Cytera.Mesa.Data.Store;

namespace Cytera.Mesa.Data.Model
{
	/// <summary>
	/// Provides a central location and registration services for handling all of the
	/// data models for a particular data type.
	/// 
	/// Here's how it works.  At application startup, SOME client in the system must
	/// instantiate a DataStore and a DataModelManager for each instance type.  All
	/// instances in a DataStore should be of a single type.
	/// 
	/// Each DataModelManager manages the caching and lifetimes of each DataModel
	/// instance.  When a  bit of data has come into being, it will have an associated
	/// DataModel.  The DataModel's lifetime indicates whether anyone else in the
	/// system has any interest in the data.  When the last consumer of a DataModel
	/// releases the reference to it, the proper notifications will occur which
	/// should result in the DataModel and underlying data being collected.
	/// DataModelManager instances know how to facilitate the acquisition of the proper
	/// DataModel instance for a given data item, or the creation of a brand new
	/// DataModel if that item has never been accessed before.
	///
	/// As data is created, updated, or erased, the DataModelManager notifies the
	/// appropriate DataModel so that it can inform existing models of the new state of
	/// the data item.  It also registers and unregister for events from the underlying
	/// DataStore and performs all event handling and informing through the DataModels.
	///
	/// Client code need only rely on the DataModelManager and the DataModel for each
	/// bit of data it works with.  Instead of passing around data description objects,
	/// the data objects themselves, or data keys like IDs, only a few data models are
	/// needed through the codebase.  Data comparisons are simpler, etc.
	/// </summary>
	public sealed class DataModelManager : IDisposable
	{
        #region Event handling glue
        public event DataModelCreatedEventHandler DataModelCreated;
        #endregion
		
        #region Member variables
        private Type _DataType;
        private IDataIdentifier _DataIdentifier;
		private ICachingDataStore _DataStore;
		private bool _FlushDataStoreOnModelDeleted;
		/// <summary>
		/// Models keyed by the identifier's ID; data whose ID is null goes in the other cache,
		/// keyed by the data object itself.
		/// </summary>
		private Hashtable _IdentifiedModelCache;
		private Hashtable _UnidentifiedModelCache;
		#endregion

        #region Constructors
        /// <summary>
		/// A DataModelManager exists to provide a placeholder and access methods for DataModels, which
		/// provide lifetime management of datatafy Data.  Any DataStore (an object that manages the underlying
		/// data structures) should be matched up with a DataModelManager.
		/// </summary>
		/// <param name="dataType">
		/// The type of Data that the DataModelManager will manage.
		/// </param>
		/// <param name="dataIdentifier">
		/// An IDataIdentifier used to uniquely identify each bit of data managed by the DataModelManager.
		/// </param>
		/// <param name="dataStore">
		/// A data store that defines what is known about the underlying data.
		/// </param>
		public DataModelManager(Type dataType, IDataIdentifier dataIdentifier,
			ICachingDataStore dataStore, bool flushDataStoreOnModelDeleted)
		{
			_DataType = dataType;
			_DataIdentifier = dataIdentifier;
			_DataStore = dataStore;
			_FlushDataStoreOnModelDeleted = flushDataStoreOnModelDeleted;

			_IdentifiedModelCache = new Hashtable();
			_UnidentifiedModelCache = new Hashtable();

			// The models follow the store's changes and deletions.
			_DataStore.DataChanged += new DataChangedEventHandler(DataStore_DataChanged);
			_DataStore.DataDeleted += new DataDeletedEventHandler(DataStore_DataDeleted);
        }
        #endregion

        public void Dispose()
        {
			_DataStore.DataChanged -= new DataChangedEventHandler(DataStore_DataChanged);
			_DataStore.DataDeleted -= new DataDeletedEventHandler(DataStore_DataDeleted);
        }

        #region Public properties and methods
        public Type DataType
        {
            get { return _DataType; }
        }

        public IDataIdentifier DataIdentifier
        {
            get { return _DataIdentifier; }
        }

        /// <summary>
		/// Gets the DataModel for the specified data.  If a DataModel already exists, it is returned.
		/// Otherwise, a new DataModel is created, cached, and returned.  In any case the caller MUST
        /// take out a reference on the model when they receive it from this method call.
		/// </summary>
		public DataModel GetModelForData(Object data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

            // Get the ID for the data object.
			object id = _DataIdentifier.Identify(data);

            // Is this an unidentified object?  Like a Form data
            // type.
            object lookupKey = (id != null ? id : data);
            Hashtable modelCache = (id != null ? _IdentifiedModelCache : _UnidentifiedModelCache);

            // Only holds DataModel objects.
            DataModel dataModel = (DataModel)modelCache[lookupKey];

			// Determine if we have a DataModel for that ID.
			if (dataModel == null)
			{
				//the model does not yet exist.  we need to create, cache, and return it.  do that now.
				dataModel = new DataModel(data, DataType);
				// Lets the model remove itself from the cache when its data is deleted.
				dataModel.DataDeleted += new EventHandler(DataModel_DataDeleted);

				//cache the DataModel
				modelCache[lookupKey] = dataModel;

				//inform the DataStore that we're caching this data
                if (id != null)
				    _DataStore.Cache(data);

				//inform any objects who want to know about new DataModel objects
				OnDataModelCreated(new DataModelCreatedEventArgs(dataModel));
			}
			else
			{
				//the model already exists.  we should update the model with the latest information from the data store.
				CommitDataToModel(data, dataModel);
			}

			return dataModel;
		}

        /// <summary>
        /// Allows callers to re-up the datamodel against current data and
        /// tell all the data's consumers that something has changed.
        /// </summary>
        /// <param name="data">Updated or retrieved data that might represent an
        /// existing model, or might represent nothing.</param>
        /// <returns>Null if the UpdatableDataModel does not exist in cache.
        /// Otherwise, the model corresponding to the one previously retrieved
        /// from the model manager.</returns>
        public DataModel RefreshModel(Object data)
        {
            // Get the ID for the data object.
			object id = _DataIdentifier.Identify(data);

            // Is this an unidentified object?  Like a Form data
            // type.
            object lookupKey = (id != null ? id : data);
            Hashtable modelCache = (id != null ? _IdentifiedModelCache : _UnidentifiedModelCache);

            // Only holds DataModel objects.
            DataModel dataModel = (DataModel)modelCache[lookupKey];
            if (dataModel == null)
            {
                return null;
            }
            
			CommitDataToModel(data, dataModel);
            return dataModel;
        }

        /// <summary>
        /// Looks in the identified cache only; unidentified models cannot be reached by ID.
        /// </summary>
        public DataModel GetModel(object id)
        {
            return (DataModel)_IdentifiedModelCache[id];
        }

        public void DataStore_DataChanged(object sender, DataChangedEventArgs e)
        {
            Object oldData = e.OldData;
            Object newData = e.NewData;

            // new data is always going to be nonnull
            if (oldData == null)
            {
                // Refresh based on the current data in the store
                RefreshModel(newData);
                return;
            }

            // See if the old data was identified last time or not.
            DataModel dataModel = (DataModel)_UnidentifiedModelCache[oldData];

            // Old data was identified last time.
            if (dataModel == null)
            {
                // Refresh based on the current data in the store.
                RefreshModel(newData);
                return;
            }

            // Old data was unidentified, and now is.
            _UnidentifiedModelCache.Remove(oldData);
            // Assumes the new data now identifies to a non-null ID.
            object dataId = _DataIdentifier.Identify(newData);
            _IdentifiedModelCache[dataId] = dataModel;

            // Commit the data to the model.
            CommitDataToModel(newData, dataModel);
        }

        public void DataStore_DataDeleted(object sender, DataDeletedEventArgs e)
        {
            object objId = e.Id;
            if (objId == null)
            {
                // For unidentified data, nobody needs to hear about the deletion.
                return;
            }

            DataModel dataModel = (DataModel)_IdentifiedModelCache[objId];
            if (dataModel == null)
            {
                // we don't have a model yet, so no lifetime information to delete.
                return;
            }

            // Delete is expected to raise DataDeleted, which ends in DataModel_DataDeleted and
            // removes the cache entry.
            dataModel.Delete();
        }
        #endregion

        #region Internal helper methods
        private void CommitDataToModel(object data, DataModel dataModel)
		{
			// Commits only on a change of instance; changing the same object in place raises no
			// commit through this path.
			if (dataModel.Data != data)
			{
				dataModel.Data = data;
				dataModel.CommitChanges();
			}
		}
        #endregion

        #region Event handling glue
        private void OnDataModelCreated(DataModelCreatedEventArgs e)
		{
			if (DataModelCreated != null)
			{
				DataModelCreated(this, e);
			}
		}
        #endregion

        #region Event handlers
        private void DataModel_DataDeleted(object sender, EventArgs e)
		{
			DataModel dataModel = sender as DataModel;
			if (dataModel == null) return;
			object data = dataModel.Data;
			if (data == null) return;

			// The ID is recomputed from the model's current data, so it must still identify the
			// same way it did when cached, or the wrong key is removed.
			object id = _DataIdentifier.Identify(data);
			object lookupKey = (id != null ? id : data);

			Hashtable modelCache = (id != null ? _IdentifiedModelCache : _UnidentifiedModelCache);
			
			modelCache.Remove(lookupKey);

			// The store is flushed only for identified data, because only identified data was
			// handed to Cache.
			if (_FlushDataStoreOnModelDeleted && _DataStore != null && id != null)
			{
				_DataStore.Flush(id);
			}
        }
        #endregion
    }
}
