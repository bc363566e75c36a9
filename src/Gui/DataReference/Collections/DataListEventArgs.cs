/*
 * Event data for DataList notifications: the affected data (or the whole array for AfterSet from
 * Set(object[])), its index, and a LastInRange flag forwarded from the inner list. The
 * two-argument constructor sets LastInRange to true.
 */
using System;

namespace Cytera.Mesa.Gui.DataReference.Collections
{
    public class DataListEventArgs : EventArgs
    {
        private object _Data;
        private int _Index;
        private bool _LastInRange;

        public DataListEventArgs(object data, int index) : this(data, index, true)
        {
        }

        public DataListEventArgs(object data, int index, bool lastInRange)
        {
            _Data = data;
            _Index = index;
            _LastInRange = lastInRange;
        }

        public object Data
        {
            get { return _Data; }
        }

        public int Index
        {
            get { return _Index; }
        }

        public bool LastInRange
        {
            get { return _LastInRange; }
        }
    }
}
