/*
 * Extends IDataDisplayStrategy with a selected-image index looked up per DataTreeNode.
 */
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    public interface IDataTreeNodeDisplayStrategy : IDataDisplayStrategy
    {
        int GetSelectedImageIndex(DataTreeNode dataTreeNode);
    }
}
