using System;
using System.Collections;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// Performs continuous text matching against a collection of string items.
	/// </summary>
	public class TextInputItemMatchFinder
	{
		#region nested class ItemIndexCollection
		/// <summary>
		/// Collection of indices of items in a matched text collection.
		/// </summary>
		public class ItemIndexCollection : CollectionBase  
		{
			/// <summary>
			/// The constructor is internal, so only this assembly creates these collections and
			/// callers only read or edit the results.
			/// </summary>
			internal ItemIndexCollection()
			{
			}

			/// <summary>
			/// Add an <see cref="int"/> to the end of the <see cref="ItemIndexCollection"/>.
			/// </summary>
			/// <param name="itemIndex">
			/// An <see cref="int"/> to be added to the end of the <see cref="ItemIndexCollection"/>.
			/// </param>
			/// <returns>The <see cref="int"/> that has been added.</returns>
			public virtual int Add( int itemIndex )
			{
				List.Add( itemIndex );
				return itemIndex;
			}
			/// <summary>
			/// Add a range of <see cref="int"/> objects to the end of the <see cref="ItemIndexCollection"/>.
			/// </summary>
			/// <param name="itemIndices">
			/// <see cref="int"/> objects to be added to the end of the <see cref="ItemIndexCollection"/>.
			/// </param>
			public virtual void AddRange( int[] itemIndices )
			{
				AddCollection( itemIndices );
			}

			/// <summary>
			/// Add the elements from a <see cref="ICollection"/> to the end of the <see cref="ItemIndexCollection"/>.
			/// </summary>
			/// <param name="itemIndices">
			/// ICollection of int objects to be added to the end of the <see cref="ItemIndexCollection"/>.
			/// </param>
			internal virtual void AddCollection( ICollection itemIndices )
			{
				// Each element is unboxed to int. A non-int element throws InvalidCastException
				// partway through, leaving the earlier elements already added.
				foreach ( int i in itemIndices )
				{
					List.Add( i );
				}
			}

			/// <summary>
			/// Remove a specific <see cref="int"/>.
			/// </summary>
			/// <param name="itemIndex"><see cref="int"/> to search for in the <see cref="ItemIndexCollection"/>.</param>
			public virtual void Remove( int itemIndex )
			{
				List.Remove( itemIndex );
			}

			/// <summary>
			/// Gets the index of a specific <see cref="int"/>.
			/// </summary>
			/// <param name="itemIndex"><see cref="int"/> to search for in the <see cref="ItemIndexCollection"/>.</param>
			/// <returns>The zero-based index of the specified <see cref="int"/> in the collection.</returns>
			public virtual int IndexOf( int itemIndex )
			{
				return( List.IndexOf( itemIndex ) );
			}
			/// <summary>
			/// Indicates whether a given <see cref="int"/> object exists in this collection.
			/// </summary>
			/// <param name="itemIndex"><see cref="int"/> to search for in the <see cref="ItemIndexCollection"/>.</param>
			/// <returns><see langword="true"/> if the given <see cref="int"/> object exists in this collection; otherwise <see langword="false"/>.</returns>
			public virtual bool Contains( int itemIndex )
			{
				return( List.Contains( itemIndex ) );
			}

			/// <summary>
			/// Gets the <see cref="int"/> at a specific index.
			/// </summary>
			/// <value>The <see cref="int"/> value at the specified index.</value>
			public virtual int this[ int i ]
			{
				get { return( (int)List[ i ] ); }
			}

			/// <summary>
			/// Gets an array containing all the <see cref="int"/> elements contained
			/// by this <see cref="ItemIndexCollection"/>.
			/// </summary>
			/// <returns>An array containing all the <see cref="int"/>s in the 
			/// <see cref="ItemIndexCollection"/>, in their natural order.</returns>
			public virtual int[] GetValues()
			{
				int[] values = new int[ List.Count ];
				List.CopyTo( values, 0 );
				return( values );
			}
		}
		#endregion nested class ItemIndexCollection

		/// <summary>
		/// Represents a searchable collection of items that have textual representation.
		/// </summary>
		public interface IItemSource
		{
			/// <summary>
			/// Retrieves the number of items in the collection.  
			/// </summary>
			/// <returns>The number of items stored in the collection.</returns>
			int GetItemCount();

			/// <summary>
			/// Retrieves the specified item's text representation.  
			/// </summary>
			/// <param name="index">Index of the item in question.</param>
			/// <returns>The text representation of the item at the specified index.</returns>
			string GetItemText( int index );

			/// <summary>
			/// Determines if the comparison string matches the specified item's text representation. 
			/// </summary>
			/// <param name="textA">The text representation of an item in the collection to compare against.</param>
			/// <param name="textB">The text to compare against the item's text.</param>
			/// <returns><see langword="true"/> if the strings match; otherwise <see langword="false"/>.</returns>
			bool IsTextMatch( string textA, string textB );
		}

		/// <summary>
		/// The source of items to search through for matches on text input.
		/// </summary>
		private IItemSource _ItemSource;

		/// <summary>
		/// The maximum amount of time allowed to elapse between successive inputs of text
		/// designed to refine a single match.
		/// </summary>
		private int _MaximumDelayForContinuousTextInput;

		/// <summary>
		/// The time of the last text input.  Used to determine if the latest text input is part
		/// of a continuing set, derived from rapid typing.  Or, if this is the beginning of a 
		/// new set of input characters.  
		/// </summary>
		private DateTime _LastTextInputTime;

		/// <summary>
		/// If a match is not found between the StartIndex and the end of the items list, 
		/// will look from the beginning of the items list to the StartIndex for a match.
		/// </summary>
		private bool _WrapSearch;

		/// <summary>
		/// If set to true, pressing the same letter repeatedly quickly will cycle through
		/// all items in the list that start with that letter.  Otherwise, pressing the same letter repeatedly
		/// quickly will attempt to match against items in the list that start with "aa", 
		/// "aaa", "aaaa"...
		/// </summary>
		private bool _CollapseContinuousSingleCharacterInput;

		/// <summary>
		/// The accumulation of text input occuring in close succession to refine matching
		/// into the collection of items.
		/// </summary>
		private string _TextInputString;

		/// <summary>
		/// Constructs a new TextInputItemMatchFinder with the MaximumDelayForContinuousTextInput set to
		/// 1000, WrapSearch set to true, and CollapseContinuousSingleTextInput set to true.
		/// </summary>
		/// <param name="itemSource">
		/// The source of items to search for matches against.
		/// </param>
		public TextInputItemMatchFinder( IItemSource itemSource )
			: this( itemSource, 1000, true, true )
		{
		}

		/// <summary>
		/// Constructs a new TextInputItemMatchFinder with the specified properties set.  
		/// </summary>
		/// <param name="itemSource">
		/// The source of items to search for matches against.
		/// </param>
		/// <param name="maximumDelayForContinuousTextInput">
		/// The maximum amount of time allowed to elapse between successive inputs of text
		/// designed to refine a single match.
		/// </param>
		/// <param name="wrapSearch">If a match is not found between the StartIndex and the end of the items list, 
		/// will look from the beginning of the items list to the StartIndex for a match.
		/// </param>
		/// <param name="collapseContinuousSingleCharacterInput">If set to true, pressing the same letter repeatedly quickly will cycle through
		/// all items in the list that start with that letter.  Otherwise, pressing the same letter repeatedly
		/// quickly will attempt to match against items in the list that start with "aa", 
		/// "aaa", "aaaa"...
		/// </param>
		public TextInputItemMatchFinder( IItemSource itemSource, int maximumDelayForContinuousTextInput, bool wrapSearch, bool collapseContinuousSingleCharacterInput )
		{
			// The item source is fixed for the life of the finder. There is no setter.
			_ItemSource = itemSource;
			_MaximumDelayForContinuousTextInput = maximumDelayForContinuousTextInput;
			_WrapSearch = wrapSearch;
			_CollapseContinuousSingleCharacterInput = collapseContinuousSingleCharacterInput;
			// The clock starts at construction, so a first keystroke arriving within the delay is
			// appended to the empty string. The result is the same as starting fresh.
			_LastTextInputTime = DateTime.Now;
			_TextInputString = "";
		}

		/// <summary>
		/// The source of items to search through for matches on text input.
		/// </summary>
		public IItemSource ItemSource
		{
			get { return( _ItemSource ); }
		}

		/// <summary>
		/// The accumulation of text input occuring in close succession to refine matching
		/// into the collection of items.
		/// </summary>
		public string TextInputString
		{
			get { return( _TextInputString ); }
			set { _TextInputString = value; }
		}

		/// <summary>
		/// The maximum amount of time allowed to elapse between successive inputs of text
		/// designed to refine a single match.
		/// </summary>
		public int MaximumDelayForContinuousTextInput
		{
			get { return( _MaximumDelayForContinuousTextInput ); }
			set { _MaximumDelayForContinuousTextInput = value; }
		}

		/// <summary>
		/// If a match is not found between the StartIndex and the end of the items list, 
		/// will look from the beginning of the items list to the StartIndex for a match.
		/// </summary>
		public bool WrapSearch
		{
			get { return( _WrapSearch ); }
			set { _WrapSearch = value; }
		}

		/// <summary>
		/// If set to true, pressing the same letter repeatedly quickly will cycle through
		/// all items in the list that start with that letter.  Otherwise, pressing the same letter repeatedly
		/// quickly will attempt to match against items in the list that start with "aa", 
		/// "aaa", "aaaa"...
		/// </summary>
		public bool CollapseContinuousSingleCharacterInput
		{
			get { return( _CollapseContinuousSingleCharacterInput ); }
			set { _CollapseContinuousSingleCharacterInput = value; }
		}

		/// <summary>
		/// Appends the new input to the running accumulation of text input.  If the amount of time
		/// elapsed since the last text input exceeds the MaximumDelayForContinuousTextInput property, 
		/// the new input is set as the new running accumulation, overwriting any pre-existing value.
		/// </summary>
		/// <param name="newInput">
		/// The new input that will be assessed against the running accumulation of text.
		/// </param>
		public void UpdateTextInputString( char newInput )
		{
			UpdateTextInputString( newInput.ToString() );
		}

		/// <summary>
		/// Appends the new input to the running accumulation of text input.  If the amount of time
		/// elapsed since the last text input exceeds the MaximumDelayForContinuousTextInput property, 
		/// the new input is set as the new running accumulation, overwriting any pre-existing value.
		/// </summary>
		/// <param name="newInput">The new input appended to the running accumulation of text input.</param>
		public void UpdateTextInputString( string newInput )
		{
			DateTime now = DateTime.Now;
			TimeSpan timeSinceLastTextInput = now - _LastTextInputTime;
			// The accumulation restarts in two cases. One is when collapsing is on and the same
			// single character is typed again; this lets a caller move to the next match, for
			// example "a", "a" stays "a". The other is when the gap exceeds the delay, for example
			// 1200 ms against the 1000 ms default. Otherwise the input is appended, for example
			// "a" then "b" gives "ab".
			if( ( CollapseContinuousSingleCharacterInput &&
				_TextInputString.Length == 1 &&
				_TextInputString.Equals( newInput ) )
				||
				( timeSinceLastTextInput.TotalMilliseconds > MaximumDelayForContinuousTextInput ) )
			{
				_TextInputString = newInput;
			}
			else
			{
				_TextInputString += newInput;
			}

			// The time is recorded on every call, including restarts, so the delay is always
			// measured from the previous keystroke, not from the start of the word.
			_LastTextInputTime = now;
		}

		/// <summary>
		/// Finds all items that at least partially match the accumulated text input.
		/// </summary>
		/// <param name="startIndex">
		/// The index to start searching with.  If no matches are found between this index and the end of the collection, and
		/// the wrap search property has been set to true, the search will wrap back to the beginning of the
		/// collection.
		/// </param>
		/// <returns>A collection of indices of items that at least partially match the current text input string.</returns>
		public ItemIndexCollection FindMatchingItems( int startIndex )
		{
			// create container for storing matches
			ItemIndexCollection matchedItemIndices = new ItemIndexCollection();

			// get the total number of items to check against
			int itemCount = ItemSource.GetItemCount();

			// for robustness, if there are no items, do nothing
			if( itemCount == -1 )
			{
				return ( matchedItemIndices );
			}

			// from the start index all the way to the last item,
			// find items that match our text input
			for( int i = startIndex; i < itemCount; i++ )
			{
				string itemText = ItemSource.GetItemText( i );

				if( IsMatch( itemText ) )
				{
					matchedItemIndices.Add( i );
				}
			}

			// if wrap search, find all items from last item
			// back up to start index
			if( WrapSearch &&
				startIndex > 0 )
			{
				for( int i = 0; i < startIndex; i++ )
				{
					string itemText = ItemSource.GetItemText( i );

					if( IsMatch( itemText ) )
					{
						matchedItemIndices.Add( i );
					}
				}
			}

			return ( matchedItemIndices );
		}

		/// <summary>
		/// Finds the first item that at least partially matches the current accumulated text input string.
		/// </summary>
		/// <param name="startIndex">
		/// The index to start searching with.  If no matches are found between this index and the end of the collection, and
		/// the wrap search property has been set to true, the search will wrap back to the beginning of the
		/// collection.
		/// </param>
		/// <returns>-1 if not match is found, or the index of the first match encountered.</returns>
		public int FindFirstMatchingItem( int startIndex )
		{
			// get the total number of items to check against
			int itemCount = ItemSource.GetItemCount();

			// from the start index all the way to the last item,
			// find an item that matches our text input
			for( int i = startIndex; i < itemCount; i++ )
			{
				// A startIndex at or beyond the count skips this loop. With wrapping, the second
				// loop then covers indices from 0 up to startIndex, which can pass the item count.
				string itemText = ItemSource.GetItemText( i );

				if( IsMatch( itemText ) )
				{
					// break out of search loop already! we found a match!
					return ( i );
				}
			}

			// if wrap search, find one item from last item
			// back up to start index
			if( WrapSearch &&
				startIndex > 0 )
			{
				for( int i = 0; i < startIndex; i++ )
				{
					string itemText = ItemSource.GetItemText( i );

					if( IsMatch( itemText ) )
					{
						// break out of search loop already! we found a match!
						return ( i );
					}
				}
			}

			// if we didn't find any matches, return -1 to indicate not found
			return ( -1 );
		}

		/// <summary>
		/// Determines if the item text is a match with the accumulated text input.
		/// </summary>
		/// <param name="itemText">The item to check against.</param>
		/// <returns><see langword="true"/> if the item is a match, otherwise <see langword="false"/>.</returns>
		public bool IsMatch( string itemText )
		{
			// The source decides what a match means, such as prefix or case rules. The item text
			// is passed first and the typed text second.
			return ( ItemSource.IsTextMatch( itemText, this.TextInputString ) );
		}
	}
}
