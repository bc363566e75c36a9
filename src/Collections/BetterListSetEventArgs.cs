/*
 * Immutable event data holding an index with the old and new value at that position, all fixed at
 * construction and exposed read-only.
 */
using System;

namespace Cytera.Mesa.Collections
{
	public class BetterListSetEventArgs<T> : EventArgs
	{
		public BetterListSetEventArgs(int index, T oldValue, T newValue)
		{
			_Index = index;
			_OldValue = oldValue;
			_NewValue = newValue;
		}

		public int Index
		{
			get
			{
				return _Index;
			}
		}

		public T OldValue
		{
			get
			{
				return _OldValue;
			}
		}

		public T NewValue
		{
			get
			{
				return _NewValue;
			}
		}

		private int _Index;
		private T _OldValue;
		private T _NewValue;
	}
}
