/*
 * Keeps a most-recent-first set of data capped at MaxCapacity, which is 50 by default. Add puts
 * the data at index 0, moving it there if it already exists or inserting it otherwise. It then
 * removes the last item when the count exceeds the cap.
 */
using System.Collections;

namespace Cytera.Mesa.Gui.DataReference.Collections
{
    public class HistoryList : DataSet
    {
        private int _MaxCapacity = 50;

        public HistoryList(IDataReferenceList innerList, IDataReferenceFactory dataReferenceFactory) : base(innerList, dataReferenceFactory)
        {}

        public HistoryList(IDataReferenceList innerList, IDataReferenceFactory dataReferenceFactory, IEqualityComparer equalityComparer) : base(innerList, dataReferenceFactory, equalityComparer)
        {}

        public int MaxCapacity
        {
            get { return _MaxCapacity; }
            set { _MaxCapacity = value; }
        }

        public override int Add(object data)
        {
            if (data == null)
            {
                return -1;
            }

            int index = IndexOf(data);

            if (index == 0)
            {
                // Already the first one in list
                return 0;
            }
            else if (index > 0)
            {
                // Already there, so move it to top
                InnerList.Move(0, InnerList[index]);
            }
            else
            {
                // Data does not already exist in list
                base.Insert(0, data);
            }

            // Only one item is trimmed per Add. For example, 50 items at capacity 50 plus a new
            // one gives 51, and the oldest is dropped to return to 50. Lowering MaxCapacity
            // therefore shrinks the list by just one item per later Add.
            if (Count > MaxCapacity)
            {
                RemoveAt(Count - 1);
            }

            return 0;
        }
    }
}
