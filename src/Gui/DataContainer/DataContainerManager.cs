/*
 * Single shared registry that maps controls to data containers through its base class and keeps a
 * second index by container Id. Each add, set, remove and clear is overridden so the Id index
 * follows the control map. FocusedDataContainer finds the container for whichever control
 * currently has focus.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.DataContainer
{
	public sealed class DataContainerManager : ControlObjectManager<DataContainer>
	{
		public static readonly DataContainerManager Instance = new DataContainerManager();

		private IDictionary<int, DataContainer> _IdDataContainerMap;

		private DataContainerManager()
		{
			_IdDataContainerMap = new Dictionary<int, DataContainer>();
		}

		public ICollection<DataContainer> DataContainers
		{
			get
			{
				return Values;
			}
		}

		public DataContainer FocusedDataContainer
		{
			get
			{
				Control FocusedControl = ControlUtils.GetFocusedControl();
                return FindDataContainer(FocusedControl);
			}
		}

		public DataContainer this[int key]
		{
			get
			{
				if (_IdDataContainerMap.ContainsKey(key))
				{
					return _IdDataContainerMap[key];
				}
				return null;
			}
		}

		public DataContainer FindDataContainer(Control control)
		{
			return FindObject(control);
		}

		protected override void InnerSet(Control key, DataContainer val)
		{
			base.InnerSet(key, val);

			MapById(val);
		}

		protected override void InnerAdd(Control key, DataContainer val)
		{
			base.InnerAdd(key, val);

			MapById(val);
		}

		protected override bool InnerRemove(Control key)
		{
			// The container is read before removal, because afterwards the key no longer finds it.
			DataContainer OldDataContainer = InnerGet(key);
			bool Result = base.InnerRemove(key);

			// The Id index is touched only when the base actually removed an entry.
			if (Result)
			{
				UnmapById(OldDataContainer);
			}

			return Result;
		}

		protected override void InnerClear()
		{
			base.InnerClear();

			_IdDataContainerMap.Clear();
		}

		private void MapById(DataContainer dataContainer)
		{
			int Id = dataContainer.Id;

			// The first container registered under an Id keeps it; a later one with the same Id is
			// not indexed by Id.
			if (!_IdDataContainerMap.ContainsKey(Id))
			{
				_IdDataContainerMap[Id] = dataContainer;
			}
		}

		private void UnmapById(DataContainer dataContainer)
		{
			int Id = dataContainer.Id;

			if (_IdDataContainerMap.ContainsKey(Id))
			{
				_IdDataContainerMap.Remove(Id);
			}
		}
	}
}
