/*
 * Presents two data plugins as a single range value. Reading Value casts each plugin's value to T
 * and wraps the pair in a Range<T>. Storing does the reverse and splits an IRange<T> into its
 * start and end.
 */
using System;

using Cytera.Mesa.Data.Types;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable.Data
{
	public class RangeDataPlugin<T> : AbstractDataPlugin
	{
		#region Declarations

		private PluggableFormViewElement.IDataPlugin _StartDataPlugin;
		private PluggableFormViewElement.IDataPlugin _EndDataPlugin;

		#endregion

		#region Constructors

		public  RangeDataPlugin(PluggableFormViewElement.IDataPlugin startDataPlugin, PluggableFormViewElement.IDataPlugin endDataPlugin)
		{
			_StartDataPlugin = startDataPlugin;
			_EndDataPlugin = endDataPlugin;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Data plugin whose value is to be edited.
		/// </summary>
		public PluggableFormViewElement.IDataPlugin StartDataPlugin
		{
			get
			{
				return _StartDataPlugin;
			}
		}

		/// <summary>
		/// Data plugin whose value is to be edited.
		/// </summary>
		public PluggableFormViewElement.IDataPlugin EndDataPlugin
		{
			get
			{
				return _EndDataPlugin;
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Property to get the Plugin Value
		/// </summary>
		public override object Value
		{
			get
			{
				// A plugin value that is not a T throws InvalidCastException; a null value passes
				// only when T is a reference type or a nullable type.
				T startValue = (T)StartDataPlugin.Value;
				T endValue = (T)EndDataPlugin.Value;

				return new Range<T>(startValue, endValue);
			}
		}

		public override void StoreValue(object value)
		{
			// A null range clears both ends by storing null into each plugin.
			if (value == null)
			{
				StartDataPlugin.StoreValue(value);
				EndDataPlugin.StoreValue(value);
				return;
			}

			// Any other value must implement IRange<T>; otherwise the cast throws before either
			// plugin is written.
			IRange<T> range = (IRange<T>)value;

			StartDataPlugin.StoreValue(range.Start);
			EndDataPlugin.StoreValue(range.End);
		}

		#endregion
	}
}
