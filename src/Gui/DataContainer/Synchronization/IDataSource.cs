/*
 * Synchronization source contract with a capability flag beside each operation, events for added,
 * removed, moved, cleared and changed data, and operations that take the data plus an untyped
 * context.
 */
using System;
using System.Windows.Forms;

using Cytera.Mesa.Gui.DataReference.Collections;

namespace Cytera.Mesa.Gui.DataContainer.Synchronization
{
    /// <summary>
    /// <para>Designates an object as a source of data for synchronization.</para>
    /// </summary>
    public interface IDataSource 
    {
        bool SupportsGetAllData { get; }
        bool SupportsAddData { get; }
        bool SupportsRemoveData { get; }
        bool SupportsMoveData { get; }

        event DataSourceEventHandler DataAdded;
        event DataSourceEventHandler DataRemoved;
        event DataSourceEventHandler DataMoved;
        event EventHandler DataCleared;
        event EventHandler DataChanged;

        /// <summary>
        /// Returns all data as a single object rather than an array.
        /// </summary>
        object GetAllData();

        void AddData(object data, object context);

        void RemoveData(object data, object context);

        void MoveData(object data, object context);
    }
}
