/*
 * Maps a node data type to the sub-data provider registered for it, copied from an untyped
 * dictionary when constructed. Lookups match the exact type only, not base types, and return null
 * for a null or unregistered type instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.DataTreeView {
	public class DataTreeNodeSubDataProviderMap : IDataTreeNodeSubDataProviderMap {
		private IDictionary<System.Type,IDataTreeNodeSubDataProvider> _Mapping;

		public DataTreeNodeSubDataProviderMap(IDictionary mapping) {
			_Mapping = new Dictionary<System.Type, IDataTreeNodeSubDataProvider>(mapping.Count);
			foreach (System.Type type in mapping.Keys) {
				// A key that isn't a Type or a value that isn't a provider throws an
				// InvalidCastException here and stops construction.
				_Mapping[type] = (IDataTreeNodeSubDataProvider) mapping[type];
			}
		}

		#region IDataTreeNodeSubDataProviderMap Members

		public IDataTreeNodeSubDataProvider this[System.Type nodeDataType] {
			get {
				if(nodeDataType != null && _Mapping.ContainsKey(nodeDataType)) {
					return _Mapping[nodeDataType];
				} else {
					return null;
				}
			}
		}

		public IEnumerable<IDataTreeNodeSubDataProvider> AllDataTreeNodeSubDataProviders {
			get {
				return _Mapping.Values;
			}
		}

		#endregion
	}
}
