/*
 * Immutable event payload carrying a dictionary key together with its value before and after a
 * change; the constructor captures all three and the properties only read them back.
 */
using System;

namespace Cytera.Mesa.Collections
{
	public sealed class BetterDictionaryEventArgs<TKey, TValue> : EventArgs
	{
		#region Declarations

		private TKey _Key;
		private TValue _OldValue;
		private TValue _NewValue;

		#endregion

		#region Constructors

		public BetterDictionaryEventArgs(TKey key, TValue oldValue, TValue newValue)
		{
			_Key = key;
			_OldValue = oldValue;
			_NewValue = newValue;
		}

		#endregion

		#region Properties

		public TKey Key
		{
			get
			{
				return _Key;
			}
		}

		public TValue OldValue
		{
			get
			{
				return _OldValue;
			}
		}

		public TValue NewValue
		{
			get
			{
				return _NewValue;
			}
		}

		#endregion
	}
}
