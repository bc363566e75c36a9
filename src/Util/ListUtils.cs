/*
 * Compares two lists element by element, in order.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Cytera.Mesa.Util
{
    public class ListUtils
    {
        #region Constructors

        #endregion

        #region Methods

        public static bool ListEquals(IList list1, IList list2)
        {
            // The same reference, including both lists being null, counts as equal.
            if (Object.ReferenceEquals(list1, list2))
            {
                return true;
            }

            if ((list1 == null && list2 != null) || (list1 != null && list2 == null))
            {
                return false;
            }

            // Lists of different lengths differ without any element being compared.
            if (list1.Count != list2.Count)
            {
                return false;
            }

            for (int i = 0, iSize = list1.Count; i < iSize; ++i)
            {
                object o1 = list1[i];
                object o2 = list2[i];
                // Object.Equals handles null elements: [1, null] and [1, null] match, but [1, 2]
                // and [2, 1] do not.
                if (!Object.Equals(o1, o2))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
