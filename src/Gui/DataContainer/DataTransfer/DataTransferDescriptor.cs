/*
 * Serializable record of a data transfer: the data type, the numeric id of the source container,
 * whether it carries real data, and the action type. The source container is looked up again by id
 * through the container manager, not held directly.
 */
using System;

namespace Cytera.Mesa.Gui.DataContainer.DataTransfer
{
	[Serializable]
	public class DataTransferDescriptor
	{
		private Type _DataType;
		private int _SourceId;
		private bool _ContainsRealData;
		private DataTransferActionType _ActionType;

		/// <summary>
		/// Copies the values from the container, which must not be null.
		/// </summary>
		public DataTransferDescriptor(DataContainer dataContainer, DataTransferActionType actionType) 
			: this(dataContainer.DataType.Type, dataContainer.Id, dataContainer.ContainsRealData, actionType)
		{
		}
				
		public DataTransferDescriptor(Type dataType, int sourceId, bool containsRealData, DataTransferActionType actionType)
		{
			_DataType = dataType;
			_SourceId = sourceId;
			_ContainsRealData = containsRealData;
			_ActionType = actionType;
		}

		public Type DataType
		{
			get { return _DataType; }
		}

		public int SourceId
		{
			get { return _SourceId; }
		}
		
		public DataContainer SourceDataContainer
		{
			get { return DataContainerManager.Instance[SourceId]; }
		}

		public bool ContainsRealData
		{
			get { return _ContainsRealData; }
		}
		
		public DataTransferActionType ActionType
		{
			get { return _ActionType; }
		}
	}
}
