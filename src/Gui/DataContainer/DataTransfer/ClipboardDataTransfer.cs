/*
 * Keeps a data transfer in step with the system clipboard. SetData clears the cut marking of the
 * previous data, stores the new data and clears the clipboard. For cut actions it also marks the
 * new data as cut in its source container. Any later clipboard change not caused by this class
 * drops the stored data and removes its cut marking.
 */
using System;
using System.Windows.Forms;

using Cytera.Mesa.Gui.DataReference.Collections;

namespace Cytera.Mesa.Gui.DataContainer.DataTransfer
{
	public class ClipboardDataTransfer : DefaultDataTransfer
	{
		#region Declarations

		private int _IgnoreClipboardChangedCount;

		#endregion

		#region Constructors

		public ClipboardDataTransfer(DataList dataList)
			: base(dataList)
		{
			ClipboardChangeNotifier.Instance.ClipboardChanged += new EventHandler(ClipboardChanged);

			_IgnoreClipboardChangedCount = 0;
		}

		#endregion

		#region Overrides

		public override void SetData(object data, DataTransferDescriptor descriptor)
		{
			UnCutClipboardData();
			base.SetData(data, descriptor);

			// The counter is raised before Clipboard.Clear, so the change notification expected
			// from the clear is consumed instead of discarding the data just stored.
			IgnoreClipboardChanged();
			Clipboard.Clear();
			if (descriptor == null)
				return;
			if (descriptor.ActionType == DataTransferActionType.Cut)
			{
				DataContainer dataContainer = descriptor.SourceDataContainer;
				if (dataContainer != null)
				{
					dataContainer.SetDataCutState(data, true);
				}
			}
		}

		public void UnCutClipboardData()
		{
			if (Descriptor == null)
				return;
			DataContainer dataContainer = Descriptor.SourceDataContainer;
			if (dataContainer != null)
			{
				dataContainer.SetDataCutState(Data, false);
			}
		}

		#endregion

		#region Methods

		public void IgnoreClipboardChanged()
		{
			++_IgnoreClipboardChangedCount;
		}

		private void ClipboardChanged(object sender, EventArgs e)
		{
			// Each ignored notification uses up one count; for example, two IgnoreClipboardChanged
			// calls skip the next two notifications.
			if (_IgnoreClipboardChangedCount > 0)
			{
				--_IgnoreClipboardChangedCount;
			}
			else if (Descriptor != null)
			{
				UnCutClipboardData();
				base.SetData(null, null);
			}
		}

		#endregion

	}
}
