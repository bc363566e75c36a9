/*
 * Holds one object and raises DataChanged with the old and new values whenever Data is assigned.
 */
using System;
using Cytera.Mesa;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.DataReference
{
    public class DataReference : DisposeNotifier, IDataReference
    {
        #region Fields

        private Object _Data;
        public event DataChangedEventHandler DataChanged;

        #endregion Fields
        #region Constructors

        public DataReference(object data)
        {
            // A null argument makes the setter do nothing, so no event is raised during
            // construction.
            this.Data = data;
        }

        #endregion Constructors
        #region Properties

        public Object Data
        {
            get
            {
                return _Data;
            }
            set
            {
                // Only a null-to-null assignment is skipped; values are not otherwise compared, so
                // assigning the same non-null object again still raises DataChanged with old and
                // new equal.
                if ((_Data != null) || (value != null))
                {
                    Object oldData = _Data;
                    _Data = value;
                    OnDataChanged(new DataChangedEventArgs(oldData, this._Data));
                }
            }
        }

        #endregion Properties
        #region Methods

        public override string ToString()
        {
            return GetType().Name + ": {" + Data + "}";
        }

        protected virtual void OnDataChanged(DataChangedEventArgs e)
        {
            if (DataChanged != null)
            {
                DataChanged(this, e);
            }
        }

        #endregion Methods
    }
}
