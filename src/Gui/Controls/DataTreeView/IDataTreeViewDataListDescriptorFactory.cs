/*
 * Factory that builds an IDataListDescriptor for a given DataTreeView instance.
 */
using Cytera.Mesa.Gui.Controls.DataListView;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    public interface IDataTreeViewDataListDescriptorFactory
    {
        IDataListDescriptor CreateDataListDescriptor(DataTreeView dataTreeView);
    }
}
