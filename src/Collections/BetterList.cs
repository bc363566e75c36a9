using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Cytera.Mesa.Collections
{
	/// <summary>
	/// Represents a strongly typed list of objects that can be accessed by index.
	/// </summary>
	/// <typeparam name="T">
	/// The type of elements in the <see cref="BetterList{T}"/>.
	/// </typeparam>
	public class BetterList<T> : 
        CollectionBase, 
        IList<T>
    {
		#region Members
		/// <summary>
		/// Handlers are kept in private delegate fields so the explicit add/remove accessors below
		/// can lock, and so the On* methods can raise them directly.
		/// </summary>
		private BetterListIndexEventHandler<T> inserting;
		private BetterListIndexEventHandler<T> inserted;
		private BetterListIndexEventHandler<T> removing;
		private BetterListIndexEventHandler<T> removed;
		private BetterListSetEventHandler<T> setting;
		private BetterListSetEventHandler<T> set;
		private EventHandler clearing;
		private EventHandler cleared;
		#endregion Members

		#region Creation

		/// <summary>
		/// Initializes a new instance of the <see cref="BetterList{T}"/> class.
		/// </summary>
		public BetterList()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="BetterList{T}"/> class 
		/// with the specified capacity.
		/// </summary>
		/// <param name="capacity">
		/// The initial storage capacity of the <see cref="BetterList{T}"/>.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para>
		/// <paramref name="capacity"/> is negative or exceeds the 
		/// maximum capacity.
		/// </para>
		/// </exception>
		public BetterList(int capacity)
            : base(capacity)
		{
		}
		#endregion Creation

		/// <summary>
		/// Gets a value indicating whether the <see cref="BetterList{T}"/> is read-only.
		/// </summary>
		/// <value>
		/// <c>true</c> if the <see cref="BetterList{T}"/> is read-only; 
		/// otherwise, <c>false</c>.
		/// <para>
		/// true if the <see cref="BetterList{T}"/>
		/// is read-only; otherwise, false. The default is false.
		/// </para>
		/// </value>
		public bool IsReadOnly
		{
			// Defers to the CollectionBase inner list, which is writable, so this reports false
			// unless a derived class changes List.
			get {return List.IsReadOnly;}
		}

		#region Events
		/// <summary>
		/// Occurs before an element is inserted into a <see cref="BetterList{T}"/>.
		/// </summary>
		public event BetterListIndexEventHandler<T> Inserting
		{
			// Synchronized locks on this instance, so subscribing from several threads cannot lose
			// a handler; raising the event takes no lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {inserting += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {inserting -= value;}
		}
		
		/// <summary>
		/// Occurs after an element is inserted into a <see cref="BetterList{T}"/>.
		/// </summary>
		public event BetterListIndexEventHandler<T> Inserted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {inserted += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {inserted -= value;}
		}

		/// <summary>
		/// Occurs before an element is removed from a <see cref="BetterList{T}"/>.
		/// </summary>
		public event BetterListIndexEventHandler<T> Removing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {removing += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {removing -= value;}
		}
		
		/// <summary>
		/// Occurs after an element is removed from a <see cref="BetterList{T}"/>.
		/// </summary>
		public event BetterListIndexEventHandler<T> Removed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {removed += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {removed -= value;}
		}

		/// <summary>
		/// Occurs before the value of an element is changed in a <see cref="BetterList{T}"/>.
		/// </summary>
		public event BetterListSetEventHandler<T> Setting
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {setting += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {setting -= value;}
		}

		/// <summary>
		/// Occurs after the value of an element is changed in a <see cref="BetterList{T}"/>.
		/// </summary>
		public event BetterListSetEventHandler<T> Set
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {set += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {set -= value;}
		}

		/// <summary>
		/// Occurs before a <see cref="BetterList{T}"/> is cleared.
		/// </summary>
		public event EventHandler Clearing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {clearing += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {clearing -= value;}
		}

		/// <summary>
		/// Occurs after a <see cref="BetterList{T}"/> is cleared.
		/// </summary>
		public event EventHandler Cleared
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {cleared += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {cleared -= value;}
		}
		#endregion Events

		#region Methods

		/// <summary>
		/// Determines the index of a specific item in the <see cref="BetterList{T}"/>.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="BetterList{T}"/>.</param>
		/// <returns>
		/// The index of <paramref name="item"/> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(T item)
		{
			// Goes through List rather than InnerList so reads share the same wrapper that raises
			// the change events on writes.
			return List.IndexOf(item);
		}

		/// <summary>
		/// Inserts an element into the <see cref="BetterList{T}"/> at the specified index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which <paramref name="item"/> should be inserted.
		/// </param>
		/// <param name="item">
		/// The object to insert into the <see cref="BetterList{T}"/>.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para>
		/// <paramref name="index"/> is less than zero.
		/// </para>
		/// <para>
		/// -or- 
		/// </para>
		/// <para>
		/// <paramref name="index"/> is equal to or greater than <see cref="List.Count"/>.
		/// </para>
		/// </exception>
		public void Insert(int index, T item)
		{
			// Using List instead of InnerList routes the call through OnInsert and
			// OnInsertComplete, which raise Inserting and Inserted; InnerList would skip both
			// events.
			List.Insert(index, item);
		}

		#region IList<T> Members

		#region this
		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <returns>
		/// The element at the specified index.
		/// <para>
		/// The element at the specified index.
		/// </para>
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para>
		/// <paramref name="index"/> is less than zero.
		/// </para>
		/// <para>
		/// -or- 
		/// </para>
		/// <para>
		/// <paramref name="index"/> is equal to or greater than <see cref="List.Count"/>.
		/// </para>
		/// </exception>
		/// <exception cref="InvalidCastException">
		/// <para>
		/// During a set operation, <paramref name="item"/> is not of the
		/// type that will be held by a derived type.
		/// This exception is thrown when a derived class sets the element as the specified
		/// generic type.
		/// </para>
		/// </exception>
		public T this[int index]
		{
			// The inner list holds objects, so every read casts back to T; an element of another
			// type put in through InnerList would throw InvalidCastException here.
			get { return ((T)List[index]); }
			// Setting through List raises Setting before the replace and Set after it.
			set {List[index] = value;}
		}

		#endregion this

		#region Add

		/// <summary>
		/// Adds an element to the end of the <see cref="BetterList{T}"/>.
		/// </summary>
		/// <param name="item">
		/// The object to be added to the end of the <see cref="BetterList{T}"/>.
		/// </param>
		public void Add(T item)
		{
			// Add goes through List as well, so it raises Inserting and Inserted with the index at
			// the end of the list.
			List.Add(item);
		}

		#endregion Add

		#region Contains

		/// <summary>
		/// Determines whether the specified value belongs to the <see cref="BetterList{T}"/>.
		/// </summary>
		/// <param name="item">
		/// The object to search for in the <see cref="BetterList{T}"/>.
		/// </param>
		/// <returns>
		/// <see lang="true"/> if the object parameter belongs to the 
		/// <see cref="BetterList{T}"/>; otherwise, <see lang="false"/>.
		/// </returns>
		public bool Contains(T item)
		{
			return List.Contains(item);
		}
		#endregion Contains

		#region CopyTo
		/// <summary>
		/// Copies the elements of the <see cref="BetterList{T}"/> to an
		/// array.
		/// </summary>
		/// <param name="array">
		/// The destination array.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// <paramref name="array"/> is null.
		/// </para>
		/// </exception>
		public void CopyTo(T[] array)
		{
			// Copies into the array starting at index zero.
			CopyTo(array, 0);
		}
		/// <summary>
		/// Copies the elements of the <see cref="BetterList{T}"/> to a
		/// one-dimensional <see cref="Array"/>, starting at the given index.
		/// </summary>
		/// <param name="array">
		/// The destination <see cref="Array"/>.
		/// </param>
		/// <param name="arrayIndex">
		/// The number of zero-based index in 
		/// <paramref name="array"/> that corresponds to the first 
		/// item of the <see cref="BetterList{T}"/>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// <paramref name="array"/> is null.
		/// </para>
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para>
		/// <paramref name="arrayIndex"/> is less than zero.
		/// </para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para>
		/// <paramref name="array"/> is multi-dimensional.
		/// </para>
		/// <para>
		/// -or- 
		/// </para>
		/// <para>
		/// The length of <see cref="List"/> is greater than the available space 
		/// from <paramref name="arrayIndex"/> to the end of the destination 
		/// <paramref name="array"/>.
		/// </para>
		/// <para>
		/// -or- 
		/// </para>
		/// <para>
		/// The type of the <see cref="List"/> cannot be cast automatically to 
		/// the type of the destination <paramref name="array"/>.
		/// </para>
		/// </exception>
		public void CopyTo(T[] array, int arrayIndex)
		{
			// Throws the ArrayList exceptions described above when the array is null, too short or
			// of the wrong element type.
			List.CopyTo(array, arrayIndex);
		}
		#endregion CopyTo

		#region Remove

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="BetterList{T}"/>.
		/// </summary>
		/// <param name="item">
		/// The object to remove from the <see cref="BetterList{T}"/>.
		/// </param>
		/// <returns>
		/// <see lang="true"/> if a component of type <typeparamref name="T"/> 
		/// was successfully removed from the <see cref="BetterList{T}"/>;
		/// otherwise, <see lang="false"/>.
		/// This method also returns <see lang="false"/> if <paramref name="item"/> was not 
		/// found in the list.
		/// </returns>
		public bool Remove(T item)
		{
			// The extra Contains check gives the bool result that IList<T> asks for; when the item
			// is missing nothing is removed and no Removing or Removed event fires.
			if (List.Contains(item))
			{
				// Only the first equal element is removed, found by Equals; duplicates after it
				// stay.
				List.Remove(item);
				return true;
			}
			return false;
		}
		#endregion Remove

		#endregion

		#region IEnumerable<T> Members

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="List"/>.
		/// </summary>
		/// <returns>
		/// An enumerator that implements <see cref="IEnumerator"/>.
		/// </returns>
		public IEnumerator<T> GetEnumerator()
		{
			// The non-generic enumerator is wrapped so callers get an IEnumerator<T>, which keeps
			// foreach over the list typed.
			return new BetterEnumerator<T>(List.GetEnumerator());
		}
		#endregion

		#endregion Methods

		#region Event Bubbling

		/// <summary>
		/// Raises the <see cref="Inserting"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="BetterListIndexEventArgs{T}"/> that contains the event data.
		/// </param>
		protected virtual void OnInserting(BetterListIndexEventArgs<T> e)
		{
			// The delegate field is read twice without a local copy, so a handler removed on
			// another thread between the check and the call can leave the field null.
			if (inserting != null)
				inserting(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Inserted"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="BetterListIndexEventArgs{T}"/> that contains the event data.
		/// </param>
		protected virtual void OnInserted(BetterListIndexEventArgs<T> e)
		{
			if (inserted != null)
				inserted(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Removing"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="BetterListIndexEventArgs{T}"/> that contains the event data.
		/// </param>
		protected virtual void OnRemoving(BetterListIndexEventArgs<T> e)
		{
			if (removing != null)
				removing(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Removed"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="BetterListIndexEventArgs{T}"/> that contains the event data.
		/// </param>
		protected virtual void OnRemoved(BetterListIndexEventArgs<T> e)
		{
			if (removed != null)
				removed(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Setting"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="BetterListSetEventArgs{T}"/> that contains the event data.
		/// </param>
		protected virtual void OnSetting(BetterListSetEventArgs<T> e)
		{
			if (setting != null)
				setting(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Set"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="BetterListSetEventArgs{T}"/> that contains the event data.
		/// </param>
		protected virtual void OnSet(BetterListSetEventArgs<T> e)
		{
			if (set != null)
				set(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Clearing"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnClearing(EventArgs e)
		{
			if (clearing != null)
				clearing(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Cleared"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnCleared(EventArgs e)
		{
			if (cleared != null)
				cleared(this, e);
		}
		#endregion Event Bubbling

		#region Overriden Protected Methods
		/// <summary>
		/// Performs additional custom processes before inserting a new element into the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">
		/// The new value of the element at <paramref name="index"/>.
		/// </param>
		protected sealed override void OnInsert(int index, object value)
		{
			// The before-event is raised first, so a handler that throws stops the insert before
			// anything is stored.
			OnInserting(new BetterListIndexEventArgs<T>(index, (T)value));
			base.OnInsert(index, value);
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">
		/// The new value of the element at <paramref name="index"/>.
		/// </param>
		protected sealed override void OnInsertComplete(int index, object value)
		{
			// Fires only after CollectionBase has committed the item, so the index given to
			// handlers is already valid.
			OnInserted(new BetterListIndexEventArgs<T>(index, (T)value));
			base.OnInsertComplete(index, value);
		}

		/// <summary>
		/// Performs additional custom processes before removing the contents of the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from index.</param>
		protected sealed override void OnRemove(int index, object value)
		{
			// Raised while the element is still in the list; a throwing handler stops the removal.
			OnRemoving(new BetterListIndexEventArgs<T>(index, (T)value));
			base.OnRemove(index, value);
		}

		/// <summary>
		/// Performs additional custom processes after removing the contents of the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from index.</param>
		protected sealed override void OnRemoveComplete(int index, object value)
		{
			// At this point index no longer holds value, and later elements have moved down one
			// place.
			OnRemoved(new BetterListIndexEventArgs<T>(index, (T)value));
			base.OnRemoveComplete(index, value);
		}

		/// <summary>
		/// Performs additional custom processes before setting a value in the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which oldValue can be found.</param>
		/// <param name="oldValue">
		/// The value to replace with newValue.
		/// </param>
		/// <param name="newValue">The new value.</param>
		protected sealed override void OnSet(int index, object oldValue, object newValue)
		{
			// The old and new values are both cast to T; a null value for a value-type T throws
			// NullReferenceException here.
			OnSetting(new BetterListSetEventArgs<T>(index, (T)oldValue, (T)newValue));
			base.OnSet(index, oldValue, newValue);
		}

		/// <summary>
		/// Performs additional custom processes after setting a value in the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which oldValue can be found.</param>
		/// <param name="oldValue">
		/// The value to replace with newValue.
		/// </param>
		/// <param name="newValue">The new value.</param>
		protected sealed override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// This overload takes event args and raises the public Set event; the override it sits
			// in has the CollectionBase (index, old, new) signature.
			OnSet(new BetterListSetEventArgs<T>(index, (T)oldValue, (T)newValue));
			base.OnSetComplete(index, oldValue, newValue);
		}

		/// <summary>
		/// Performs additional custom processes before clearing the contents of the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		protected sealed override void OnClear()
		{
			// Handlers can still read every element here because nothing has been removed yet.
			OnClearing(EventArgs.Empty);
			base.OnClear();
		}

		/// <summary>
		/// Performs additional custom processes after clearing the contents of the 
		/// <see cref="BetterList{T}"/> instance.
		/// </summary>
		protected sealed override void OnClearComplete()
		{
			// Clear raises one Clearing and one Cleared pair and never a Removing or Removed per
			// element.
			OnCleared(EventArgs.Empty);
			base.OnClearComplete();
		}

		#endregion Overriden Protected Methods
	}
}
