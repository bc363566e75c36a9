/*
 * Base event data that carries a single data reference, which is exposed read-only.
 */
using System;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.DataReference
{
	public class DataReferenceEventArgs  : EventArgs
	{
		private IDataReference _DataReference;

		public DataReferenceEventArgs(IDataReference dataReference) {
			_DataReference = dataReference;
		}

		public IDataReference DataReference {
			get {
				return _DataReference;
			}
		}
	}
}
