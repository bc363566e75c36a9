/*
 * An IList of IDataReference items with typed overloads, range operations, and paired
 * before-and-after events for inserting, removing and clearing.
 */
using System;
using System.Collections;

namespace Cytera.Mesa.Gui.DataReference.Collections
{
    /// <summary>
    /// This interface extends <see cref="IList"/> to provide specific implementations
    /// for managing <see cref="IDataReference"/>
    /// </summary>
    public interface IDataReferenceList : IList
    {
        /// <summary>
        /// This get-only typed indexer hides the object-typed IList indexer; setting an item
        /// through the list needs a cast to IList.
        /// </summary>
        IDataReference this[int index]
        {
            get;
        }

        event DataReferenceListEventHandler Inserting;
        event DataReferenceListEventHandler Inserted;
        event DataReferenceListEventHandler Moved;
        event DataReferenceListEventHandler Removing;
        event DataReferenceListEventHandler Removed;
        event EventHandler Clearing;
        event EventHandler Cleared;

        event DataReferenceDataChangedEventHandler DataReferenceDataChanged;


        IDataReference Add(IDataReference dataReference);
        void AddRange(IDataReference[] dataReferences);


        void Insert(int index, IDataReference dataReference);


        /// <summary>
        /// Move takes a target index and the reference to move, an operation IList itself does not
        /// have.
        /// </summary>
        void Move(int index, IDataReference dataReference);
        void MoveRange(int index, IDataReference[] dataReferences);


        void Remove(IDataReference dataReference);
        void RemoveRange(IDataReference[] dataReferences);


        int IndexOf(IDataReference dataReference);
        bool Contains(IDataReference dataReference);
    }
}
