using System;

namespace Cytera.Mesa.Data.Types
{
	/// <summary>
	/// Provides a class that represents a simple container for a pair of objects.
	/// </summary>
	/// <typeparam name="T">Type of the first object.</typeparam>
	/// <typeparam name="U">Type of the second object.</typeparam>
	[Serializable]
	public sealed class Pair<T, U>
	{
		private readonly T _First;
		private readonly U _Second;
		/// <summary>
		/// Cached at construction; safe only because both fields are readonly and set once.
		/// </summary>
		private readonly int _HashCode;

		/// <summary>
		/// Initializes a new instance of the <see cref="Pair&lt;T, U&gt;" />
		/// class that takes in the specified elements.
		/// </summary>
		/// <param name="first">First elements.</param>
		/// <param name="second">Second elements.</param>
		public Pair(T first, U second)
		{
			_First = first;
			_Second = second;
			_HashCode = ComputeHashCode();
		}

		/// <summary>
		/// Gets the first item in the pair.
		/// </summary>
		/// <value>The first item in the pair.</value>
		public T First
		{
			get { return _First; }
		}

		/// <summary>
		/// Gets the second item in the pair.
		/// </summary>
		/// <value>The second item in the pair.</value>
		public U Second
		{
			get { return _Second; }
		}

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// <c>true</c> if the specified <see cref="T:System.Object"/> is equal to the current
		/// <see cref="T:System.Object"/>; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Object.Equals here is reference equality, so this is a shortcut for the same
			// instance.
			if (base.Equals(obj))
			{
				return true;
			}
			Pair<T, U> comparePair = obj as Pair<T, U>;
			if (comparePair == null)
			{
				return false;
			}
			// Exactly one side null means unequal; two nulls fall through and count as equal.
			if ((First == null) ^ (comparePair.First == null))
			{
				return false;
			}
			if ((First != null) && (comparePair.First != null))
			{
				if (!First.Equals(comparePair.First))
				{
					return false;
				}
			}
			if ((Second == null) ^ (comparePair.Second == null))
			{
				return false;
			}
			if ((Second != null) && (comparePair.Second != null))
			{
				if (!Second.Equals(comparePair.Second))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			return _HashCode;
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return string.Format("({0}, {1})", First, Second);
		}

		/// <summary>
		/// Computes the hash code.
		/// </summary>
		/// <returns>Hash code.</returns>
		private int ComputeHashCode()
		{
			// XOR means swapped values hash alike, so (1, 2) and (2, 1) share a hash code, as does
			// any pair whose two hash codes are equal (both give 0).
			int hashCode = 0;
			if (First != null)
			{
				// The hash is taken once in the constructor, so a mutable element that changes
				// later leaves the cached hash stale.
				hashCode ^= First.GetHashCode();
			}
			if (Second != null)
			{
				hashCode ^= Second.GetHashCode();
			}
			return hashCode;
		}
	}
}
