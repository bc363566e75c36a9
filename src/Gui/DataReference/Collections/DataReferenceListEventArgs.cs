/*
 * Event data for a data reference at a list position, adding the index and a LastInRange flag to
 * the base reference arguments.
 */
namespace Cytera.Mesa.Gui.DataReference.Collections
{
    #region DataReferenceListEventArgs class
    public class DataReferenceListEventArgs : DataReferenceEventArgs
    {
        private int         _Index;
        private bool        _LastInRange;

        /// <summary>
        /// The two-argument form passes lastInRange as true, so an event for a single item counts
        /// as the end of its range.
        /// </summary>
        public DataReferenceListEventArgs
        (
            IDataReference      dataReference,
            int                 index
        )
          : this
        (
            dataReference,
            index,
            true
        )
        {}

        public DataReferenceListEventArgs
        (
            IDataReference      dataReference,
            int                 index,
            bool                lastInRange
        )
          : base(dataReference)
        {
            // Index is stored as given, with no range check made here.
            _Index                      = index;

            _LastInRange                = lastInRange;
        }

        public int Index
        {
            get
            {
                return _Index;
            }
        }

        public bool LastInRange
        {
            get
            {
                return _LastInRange;
            }
        }
    }
    #endregion
}
