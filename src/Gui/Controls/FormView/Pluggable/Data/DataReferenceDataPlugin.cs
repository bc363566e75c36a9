/*
 * Adapts an IDataReference into a data plugin. The reference's raw Data is exposed directly, and
 * the plugin's Value is derived from it by the subclass's GetValue. The constructor subscribes to
 * the reference's DataChanged. On each change, both the old and the new data are mapped through
 * GetValue, and ValueChanged is raised only when the mapped values differ. Disposal unsubscribes
 * from the reference.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Util;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable.Data
{
	public abstract class DataReferenceDataPlugin : AbstractDataPlugin
	{
    	IDataReference _DataReference;

		public DataReferenceDataPlugin(IDataReference dataReference) : base()
		{
            _DataReference = dataReference;
            _DataReference.DataChanged += new DataChangedEventHandler(DataReference_DataChanged);
		}

		public object Data
		{
			get
			{
				return _DataReference.Data;
			}
		}
		
		public IDataReference DataReference
		{
			get
			{
				return _DataReference;
			}
		}

		public sealed override Object Value
		{
			get
			{
				return GetValue(Data);
			}
		}
		
		protected abstract Object GetValue(Object data);

		public override string ToString()
		{
			return GetType().Name + ": {" + this.Data + "}";
		}
		
        /// <summary>
        /// Compares derived values, not raw data, and sets the flag when they differ. The same
        /// reference, including both null, fires nothing. Exactly one null counts as different. Two
        /// ILists go through ListUtils.ListEquals, and anything else goes through Equals. For
        /// example, old "a" and new "a" held as distinct string objects are Equals, so no event is
        /// raised.
        /// </summary>
        protected virtual void DataReferenceDataChanged(DataChangedEventArgs e)
        {
        	Object oldData = e.OldData;
        	Object newData = e.NewData;
        	Object oldValue = GetValue(oldData);
        	Object newValue = GetValue(newData);
			
			bool eql;
			if (Object.ReferenceEquals(oldValue, newValue))
			{
				eql = false;
			} 
			else if((oldValue == null && newValue != null) || (oldValue != null && newValue == null))
			{
				eql = true;
			}
			else if(oldValue is IList && newValue is IList)
			{
				eql = !ListUtils.ListEquals((IList)oldValue, (IList)newValue);
			}
			else
			{
				eql = !oldValue.Equals(newValue);
			}

			if (eql)
			{
				OnValueChanged(EventArgs.Empty);
			}
        }

        protected override void DisposeManagedResources()
        {
            // A fresh delegate built over the same target and method compares equal, so this
            // removes the handler added in the constructor.
            _DataReference.DataChanged -= new DataChangedEventHandler(DataReference_DataChanged);
			base.DisposeManagedResources();
        }
        
        #region Event Handlers

        private void DataReference_DataChanged(object sender, DataChangedEventArgs e)
        {
            DataReferenceDataChanged(e);
        }

        #endregion
	}
}
