/*
 * Stores the data as the base class does, then starts a WinForms drag from the source container's
 * control with a shared empty DataObject. Drop targets read the data from this transfer instead of
 * the DataObject. Because DoDragDrop blocks until the drag ends, the data is cleared right after
 * the drop finishes.
 */
namespace Cytera.Mesa.Gui.DataContainer.DataTransfer {
    using Cytera.Mesa.Gui.DataReference.Collections;
    using System.Windows.Forms;

    public class DragDataTransfer : DefaultDataTransfer {

        private static readonly IDataObject PlaceholderDataObject = new DataObject();

        public DragDataTransfer(DataList dataList)
            : base(dataList) {
        }

        public override void SetData(object data, DataTransferDescriptor descriptor) {
            base.SetData(data, descriptor);
            //No need to init Drag if invalid
            if (descriptor == null) {
                return;
            }
            DataContainer source = descriptor.SourceDataContainer;
            if (source != null) {
                Control sourceControl = source.Control;
                sourceControl.DoDragDrop(PlaceholderDataObject, DragDropEffects.All);
                // Clearing with null data keeps the last descriptor, so only the list is emptied.
                base.SetData(null, null);
            }
        }
    }
}
