using System;

namespace Cytera.Mesa.Data.Model
{
	/// <summary>
	/// Provides data for DataModelCreatedEventHandler class.
	/// </summary>
	/// <seealso cref="Cytera.Mesa.Data.Model.DataModelCreatedEventHandler" />
	public sealed class DataModelCreatedEventArgs : EventArgs
	{		
		private DataModel _DataModel;

		/// <summary>
		/// The data model is stored as given, including null.
		/// </summary>
		public DataModelCreatedEventArgs(DataModel dataModel)
		{
			_DataModel = dataModel;
		}

		public DataModel DataModel
		{
			get { return _DataModel; }
		}
	}
}
