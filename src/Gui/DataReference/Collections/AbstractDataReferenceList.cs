/*
 * Base list of data references that wraps every change in before and after events, while
 * subclasses supply the storage through the *Internal methods. Add, Insert and AddRange fire
 * Inserting and Inserted; Move and MoveRange fire Moved; Remove, RemoveAt and RemoveRange fire
 * Removing and Removed; Clear fires Clearing and Cleared. When a reference is inserted, the list
 * subscribes to its DataChanged and Disposed events. It relays data changes as
 * DataReferenceDataChanged and removes a reference that gets disposed. On removal or clear it
 * unsubscribes and, by default, disposes the reference. Range operations flag their final event as
 * the last one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.DataReference.Collections {
  public abstract class AbstractDataReferenceList : IDataReferenceList {
	
    #region Public Abstract Properties

    public abstract IDataReference this[int index] { get; }
    public abstract int Count { get; }
    public abstract bool IsSynchronized { get; }
    public abstract object SyncRoot { get; }
    public abstract bool IsFixedSize { get; }
    public abstract bool IsReadOnly { get; }

    #endregion

    #region Public Abstract Methods

    public abstract int IndexOf(IDataReference dataReference);
    public abstract bool Contains(IDataReference dataReference);
    public abstract void CopyTo(Array array, int index);
    public abstract IEnumerator GetEnumerator();

    #endregion

    #region Constructors

    /// <summary>
    /// By default, range removals look up and report each item's index; see RemoveRange.
    /// </summary>
    public AbstractDataReferenceList() {
      IncludeIndexInRemoveRangeEvents = true;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// When false, RemoveRange skips the IndexOf lookups and reports -1 as the index in every
    /// event.
    /// </summary>
    public bool IncludeIndexInRemoveRangeEvents {
      get { return this._IncludeIndexInRemoveRangeEvents; }
      set { this._IncludeIndexInRemoveRangeEvents = value; }
    }

    #endregion

    #region Explicit Implementations

    /// <summary>
    /// Writing by index through IList always throws; callers must use Insert, RemoveAt or Move
    /// instead.
    /// </summary>
    object IList.this[int i] { 
      get { return this[i]; }
      set { throw new InvalidOperationException(); }
    }

    #endregion

    #region Public Events

    public event DataReferenceListEventHandler Inserting;
    public event DataReferenceListEventHandler Inserted;
    public event DataReferenceListEventHandler Moved;
    public event DataReferenceListEventHandler Removing;
    public event DataReferenceListEventHandler Removed;
    public event EventHandler Clearing;
    public event EventHandler Cleared;
    public event DataReferenceDataChangedEventHandler DataReferenceDataChanged;

    #endregion

    #region Explicit Implementations

    /// <summary>
    /// A non-IDataReference argument fails the cast with InvalidCastException, and the same holds
    /// for the other IList members below. The returned value is Count - 1 after the add, which is
    /// the last position.
    /// </summary>
    int IList.Add(object o) {
      Add((IDataReference) o);
      return this.Count - 1;
    }

    void IList.Insert(int index, object o) {
      Insert(index, (IDataReference) o);
    }

    void IList.Remove(object o) {
      Remove((IDataReference) o);
    }

    int IList.IndexOf(object o) {
      return IndexOf((IDataReference) o);
    }

    bool IList.Contains(object o) {
      return Contains((IDataReference) o);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Inserting is told Count as the expected index, while Inserted gets the index AddInternal
    /// reports. Subscription to the reference happens in OnInserted, after storage.
    /// </summary>
    public virtual IDataReference Add(IDataReference dataReference) {
      OnInserting(new DataReferenceListEventArgs(dataReference, this.Count));
      int index = AddInternal(dataReference);
      OnInserted(new DataReferenceListEventArgs(dataReference, index));

      return dataReference;
    }

    /// <summary>
    /// Inserting events are built only when someone is subscribed, but the Inserted loop always
    /// runs because OnInserted also subscribes to each reference. Example: Count 3 and two
    /// references give indices 3 and 4, with the second flagged as last. An empty array fires
    /// nothing.
    /// </summary>
    public virtual void AddRange(IDataReference[] dataReferences) {
      int start = this.Count;

      if (Inserting != null) {
        for (int i = 0; i < dataReferences.Length; i++) {
          IDataReference dataReference = dataReferences[i];
          int index = start + i;
          bool lastDataReference = (i == dataReferences.Length - 1);

          OnInserting(new DataReferenceListEventArgs(dataReference, index, lastDataReference));
        }
      }

      AddRangeInternal(dataReferences);

      for (int i = 0; i < dataReferences.Length; i++) {
        IDataReference dataReference = dataReferences[i];
        int index = start + i;
        bool lastDataReference = (i == dataReferences.Length - 1);
        OnInserted(new DataReferenceListEventArgs(dataReference, index, lastDataReference));
      }
    }

    public virtual void Insert(int index, IDataReference dataReference) {
      OnInserting(new DataReferenceListEventArgs(dataReference, index));
      InsertInternal(index, dataReference);
      OnInserted(new DataReferenceListEventArgs(dataReference, index));
    }

    public virtual void Move(int index, IDataReference dataReference) {
      // Null references and target indexes outside the current list are ignored; Count moves to
      // the end.
      if (dataReference == null) return;
      if (index < 0 || index > this.Count) return;

      int oldIndex = this.IndexOf(dataReference);
      // Moving to the current position does nothing and fires no event.
      if (oldIndex == index) return;

      // A reference that isn't in the list is inserted instead, so it fires Inserting and Inserted
      // rather than Moved. Example with [a,b,c] and Move(3,a): a is removed, the target is clamped
      // to 2, the result is [b,c,a], and Moved reports index 3.
      if (oldIndex != -1) {
        this.RemoveAtInternal(oldIndex);
        this.InsertInternal(Math.Min(index, this.Count), dataReference);
        OnMoved(new DataReferenceListEventArgs(dataReference, index));
      } else {
        Insert(index, dataReference);
      }
    }

    /// <summary>
    /// Does nothing for a null or empty array, a target outside 0..Count, or an array as long as
    /// the whole list.
    /// </summary>
    public virtual void MoveRange(int index, IDataReference[] dataReferences) {
      if (dataReferences == null) return;

      int dataReferencesLength = dataReferences.Length;

      if (dataReferencesLength == 0) return;
      if (index < 0 || index > this.Count) return;
      if (dataReferencesLength == this.Count) return;

      int originalIndex = index;

      // I need to add one to the index for every DataReference that's before
      // the index.

      int tempCounter = 0;
      // Each listed reference before the target shifts the target left by one once the references
      // are removed. Example: [a,b,c,d,e] with MoveRange(4,[a,c]) gives target 2; after removal
      // the list is [b,d,e], and inserting c then a at 2 gives [b,d,a,c,e].
      foreach (IDataReference dataReference in dataReferences) {
        if (this.IndexOf(dataReference) < originalIndex) {
          tempCounter++;
          index--;
        }
      }

      // When every reference was before the target, one is added back. Example: [a,b,c,d] with
      // MoveRange(3,[a,b]) gives 3 → 1 → 2; after removal the list is [c,d], and the result is
      // [c,d,a,b].
      if (tempCounter == dataReferencesLength) {
        index++;
      }

      if (index < 0) return;

      try {
        RemoveRangeInternal(dataReferences);
        index = Math.Min(index, this.Count);
        // Inserting in reverse at one index keeps the array's order in the result; the Moved event
        // flagged as last is the one for the first array element (i == 0).
        for (int i = dataReferencesLength - 1; i >= 0; i--) {
          IDataReference dataReference = dataReferences[i];
          this.InsertInternal(index, dataReference);
          bool lastDataReference = (i == 0);
          OnMoved(new DataReferenceListEventArgs(dataReference, index, lastDataReference));
        }
      } catch (Exception e) {
        Console.WriteLine(e);
        throw;
      }
    }

    /// <summary>
    /// A reference that isn't in the list is ignored, with no events.
    /// </summary>
    public virtual void Remove(IDataReference dataReference) {
      int index = IndexOf(dataReference);
      if (index != -1) {
        OnRemoving(new DataReferenceListEventArgs(dataReference, index));
        RemoveInternal(dataReference);
        OnRemoved(new DataReferenceListEventArgs(dataReference, index));
      }
    }

    public virtual void RemoveAt(int index) {
      IDataReference dataReference = this[index];
      // A null stored at that position is skipped without events.
      if (dataReference != null) {
        OnRemoving(new DataReferenceListEventArgs(dataReference, index));
        RemoveAtInternal(index);
        OnRemoved(new DataReferenceListEventArgs(dataReference, index));
      }
    }

    public virtual void RemoveRange(IDataReference[] dataReferences) {
      if (dataReferences == null) {
        return;
      }

      // A single reference goes through Remove, which fires only for a reference that is present.
      if (dataReferences.Length == 1) {
        Remove(dataReferences[0]);
        return;
      }

      Dictionary<IDataReference, int> indexLookup = null;

      // Indices are taken before anything is removed, so each event reports the position in the
      // unchanged list. A reference not in the list gets -1, and a reference listed twice keeps
      // one entry.
      if (IncludeIndexInRemoveRangeEvents) {
        indexLookup = new Dictionary<IDataReference, int>(dataReferences.Length);
        foreach (IDataReference d in dataReferences) {
          indexLookup[d] = this.IndexOf(d);
        }
      }

      #region Fire Removing Event

      if (Removing != null) {
        for (int i = 0; i < dataReferences.Length; i++) {
          IDataReference dataReference = dataReferences[i];
          int index = IncludeIndexInRemoveRangeEvents ? indexLookup[dataReference] : -1;
          bool lastDataReference = (i == dataReferences.Length - 1);
          OnRemoving(new DataReferenceListEventArgs(dataReference, index, lastDataReference));
        }
      }

      #endregion

      RemoveRangeInternal(dataReferences);

      #region Fire Removed Event

      // Removed fires for every array entry, including ones that weren't found, and OnRemoved then
      // unsubscribes and disposes each of them.
      for (int i = 0; i < dataReferences.Length; i++) {
        IDataReference dataReference = dataReferences[i];
        int index = IncludeIndexInRemoveRangeEvents ? indexLookup[dataReference] : -1;
        bool lastDataReference = (i == dataReferences.Length - 1);
        OnRemoved(new DataReferenceListEventArgs(dataReference, index, lastDataReference));
      }

      #endregion
    }

    public virtual void Clear() {
      // An empty list fires neither Clearing nor Cleared.
      if(Count == 0) {
        return;
      }
      OnClearing(EventArgs.Empty);
      ClearInternal();
      OnCleared(EventArgs.Empty);
    }
    #endregion

    #region Protected Abstract Methods

    protected abstract int AddInternal(IDataReference dataReference);
    protected abstract void AddRangeInternal(IDataReference[] dataReferences);
    protected abstract void InsertInternal(int index, IDataReference dataReference);
    protected abstract void RemoveInternal(IDataReference dataReference);
    protected abstract void RemoveAtInternal(int index);
    protected abstract void RemoveRangeInternal(IDataReference[] dataReferences);
    protected abstract void ClearInternal();
    
    #endregion

    #region Protected Methods

    protected virtual void OnInserting(DataReferenceListEventArgs e) {
      if (Inserting != null) Inserting(this, e);
    }

    protected virtual void OnInserted(DataReferenceListEventArgs e) {
      // Subscription happens before Inserted is raised, so handlers already receive relayed data
      // changes.
      RegisterWithDataReference(e.DataReference);
      if (Inserted != null) Inserted(this, e);
    }

    protected virtual void OnMoved(DataReferenceListEventArgs e) {
      if (Moved != null) Moved(this, e);
    }

    protected virtual void OnRemoving(DataReferenceListEventArgs e) {
      if (Removing != null) Removing(this, e);
    }

    protected virtual void OnRemoved(DataReferenceListEventArgs e) {
      // Removed handlers run before the reference is unsubscribed and disposed, so they still see
      // it intact.
      if (Removed != null) Removed(this, e);

      IDataReference dataReference = e.DataReference;
      UnregisterFromDataReference(dataReference);
      DisposeDataReferenceOnRemove(dataReference);
    }

    protected virtual void OnClearing(EventArgs e) {
      if (Clearing != null) {
        Clearing(this, e);
      }

      // References are unsubscribed and disposed while still stored, before ClearInternal runs.
      // Removing the Disposed handler first keeps each disposal from calling Remove back into the
      // list.
      ArrayList list = new ArrayList(this);

      foreach (IDataReference dataReference in list) {
        UnregisterFromDataReference(dataReference);
        DisposeDataReferenceOnRemove(dataReference);
      }
    }

    protected virtual void OnCleared(EventArgs e) {
      if (Cleared != null) {
        Cleared(this, e);
      }
    }

    protected virtual void OnDataReferenceDataChanged(DataReferenceDataChangedEventArgs e) {
      if (DataReferenceDataChanged != null) DataReferenceDataChanged(this, e);
    }

    /// <summary>
    /// Called after every removal and on clear; an override decides what happens to a reference the
    /// list lets go.
    /// </summary>
    protected virtual void DisposeDataReferenceOnRemove(IDataReference dataReference) {
      dataReference.Dispose();
    }

    #endregion

    #region Private Methods

    protected virtual void RegisterWithDataReference(IDataReference dataReference) {
      // Each insertion adds another pair of handlers, so a reference added twice is subscribed
      // twice.
      dataReference.DataChanged += new DataChangedEventHandler(DataReference_DataChanged);
      dataReference.Disposed += new EventHandler(DataReference_Disposed);
    }

    protected virtual void UnregisterFromDataReference(IDataReference dataReference) {
      // Fresh delegate instances still unsubscribe, because delegates compare equal by target and
      // method.
      dataReference.DataChanged -= new DataChangedEventHandler(DataReference_DataChanged);
      dataReference.Disposed -= new EventHandler(DataReference_Disposed);
    }

    private void DataReference_DataChanged(object sender, DataChangedEventArgs e) {
      OnDataReferenceDataChanged(new DataReferenceDataChangedEventArgs((IDataReference) sender, e));
    }

    private void DataReference_Disposed(object sender, EventArgs e) {
      // Disposing a stored reference removes it from the list, which fires Removing and Removed,
      // then unsubscribes it and passes it to DisposeDataReferenceOnRemove.
      Remove((IDataReference) sender);
    }

    #endregion

    #region Private Fields

    private bool _IncludeIndexInRemoveRangeEvents;

    #endregion
  }
}
