/*
 * Base for named filters that start enabled and raise EnabledChanged only when Enabled actually
 * changes. Subclasses decide what passes in FilterSubData and call OnFilterChanged when their
 * criteria change.
 */
namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
	using System;

	public abstract class AbstractSubDataProviderFilter : ISubDataProviderFilter
	{
		public AbstractSubDataProviderFilter(string name)
		{
			_Name = name;
			_Enabled = true;
		}

		private string _Name;
		public string Name
		{
			get
			{
				return this._Name;
			}
		}

		private bool _Enabled;
		public bool Enabled
		{
			get
			{
				return this._Enabled;
			}
			set
			{
				// Assigning the current value raises no event.
				if (_Enabled == value)
				{
					return;
				}

				_Enabled = value;
				OnEnabledChanged(EventArgs.Empty);
			}
		}
		public event EventHandler EnabledChanged;
		protected virtual void OnEnabledChanged(EventArgs e)
		{
			if (EnabledChanged != null)
			{
				EnabledChanged(this, e);
			}
		}

		public abstract bool FilterSubData(object data, object subData);
		public event EventHandler FilterChanged;
		protected virtual void OnFilterChanged(EventArgs e)
		{
			if (FilterChanged != null)
			{
				FilterChanged(this, e);
			}
		}
	}
}
