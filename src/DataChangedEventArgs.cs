/*
 * Carries the values before and after a change, as untyped objects, for a change event; both are
 * fixed at construction.
 */
using System;

namespace Cytera.Mesa
{
	public class DataChangedEventArgs : EventArgs
	{
		private object _OldData;
		private object _NewData;

		public DataChangedEventArgs(object oldData, object newData)
		{
			_OldData = oldData;
			_NewData = newData;
		}

		public object OldData
		{
			get
			{
				return _OldData;
			}
		}

		public object NewData
		{
			get
			{
				return _NewData;
			}
		}
	}
}
