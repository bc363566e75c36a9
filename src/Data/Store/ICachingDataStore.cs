namespace Cytera.Mesa.Data.Store
{
    /// <summary>
    /// Represents the method that handles data deleted events.
    /// </summary>
    public delegate void DataDeletedEventHandler(object sender, DataDeletedEventArgs e);

    /// <summary>
    /// Interface for data stores that cache data.
    /// Allows the caller to add data bypassing the creation
    /// of the entity.
    /// </summary>
    public interface ICachingDataStore : IDataStore
    {
        /// <summary>
        /// Check these flags before calling Cache, Flush or Refresh; each flag covers the operation
        /// it names.
        /// </summary>
        bool SupportsCache { get; }
        bool SupportsFlush { get; }
        bool SupportsRefresh { get; }

        event DataChangedEventHandler DataChanged;
        event DataDeletedEventHandler DataDeleted;

        object Cache(object data);
        void Flush(object id);

        object Refresh(object id);
    }
}
