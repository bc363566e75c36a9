/*
 * Carries a data object with an optional context for data source events.
 */
using System;

namespace Cytera.Mesa.Gui.DataContainer.Synchronization {
	public class DataSourceEventArgs : EventArgs {
		private object _Data;
		private object _Context;
		public DataSourceEventArgs(object data) : this(data, null) {}
		public DataSourceEventArgs(object data, object context) {
			_Data = data;
			_Context = context;
		}
		public object Data { get { return _Data; } }
		public object Context { get { return _Context; } }
		/// <summary>
		/// Gives -1 unless the context is a boxed int, so a null or long context yields -1.
		/// </summary>
		public int ContextAsIndex { get {
			int? contextAsIntNullable = Context as int?;
			if ( !contextAsIntNullable.HasValue ) {
				return -1;
			}
			return contextAsIntNullable.Value;
		} }
	}
}
