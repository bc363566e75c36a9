/*
 * Base for providers that turn a parent object into child data through GetSubData, which
 * subclasses supply, and choose which children to show through named filters. The constructor
 * copies the filter list, indexes it by name and subscribes to each filter's events. Both a
 * filter's content change and its enable or disable are relayed as this provider's FilterChanged,
 * since either can alter what FilterSubData returns. The provider's own Enabled flag is separate
 * and raises EnabledChanged instead.
 */
using System;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
	public abstract class AbstractSubDataProvider : ISubDataProvider
	{
		/// <summary>
		/// Subclasses supply how a parent object yields its child data.
		/// </summary>
		public abstract object GetSubData(object data);

		public AbstractSubDataProvider(
			string name,
			IEnumerable<ISubDataProviderFilter> filters)
		{
			_Name = name;

			_Enabled = true;

			// A null filter list becomes an empty one, so FilterSubData then lets every item appear.
			if (filters == null)
			{
				_Filters = new List<ISubDataProviderFilter>();
			}
			else
			{
				_Filters = new List<ISubDataProviderFilter>(filters);
			}

			_NamedFilters = new Dictionary<string, ISubDataProviderFilter>(_Filters.Count);

			foreach (ISubDataProviderFilter Filter in _Filters)
			{
				// With duplicate names the last filter wins in the name index, but every filter
				// stays in the list and is still consulted and subscribed.
				_NamedFilters[Filter.Name] = Filter;
				Filter.FilterChanged += new EventHandler(Filter_FilterChanged);
				Filter.EnabledChanged += new EventHandler(Filter_EnabledChanged);
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}
		}

		public bool Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				// Assigning the current value again raises no event.
				if (_Enabled == value)
				{
					return;
				}

				_Enabled = value;

				OnEnabledChanged(EventArgs.Empty);
			}
		}

		public IEnumerable<ISubDataProviderFilter> Filters
		{
			get
			{
				return _Filters;
			}
		}

		public ISubDataProviderFilter this[string name]
		{
			get
			{
				// An unknown name yields null rather than throwing.
				if (_NamedFilters.ContainsKey(name))
				{
					return _NamedFilters[name];
				}
				return null;
			}
		}

		public event EventHandler EnabledChanged;
		public event EventHandler FilterChanged;

		public virtual bool FilterSubData(
			object data,
			object subData)
		{
			// Disabled filters are skipped; the first enabled filter that accepts the child
			// decides, and with no enabled filter every child appears.
			bool filtered = false;
			foreach (ISubDataProviderFilter Filter in Filters)
			{
				if (Filter.Enabled && Filter.FilterSubData(data, subData))
				{
					return true;
				}
				// Remembers that at least one enabled filter rejected the child, so that with no
				// acceptor the result is false.
				filtered |= Filter.Enabled;
			}

			return !filtered;
		}

		public virtual object ResolveSubData(
			object data,
			object subData)
		{
			// By default the child is used exactly as GetSubData produced it.
			return subData;
		}

		protected virtual void OnEnabledChanged(EventArgs e)
		{
			if (EnabledChanged != null)
			{
				EnabledChanged(this, e);
			}
		}

		protected virtual void OnFilterChanged(EventArgs e)
		{
			if (FilterChanged != null)
			{
				FilterChanged(this, e);
			}
		}

		private void Filter_FilterChanged(object sender, EventArgs e)
		{
			OnFilterChanged(e);
		}

		private void Filter_EnabledChanged(object sender, EventArgs e)
		{
			// Enabling or disabling a filter is reported as a filter change, because it changes
			// which children pass.
			OnFilterChanged(e);
		}

		private string _Name;
		private bool _Enabled;
		private List<ISubDataProviderFilter> _Filters;
		private Dictionary<string, ISubDataProviderFilter> _NamedFilters;
	}
}
