namespace Cytera.Mesa.Gui.DataReference {
	using System;
	
	/// <summary>
	/// Abstract implementation of <code>IDataDisplayItemFactory</code>.
	/// </summary>
	public abstract class AbstractDataDisplayItemFactory : IDataDisplayItemFactory, IDataReferenceFactory {
		private IDataDisplayStrategy _DataDisplayStrategy;
	
		/// <summary>
		/// Constructs a new instance of the <code>AbstractDataDisplayItemFactory</code>
		/// class.
		/// </summary>
		/// <param name="dataDisplayStrategy">
		/// The data display strategy for <code>DataDisplayItem</code> instances created
		/// with this <code>IDataDisplayItemFactory</code>.
		/// </param>
		public AbstractDataDisplayItemFactory(IDataDisplayStrategy dataDisplayStrategy) {
			_DataDisplayStrategy = dataDisplayStrategy;
		}
		
		/// <summary>
		/// Gets the data display strategy for items created by this factory.
		/// </summary>
		public IDataDisplayStrategy DataDisplayStrategy {
			get { return _DataDisplayStrategy; }
		}
		
		
		/// <summary>
		/// The explicit interface members forward to the public virtual ones, so overriding those
		/// changes both interfaces.
		/// </summary>
		IDataReference IDataReferenceFactory.CreateDataReference(object data) {
			return CreateDataDisplayItem(data);
		}
		
		IDataReference[] IDataReferenceFactory.CreateDataReferenceArray(int size) {
			return CreateDataDisplayItemArray(size);
		}

		DataDisplayItem IDataDisplayItemFactory.CreateDataDisplayItem(string text) {
			// Null or empty text returns null without calling GetDataForText. Whitespace-only text
			// passes this check and reaches GetDataForText as "".
			if (text == null || text.Length == 0) {
				return null;
			}
			
			object data = null;
			// Any exception from GetDataForText is swallowed and ends in null, the same as text
			// with no matching data.
			try {
				data = GetDataForText(text.Trim());
			} catch {
			}
			if (data != null) {
				// Calls the public virtual overload that takes the data object.
				return this.CreateDataDisplayItem(data);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Obtains the data to display in <code>DataDisplayItem</code> from the given
		/// text.
		/// </summary>
		/// <param name="text">
		/// The text of the item.
		/// </param>
		/// <returns>
		/// The data for the item.
		/// </returns>
		public abstract object GetDataForText(string text);
		
		/// <summary>
		/// Constructs a new instance of the <code>DataDisplayItem</code>.
		/// </summary>
		/// <param name="data">
		/// Data to be displayed as part of the new <code>DataDisplayItem</code> instance.
		/// </param>
		/// <returns>
		/// A new instance of <code>DataDisplayItem</code>.
		/// </returns>
		public virtual DataDisplayItem CreateDataDisplayItem(object data) {
			return new DataDisplayItem(data, DataDisplayStrategy);
		}

		/// <summary>
		/// Constructs a new array of size <code>size</code>.
		/// </summary>
		/// <param name="size">
		/// Size of the new array.
		/// </param>
		/// <returns>
		/// An array of <code>DataDisplayItem</code>instances.
		/// </returns>
		public virtual DataDisplayItem[] CreateDataDisplayItemArray(int size) {
			return new DataDisplayItem[size];
		}
	}
}
