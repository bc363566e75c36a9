using System;

using Cytera.Mesa.Gui.DataContainer.Synchronization;

namespace Cytera.Verde.Gui.DataContainer.Synchronization
{
	/// <summary>
	/// Base for data sources: holds the change events and their raise helpers, leaving capability
	/// flags and operations to subclasses.
	/// </summary>
	public abstract class AbstractDataSource : IDataSource
	{
		#region Abstract Members

		/// <summary>
		/// Provides indication whether this instance of IDataSource supports retrieval of whole block of data.
		/// </summary>
		public abstract bool SupportsGetAllData
		{
			get;
		}

		/// <summary>
		/// Provides indication whether this instance of IDataSource supports addition of new data items.
		/// </summary>
		public abstract bool SupportsAddData
		{
			get;
		}

		/// <summary>
		/// Provides indication whether this instance of IDataSource supports removal of existing data items.
		/// </summary>
		public abstract bool SupportsRemoveData
		{
			get;
		}

		/// <summary>
		/// Provides indication whether this instance of IDataSource supports move of existing data items.
		/// </summary>
		public abstract bool SupportsMoveData
		{
			get;
		}

		/// <summary>
		/// When implemented in a class, retrieves all the data supported by this instance of IDatasource.
		/// </summary>
		/// <returns>Data supported by this instance of IDatasource.</returns>
		public abstract object GetAllData();

		/// <summary>
		/// When implemented in a class, registers a new data item in this instance of IDataSource.
		/// </summary>
		/// <param name="data">Data to be registered.</param>
		/// <param name="context">Context in which the data is to registered.</param>
		public abstract void AddData(object data, object context);

		/// <summary>
		/// When implemented in a class, removes the given data item from this instance of IDataSource.
		/// </summary>
		/// <param name="data">Data to be removed.</param>
		/// <param name="context">Context from which the data is to removed.</param>
		public abstract void RemoveData(object data, object context);

		/// <summary>
		/// When implemented in a class, moves the given data item in this instance of IDataSource.
		/// </summary>
		/// <param name="data">Data to be moved.</param>
		/// <param name="context">Context in which the data is to moved.</param>
		public abstract void MoveData(object data, object context);

		#endregion

		#region Events

		/// <summary>
		/// Event invoked when new data item is acknowledge by the source.
		/// </summary>
		public event DataSourceEventHandler DataAdded;

		/// <summary>
		/// Event invoked when new data item is removed at the source.
		/// </summary>
		public event DataSourceEventHandler DataRemoved;

		/// <summary>
		/// Event invoked when the Data is moved at the source.
		/// </summary>
		public event DataSourceEventHandler DataMoved;

		/// <summary>
		/// Event invoked when all the data is gone at the source.
		/// </summary>
		public event EventHandler DataCleared;

		/// <summary>
		/// Event invoked when any data is changed at the source.
		/// </summary>
		public event EventHandler DataChanged;

		/// <summary>
		/// Event that initiates <see cref="DataAdded"/> event.
		/// </summary>
		/// <param name="e">Event Arguments.</param>
		protected virtual void OnDataAdded(DataSourceEventArgs e)
		{
			// A null delegate means no subscribers, so nothing is raised.
			if (DataAdded != null)
			{
				DataAdded(this, e);
			}
		}

		/// <summary>
		/// Event that initiates <see cref="DataRemoved"/> event.
		/// </summary>
		/// <param name="e">Event Arguments.</param>
		protected virtual void OnDataRemoved(DataSourceEventArgs e)
		{
			if (DataRemoved != null)
			{
				DataRemoved(this, e);
			}
		}

		/// <summary>
		/// Event that initiates <see cref="DataMoved"/> event.
		/// </summary>
		/// <param name="e">Event Arguments.</param>
		protected virtual void OnDataMoved(DataSourceEventArgs e)
		{
			if (DataMoved != null)
			{
				DataMoved(this, e);
			}
		}

		/// <summary>
		/// Event that initiates <see cref="DataCleared"/> event.
		/// </summary>
		/// <param name="e">Event Arguments.</param>
		protected virtual void OnDataCleared(EventArgs e)
		{
			if (DataCleared != null)
			{
				DataCleared(this, e);
			}
		}

		/// <summary>
		/// Event that initiates <see cref="DataChanged"/> event.
		/// </summary>
		/// <param name="e">Event Arguments.</param>
		protected virtual void OnDataChanged(EventArgs e)
		{
			if (DataChanged != null)
			{
				DataChanged(this, e);
			}
		}

		#endregion

	}
}
