namespace Cytera.Mesa.Io
{
    /// <summary>
    /// Interface for an objects that are capable of creating <see cref="IObjectStream"/>s.
    /// </summary>
    public interface IObjectStreamFactory
    {
        /// <summary>
        /// Takes the same arguments as IDataStore.OpenDataStream.
        /// </summary>
        IObjectStream CreateObjectStream( object objectStreamDescriptor, object sortField, object sortOrder);
    }
}
