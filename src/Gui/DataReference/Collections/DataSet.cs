/*
 * Turns DataList into a set that refuses null and duplicate data, using a Hashtable that maps each
 * data object to its IDataReference. The table is updated only through the overridden inner-list
 * event handlers: inserts map, removes unmap, clears empty it and data changes re-key. Add and
 * Insert do not update it directly. Contains and GetDataReferenceForData become hash lookups
 * instead of linear scans, and IndexOf uses the lookup to return early for absent data.
 */
using System;
using System.Collections;

namespace Cytera.Mesa.Gui.DataReference.Collections
{
    public class DataSet : DataList
    {
        private IDictionary _SetDictionary;

        public DataSet(IDataReferenceList innerList, IDataReferenceFactory dataReferenceFactory) : this(innerList, dataReferenceFactory, null)
        {}

        public DataSet(IDataReferenceList innerList, IDataReferenceFactory dataReferenceFactory, IEqualityComparer equalityComparer) : base(innerList, dataReferenceFactory)
        {
            // With a null comparer, the Hashtable uses each key's own Equals and GetHashCode.
            // Otherwise the given comparer decides which items count as duplicates.
            _SetDictionary = new Hashtable(equalityComparer);
        }

        protected IDictionary SetDictionary
        {
            get { return _SetDictionary; }
        }

        public override int Add(object data)
        {
            // Returns -1 for null or already-present data, not the index of the existing entry.
            if (data != null && !Contains(data))
            {
                return base.Add(data);
            }

            return -1;
        }

        public override void AddRange(object[] dataArray)
        {
            object[] dataSet = CreateDataSet(dataArray);

            if (dataSet != null && dataSet.Length > 0)
            {
                base.AddRange(dataSet);
            }
        }

        public override void Insert(int index, object data)
        {
            if (data != null && !Contains(data))
            {
                base.Insert(index, data);
            }
        }

        public override bool Contains(object data)
        {
            if (data == null)
            {
                return false;
            }

            return SetDictionary.Contains(data);
        }

        public override int IndexOf(object data)
        {
            if (!Contains(data))
            {
                return -1;
            }

            return base.IndexOf(data);
        }

        public override IDataReference GetDataReferenceForData(object data)
        {
            // A hash lookup that returns null when the data is not mapped.
            return (IDataReference)SetDictionary[data];
        }

        protected virtual object[] CreateDataSet(object[] dataArray)
        {
            if (dataArray == null)
            {
                return null;
            }

            IList dataList = new ArrayList(dataArray.Length);

            foreach (object data in dataArray)
            {
                if (data != null && !Contains(data))
                {
                    dataList.Add(data);
                }
            }

            // When nothing was filtered, the original array is returned without a copy. Otherwise
            // a new array of the same element type holds the remaining items; for example, a
            // string[] of 4 with one null and one present item becomes a string[] of 2.
            if (dataList.Count == dataArray.Length)
            {
                return dataArray;
            }

            object[] dataSet = (object[])Array.CreateInstance(dataArray.GetType().GetElementType(), dataList.Count);
            dataList.CopyTo(dataSet, 0);
            return dataSet;
        }

        protected override void InnerList_Inserted(object sender, DataReferenceListEventArgs e)
        {
            // Mapping happens before the base forwards the event, so Inserted subscribers already
            // see the item through Contains.
            MapDataReference(e.DataReference);
            base.InnerList_Inserted(sender, e);
        }

        protected override void InnerList_Removed(object sender, DataReferenceListEventArgs e)
        {
            UnmapDataReference(e.DataReference);
            base.InnerList_Removed(sender, e);
        }

        protected override void InnerList_Cleared(object sender, EventArgs e)
        {
            SetDictionary.Clear();
            base.InnerList_Cleared(sender, e);
        }

        protected override void InnerList_DataReferenceDataChanged(object sender, DataReferenceDataChangedEventArgs e)
        {
            // Old data is unmapped before the reference is mapped under its new data. When old and
            // new data are equal, the entry therefore ends up present rather than removed.
            UnmapData(e.DataChangedEventArgs.OldData);
            MapDataReference(e.DataReference);
            base.InnerList_DataReferenceDataChanged(sender, e);
        }

        private void MapDataReference(IDataReference dataReference)
        {
            // References with null Data are never mapped, so Contains cannot find them.
            if (dataReference != null && dataReference.Data != null)
            {
                SetDictionary[dataReference.Data] = dataReference;
            }
        }

        private void UnmapDataReference(IDataReference dataReference)
        {
            if (dataReference != null)
            {
                UnmapData(dataReference.Data);
            }
        }

        private void UnmapData(object data)
        {
            if (data != null)
            {
                SetDictionary.Remove(data);
            }
        }
    }
}
