/*
 * Declares a store contract over a single DataType that pairs capability flags with creation,
 * lookup, streaming, saving, deletion and identification of its objects.
 */
using System;
using System.Collections;

using Cytera.Mesa.Io;

namespace Cytera.Mesa.Data.Store
{
    /// <summary>
    /// Interface for stores that create, retrieve, save and delete data of a single type.
    /// </summary>
    public interface IDataStore
    {
        Type DataType { get; }

        bool SupportsCreate { get; }
        bool SupportsCreateWithArguments { get; }
        bool SupportsGetByName { get; }
        bool SupportsGetMany { get; }
        bool SupportsGetAll { get; }
        bool SupportsOpenDataStream { get; }
        bool SupportsIdentify { get; }

        object Create();
        object Create(object[] arguments);

        object Get(object id);
        object GetByName(string name);
        object[] GetMany(IEnumerable ids);
        object[] GetAll();

        /// <summary>
        /// The returned IObjectStream is disposable and, per its own contract, read forward only.
        /// </summary>
        IObjectStream OpenDataStream(object objectStreamDescriptor, object sortField, object sortOrder);

        object Save(object data);
        void Delete(object id);

        object Identify(object data);
    }
}
