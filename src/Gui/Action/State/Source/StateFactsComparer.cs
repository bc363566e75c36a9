namespace Cytera.Mesa.Gui.Action.State.Source
{
	using System;
	using System.Collections;

	/// <summary>
	/// <code>IComparer</code> implementation that compares the fact values (of type
	/// <code>int[]</code>) of two objects.  Facts lists of greater length are greater
	/// (that is, X > Y ==> X.length > Y.length).  If facts lists are of equal length,
	/// the result is 1 when any fact of X does not appear in Y, and 0 otherwise.
	/// </summary>
	public class StateFactsComparer : IComparer
	{
		/// <summary>
		/// Compares two objects when inserting into a collection.
		/// </summary>
		/// <param name="x">
		/// The first object.
		/// </param>
		/// <param name="y">
		/// The second object.
		/// </param>
		/// <returns>
		/// A value indicating whether the first object is greater than,
		/// less than, or equal to the second.
		/// </returns>
		public int Compare(object x, object y) {
			// Arguments that are not int[] become null and so sort before any array.
			return CompareFacts(x as int[], y as int[]);
		}

		/// <summary>
		/// Determines the relative weight of two fact lists.
		/// </summary>
		/// <param name="x">
		/// The first fact list.
		/// </param>
		/// <param name="y">
		/// The second fact list.
		/// </param>
		/// <returns>
		/// A value indicating whether the first fact list is greater than,
		/// less than, or equal to the second.
		/// </returns>
		public int CompareFacts(int[] x, int[] y) {
			if (x == y) {
				return 0;
			}
			
			if (x == null) {
				return -1;
			} 
			
			if (y == null) {
				return 1;
			} 

			// A longer list is greater by the length difference: 5 facts against 3 returns 2.
			int lengthDifference = x.Length - y.Length; 

			if (lengthDifference != 0) {
				return lengthDifference;
			}  

			// For equal lengths only membership is checked, so order and duplicates are ignored.
			// {1,2} against {2,1} returns 0, and so does {1,1} against {1,2}. This branch only
			// ever returns 1 or 0.
			for (int i = 0; i < x.Length; ++i) {
				int xv = x[i];
				bool found = false;
				for (int j = 0; j < y.Length; ++j) {
					if (y[j] == xv) {
						found = true;
						break;
					}
				}

				if (!found) {
					return 1;
				}
			}

			return 0;
		}
	}
}
