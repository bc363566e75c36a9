/*
 * Wraps a non-generic IEnumerator so it can be used as an IEnumerator<T>, forwarding MoveNext and
 * Reset to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cytera.Mesa.Collections
{
	public class BetterEnumerator<T> : IEnumerator<T>
	{
		private IEnumerator _Inner;

		public BetterEnumerator(IEnumerator inner)
		{
			_Inner = inner;
		}

#region Properties

		T IEnumerator<T>.Current
		{
			get
			{
				// Casts on each read of Current, so an element that is not a T fails here rather
				// than in MoveNext.
				return (T) _Inner.Current;
			}
		}

		object IEnumerator.Current
		{
			get
			{
				return _Inner.Current;
			}
		}

#endregion

#region IEnumerator Members

		bool IEnumerator.MoveNext()
		{
			return _Inner.MoveNext();
		}

		void IEnumerator.Reset()
		{
			_Inner.Reset();
		}

		#region IDisposable Members

		/// <summary>
		/// Disposing the wrapper leaves the wrapped enumerator untouched.
		/// </summary>
		void IDisposable.Dispose()
		{
			// do nothing
		}

		#endregion

		#endregion
	}
}
