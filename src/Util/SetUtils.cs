/*
 * Compares or merges two non-generic collections as sets, using hashtable lookups instead of
 * linear Contains checks. CompareSets sorts the items into A-only, B-only and shared lists and
 * turns their counts into a SetComparisonType. The Equal and Disjoint results are shared instances
 * whose collections are null. MergeSets returns the union of the two collections.
 */
using System;
using System.Collections;

namespace Cytera.Mesa.Util {

	public class SetUtils {

		public enum SetComparisonType {
			Equal,
			ASubsetOfB,
			BSubsetOfA,
			Intersecting,
			Disjoint
		};

		/// <summary>
		/// Holds the comparison kind along with whichever item lists the path that built it
		/// supplied; a list not supplied is null.
		/// </summary>
		public class SetComparison {
			public static readonly SetComparison Equal = new SetComparison(SetComparisonType.Equal);
			public static readonly SetComparison Disjoint = new SetComparison(SetComparisonType.Disjoint);

			private SetComparisonType _Type;
			private ICollection _Intersection;
			private ICollection _AOnly;
			private ICollection _BOnly;

			internal SetComparison(SetComparisonType type) : this(type, null, null, null) {
			}

			internal SetComparison(SetComparisonType type, ICollection aOnly, ICollection bOnly) : this(type, null, aOnly, bOnly) {
			}

			internal SetComparison(ICollection intersection, ICollection aOnly, ICollection bOnly) : this(SetComparisonType.Intersecting, intersection, aOnly, bOnly) {
			}

			internal SetComparison(SetComparisonType type, ICollection intersection, ICollection aOnly, ICollection bOnly) {
				_Type = type;
				_Intersection = intersection;
				_AOnly = aOnly;
				_BOnly = bOnly;
			}

			public SetComparisonType Type {
				get {
					return _Type;
				}
			}

			public ICollection Intersection {
				get {
					return _Intersection;
				}
			}

			public ICollection AOnly {
				get {
					return _AOnly;
				}
			}

			public ICollection BOnly {
				get {
					return _BOnly;
				}
			}

		}

		/// <summary>
		/// A null collection counts the same as an empty one. Example: a={1,2} and b={2,3} gives
		/// Intersecting with [2], [1] and [3]; a={1,2} and b={1,2,3} gives ASubsetOfB with BOnly
		/// [3]; a={1} and b={2} gives Disjoint.
		/// </summary>
		public static SetComparison CompareSets(ICollection a, ICollection b) {
			bool aNullOrEmpty = (a == null || a.Count == 0);
			bool bNullOrEmpty = (b == null || b.Count == 0);

			if (aNullOrEmpty && bNullOrEmpty) {
				return SetComparison.Equal;
			}

			if (aNullOrEmpty) {
				// On this path no intersection is computed, and the input collections are handed
				// back as AOnly and BOnly.
				return new SetComparison(SetComparisonType.ASubsetOfB, a, b);
			}

			if (bNullOrEmpty) {
				return new SetComparison(SetComparisonType.BSubsetOfA, a, b);
			}

			int aCount = a.Count;
			int bCount = b.Count;

			IList aOnlyList = new ArrayList(aCount);
			IList bOnlyList = new ArrayList(bCount);
			IList intersectionList = new ArrayList(Math.Min(aCount, bCount));

			// The contains method takes too much time for anything but small collections. Use lookups instead.
			IDictionary acache = new Hashtable(aCount + 1);
			IDictionary bcache = new Hashtable(bCount + 1);

			foreach (object o in a) {
				// Duplicates inside a collapse to one key.
				acache[o] = o;
			}
			foreach (object o in b) {
				bcache[o] = o;
				// Items of b are sorted as they are enumerated, so the shared and B-only lists
				// follow b's order, and the A-only list follows a's order.
				if (acache.Contains(o)) intersectionList.Add(o);
				else bOnlyList.Add(o);
			}
			foreach (object o in a) {
				if (bcache.Contains(o)) continue;
				else aOnlyList.Add(o);
			}

			// Now we have our buckets, return them to the caller.
			{
				int aOnlyCount = aOnlyList.Count;
				int bOnlyCount = bOnlyList.Count;
				int intersectionCount = intersectionList.Count;

				// Simple check, if neither collection has items the other lacks, they are equal
				if (aOnlyCount == 0 && bOnlyCount == 0) return SetComparison.Equal;

				if (aOnlyCount == 0 && bOnlyCount > 0) return new SetComparison(SetComparisonType.ASubsetOfB, (ICollection)aOnlyList, (ICollection)bOnlyList);
				if (aOnlyCount > 0 && bOnlyCount == 0) return new SetComparison(SetComparisonType.BSubsetOfA, (ICollection)aOnlyList, (ICollection)bOnlyList);
				// An intersection is only checked once both sides have items of their own.
				if (intersectionCount > 0) return new SetComparison((ICollection)intersectionList, (ICollection)aOnlyList, (ICollection)bOnlyList);
				return SetComparison.Disjoint;
			}

		}

		/// <summary>
		/// Returns the other argument itself when one side is null or empty, and returns a new
		/// empty list when both are.
		/// </summary>
		public static ICollection MergeSets(ICollection a, ICollection b) {
			bool aNullOrEmpty = (a == null || a.Count == 0);
			bool bNullOrEmpty = (b == null || b.Count == 0);

			if (aNullOrEmpty && bNullOrEmpty) {
				return new ArrayList();
			}
			if (aNullOrEmpty) {
				return b;
			}
			if (bNullOrEmpty) {
				return a;
			}

			IDictionary cache = new Hashtable(a.Count + b.Count + 1);

			foreach (object o in a) {
				cache[o] = o;
			}
			foreach (object o in b) {
				cache[o] = o;
			}
			// Returns the hashtable's key collection, with duplicates removed and in no guaranteed
			// order.
			return cache.Keys;
		}
	}
}
