/*
 * Synchronizer for list containers that works both ways. Source additions go to the index in the
 * event context, or the end when it is negative, and source moves are applied at their context
 * index. Inserts, removals and moves made in the container are passed to the source when it
 * supports them, except while a source change is being applied.
 */
using System;
using Cytera.Mesa.Gui.DataReference.Collections;

namespace Cytera.Mesa.Gui.DataContainer.Synchronization
{
	public class DataListContainerSynchronizer : DataContainerSynchronizer
	{
		public DataListContainerSynchronizer(DataListContainer dataListContainer, IDataSource dataSource) : base(dataListContainer, dataSource)
		{			
		}
		
		#region Public Properties

		public DataListContainer DataListContainer
		{
			get
			{
				return DataContainer as DataListContainer;
			}
		}		
		#endregion

		#region Protected Methods

		protected override void RegisterEvents()
		{
			// Source handlers are registered first, then the list container's own insert, remove
			// and move handlers.
			base.RegisterEvents();
			DataListContainer.Inserted += new DataListEventHandler(DataListContainer_Inserted);
			DataListContainer.Removed += new DataListEventHandler(DataListContainer_Removed);
			DataListContainer.Moved += new DataListEventHandler(DataListContainer_Moved);
		}

		protected override void UnregisterEvents()
		{
			base.UnregisterEvents();
			DataListContainer.Inserted -= new DataListEventHandler(DataListContainer_Inserted);
			DataListContainer.Removed -= new DataListEventHandler(DataListContainer_Removed);
			DataListContainer.Moved -= new DataListEventHandler(DataListContainer_Moved);
		}
		
		protected override void DataSourceDataAdded(DataSourceEventArgs e)
		{
			//ignore unacceptable data
			if(!DataListContainer.DataAcceptable(e.Data))
				return;

			// A negative context index appends; 0 or more inserts at that position.
			int nIdx = e.ContextAsIndex;
			if(nIdx < 0)
				DataListContainer.AddData(e.Data);
			else
				DataListContainer.InsertData(nIdx, e.Data);
		}

		protected override void DataSourceDataMoved(DataSourceEventArgs e)
		{
			// The context index is passed as the target position of the moved item.
			DataListContainer.MoveData(e.ContextAsIndex, e.Data);
		}
		
		protected virtual void DataListContainerInserted(DataListEventArgs e)
		{
			// Items that came from the source are not sent back to it.
			if(!ApplyingDataSourceChange && DataSource.SupportsAddData)
				DataSource.AddData(e.Data, e.Index);
		}

		protected virtual void DataListContainerRemoved(DataListEventArgs e)
		{
			// Removals that came from the source are not sent back, and a source without remove
			// support is never asked.
			if(!ApplyingDataSourceChange && DataSource.SupportsRemoveData)
				DataSource.RemoveData(e.Data, e.Index);
		}

		protected virtual void DataListContainerMoved(DataListEventArgs e)
		{
			// Moves follow the same rule: sent only for the user's own moves and only when the
			// source supports moving.
			if(!ApplyingDataSourceChange && DataSource.SupportsMoveData)
				DataSource.MoveData(e.Data, e.Index);
		}
		#endregion
		
		#region Event Handlers

		private void DataListContainer_Inserted(object sender, DataListEventArgs e)
		{
			DataListContainerInserted(e);
		}

		private void DataListContainer_Removed(object sender, DataListEventArgs e)
		{
			DataListContainerRemoved(e);
		}

		private void DataListContainer_Moved(object sender, DataListEventArgs e)
		{
			DataListContainerMoved(e);
		}

		#endregion
	}
}
