/*
 * Passes only sub-data held in a set, stored as a dictionary whose keys map to themselves; the
 * parent data argument is ignored.
 */
namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Simple filter just retains a list of members to appear in the results.
	/// Other items are suppressed.
	/// </summary>
	public class SimpleSubDataProviderFilter : AbstractSubDataProviderFilter
	{
		public SimpleSubDataProviderFilter(string name) : base(name)
		{
			_FilteredSubData = new Dictionary<object, object>();
		}

		/// <summary>
		/// Replaces the whole set, skipping nulls and duplicates, and raises FilterChanged even if
		/// nothing changed. A null collection empties the set, so nothing passes.
		/// </summary>
		public virtual void SetFilteredSubData(IEnumerable subDataCollection)
		{
			_FilteredSubData.Clear();

			if (subDataCollection != null)
			{
				foreach (object subData in subDataCollection)
				{
					if (subData != null && !_FilteredSubData.ContainsKey(subData))
					{
						_FilteredSubData[subData] = subData;
					}
				}
			}

            this.OnFilterChanged(EventArgs.Empty);
		}
		/// <summary>
		/// Add and Remove return false and raise no event for null or for a no-op: the item is
		/// already present, or absent.
		/// </summary>
		public virtual bool AddFilteredSubData(object subData)
		{
			if (subData != null && !_FilteredSubData.ContainsKey(subData))
			{
				_FilteredSubData[subData] = subData;
                this.OnFilterChanged(EventArgs.Empty);
				return true;
			}
			return false;
		}
		public virtual bool RemoveFilteredSubData(object subData)
		{
			if (subData != null && _FilteredSubData.ContainsKey(subData))
			{
				_FilteredSubData.Remove(subData);
                this.OnFilterChanged(EventArgs.Empty);
				return true;
			}
			return false;
		}

		public override bool FilterSubData(object data, object subData)
		{
			return _FilteredSubData.ContainsKey(subData);
		}

		#region Member Variables
		private IDictionary<object, object> _FilteredSubData;
		#endregion Member Variables
	}
}
