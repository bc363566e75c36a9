namespace Cytera.Mesa.Data.Types {
  using System;

  /// <summary>
  /// Generic implementation of the <see cref="IRange{T}"/> interface.
  /// </summary>
  /// <typeparam name="T">
  /// Type of value representing the bounds of the range.
  /// </typeparam>
  public class Range<T> : IRange<T> {
    private readonly   T     _Start;
    private readonly   T     _End;

    /// <summary>
    /// Constructs a new instance of the <code>Range</code> class with the specified
    /// bounds.
    /// </summary>
    /// <param name="start">
    /// Beginning of the range.
    /// </param>
    /// <param name="end">
    /// Ending of the range.
    /// </param>
    public Range(T start, T end) {
      _Start = start;
      _End   = end;
    }

    /// <summary>
    /// Gets the start bound of the range.
    /// </summary>
    public T Start {
      get {
        return _Start;
      }
    }

    /// <summary>
    /// Gets the end bound of the range.
    /// </summary>
    public T End {
      get {
        return _End;
      }
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">
    /// The object to compare with the current object.
    /// </param>
    /// <returns>
    /// <code>true</code> if the specified object is equal to the current object, <code>false</code> otherwise.
    /// </returns>
    public override bool Equals(object obj) {
      // For this class base.Equals is reference equality, a shortcut for the same instance.
      if (base.Equals(obj)) {
        return true;
      }

      // The type must match exactly, so a Range<int> never equals a Range<long> with the same
      // bounds.
      Range<T> other = obj as Range<T>;
      if (other == null) {
        return false;
      }

      // One null bound against a non-null bound means unequal; two null bounds count as equal.
      if ((Start != null) ^ (other.Start != null)) {
        return false;
      }

      if ((Start != null) && (other.Start != null)) {
        if (!(Start.Equals(other.Start))) {
          return false;
        }
      }

      if ((End != null) ^ (other.End != null)) {
        return false;
      }

      if ((End != null) && (other.End != null)) {
        if (!End.Equals(other.End)) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Serves as a hash function for the <code>Range</code> type.
    /// </summary>
    /// <returns>
    /// A hash code for the current <code>Range</code> instance.
    /// </returns>
    public override int GetHashCode() {
      // XOR of the bound hashes agrees with Equals. (a, b) and (b, a) share a hash, and a range
      // with equal bounds hashes to 0.
      int hashCode = 0;

      if (Start != null) {
        hashCode ^= Start.GetHashCode();
      }

      if (End != null) {
        hashCode ^= End.GetHashCode();
      }

      return hashCode;
    }

    /// <summary>
    /// Returns a <code>String</code> that represents the current <code>Range</code>.
    /// </summary>
    /// <returns>
    /// A <code>String</code> that represents the current <code>Range</code>.
    /// </returns>
    public override string ToString() {
      return String.Format("({0}, {1})", Start, End);
    }
  }
}
