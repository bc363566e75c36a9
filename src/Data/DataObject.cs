/*
 * Gives each data object a lazily assigned negative id that drives Equals and GetHashCode, so two
 * distinct instances can count as the same object. Clone copies the id to the copy, CloneAsNew
 * clears it so the copy gets a fresh one, and MakeEqualTo adopts another object's id.
 */
using System;
using Cytera.Mesa.Util;

namespace Cytera.Mesa.Data
{
    [Serializable]
    public class DataObject : ICloneable
    {
	    #region Transient Id

	    /// <summary>
	    /// Not serialized, so a deserialized object draws a fresh id on its first read rather than
	    /// keeping the old one.
	    /// </summary>
	    [NonSerialized]
	    private int? _TransientId;

	    private static int __CurrentTransientId = 0;

	    private int? TransientId
	    {
		    get
		    {
			    if (!_TransientId.HasValue)
			    {
				    // Ids come from one static counter that counts down from zero, so the first
				    // object read gets -1 and the next gets -2.
				    _TransientId = --__CurrentTransientId;
			    }

			    return _TransientId;
		    }
            set
            {
				_TransientId = value;
			}
	    }
	    #endregion

	    #region Equality Members

	    public override bool Equals(object other)
	    {
		    if (base.Equals(other))
			    return true;

		    if (!(other is DataObject))
			    return false;

		    DataObject dataObject = other as DataObject;
		    return this.TransientId == dataObject.TransientId;
	    }

	    public override int GetHashCode()
	    {
		    return TransientId.GetHashCode();
	    }
	    #endregion

	    #region ICloneable Members

	    public virtual object Clone()
	    {
		    DataObject clone = (DataObject)ObjectGraphCloner.CloneObjectGraph(this);
		    clone.TransientId = this.TransientId;

		    return clone;
	    }

		public virtual object CloneAsNew()
		{
			DataObject clone = (DataObject)this.Clone();
			// With the id cleared, the next read draws a new one, so the copy no longer equals its
			// source.
			clone.TransientId = null;
			return clone;
		}
	    #endregion

	    #region Public Methods

	    public void MakeEqualTo(DataObject dataObject)
	    {
		    if (dataObject == null)
			    return;

		    TransientId = dataObject.TransientId;
	    }
	    #endregion
    }
}
