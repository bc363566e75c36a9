/*
 * Keeps a DataContainer in step with an IDataSource. The constructor subscribes to the source's
 * events and loads all data once; each add, remove, move or clear the source reports is then
 * replayed on the container through overridable methods, and a general DataChanged reloads
 * everything through Synchronize. Each replay runs inside ApplyDataSourceChange, so subclasses can
 * tell container events caused by the source from the user's own edits. Disposing the container
 * removes every subscription.
 */
using System;

namespace Cytera.Mesa.Gui.DataContainer.Synchronization
{
	public class DataContainerSynchronizer
	{
		private Gui.DataContainer.DataContainer _DataContainer;
		private IDataSource _DataSource;
		/// <summary>
		/// Depth of nested source changes; a counter rather than a flag keeps
		/// ApplyingDataSourceChange true until the outermost change ends.
		/// </summary>
		private int _ApplyingDataSourceChangeCount;

		public DataContainerSynchronizer(Gui.DataContainer.DataContainer dataContainer, IDataSource dataSource)
		{			
			_DataContainer = dataContainer;
			_DataSource = dataSource;
			// RegisterEvents is virtual and runs here, so an override runs before the subclass's
			// constructor body.
			RegisterEvents();
			
			// The first load already counts as a source change, so a subclass's container handlers
			// do not send it back.
			Synchronize();				
		}

		#region Public Properties

		public Gui.DataContainer.DataContainer DataContainer
		{
			get
			{
				return _DataContainer;
			}
		}

		public IDataSource DataSource
		{
			get
			{
				return _DataSource;
			}
		}
		/// <summary>
		/// True while a change from the data source is applied to the container, so the
		/// container's events for it are not sent back to the source.
		/// </summary>
		protected bool ApplyingDataSourceChange
		{
			get
			{
				return _ApplyingDataSourceChangeCount > 0;
			}
		}
		#endregion
				
		#region Public Methods

		public void Synchronize()
		{
			// Does nothing when the source cannot supply all data; otherwise the whole container
			// data is replaced.
			if(DataSource.SupportsGetAllData)
			{
				ApplyDataSourceChange(delegate { DataContainer.Data = DataSource.GetAllData(); });
			}
		}

		#endregion

		#region Protected Methods

		protected virtual void RegisterEvents()
		{
			DataContainer.Disposed += new EventHandler(DataContainer_Disposed);
			DataSource.DataAdded += new DataSourceEventHandler(DataSource_DataAdded);
			DataSource.DataRemoved += new DataSourceEventHandler(DataSource_DataRemoved);
			DataSource.DataMoved += new DataSourceEventHandler(DataSource_DataMoved);			
			DataSource.DataCleared += new EventHandler(DataSource_DataCleared);
			DataSource.DataChanged += new EventHandler(DataSource_DataChanged);
		}

		protected virtual void UnregisterEvents()
		{
			DataContainer.Disposed -= new EventHandler(DataContainer_Disposed);
			DataSource.DataAdded -= new DataSourceEventHandler(DataSource_DataAdded);
			DataSource.DataRemoved -= new DataSourceEventHandler(DataSource_DataRemoved);
			DataSource.DataMoved -= new DataSourceEventHandler(DataSource_DataMoved);			
			DataSource.DataCleared -= new EventHandler(DataSource_DataCleared);
			DataSource.DataChanged -= new EventHandler(DataSource_DataChanged);
		}

		
		protected virtual void DataSourceDataAdded(DataSourceEventArgs e)
		{
			DataContainer.AddData(e.Data);
		}

		protected virtual void DataSourceDataRemoved(DataSourceEventArgs e)
		{
			DataContainer.RemoveData(e.Data);
		}

		/// <summary>
		/// Moves are ignored unless a subclass overrides this.
		/// </summary>
		protected virtual void DataSourceDataMoved(DataSourceEventArgs e)
		{
			//nothing (can be overridden)
		}

		protected virtual void DataSourceDataCleared(EventArgs e)
		{
			DataContainer.RemoveAllData();
		}

		protected virtual void DataSourceDataChanged(EventArgs e)
		{
			Synchronize();
		}
		#endregion
		
		#region Event Handlers

		private void DataContainer_Disposed(object sender, EventArgs e)
		{
			UnregisterEvents();
		}

		private void DataSource_DataAdded(object sender, DataSourceEventArgs e)
		{
			ApplyDataSourceChange(delegate { DataSourceDataAdded(e); });
		}

		private void DataSource_DataRemoved(object sender, DataSourceEventArgs e)
		{
			ApplyDataSourceChange(delegate { DataSourceDataRemoved(e); });
		}

		private void DataSource_DataMoved(object sender, DataSourceEventArgs e)
		{
			ApplyDataSourceChange(delegate { DataSourceDataMoved(e); });
		}

		private void DataSource_DataCleared(object sender, EventArgs e)
		{
			ApplyDataSourceChange(delegate { DataSourceDataCleared(e); });
		}

		/// <summary>
		/// Runs a change that comes from the data source with ApplyingDataSourceChange set.
		/// </summary>
		private void ApplyDataSourceChange(System.Action apply)
		{
			// Example: a source add whose container handling triggers a full Synchronize raises
			// the count to 1, then 2, and it falls back to 0 only when the outer add ends.
			_ApplyingDataSourceChangeCount++;
			try
			{
				apply();
			}
			finally
			{
				// Runs even if the change throws, so an exception never leaves the flag stuck on.
				_ApplyingDataSourceChangeCount--;
			}
		}

		private void DataSource_DataChanged(object sender, EventArgs e)
		{	
			// Not wrapped here, because Synchronize wraps its own assignment.
			DataSourceDataChanged(e);
		}

		#endregion
	}
}
