/*
 * Event payload pairing a list position with an element value, both fixed at construction and
 * exposed read-only.
 */
using System;

namespace Cytera.Mesa.Collections
{
	public class BetterListIndexEventArgs<T> : EventArgs
	{
		private int _Index;
		private T _Value;

		public BetterListIndexEventArgs(int index, T value)
		{
			_Index = index;
			_Value = value;
		}

		public int Index
		{
			get
			{
				return _Index;
			}
		}

		public T Value
		{
			get
			{
				return _Value;
			}
		}
	}
}
