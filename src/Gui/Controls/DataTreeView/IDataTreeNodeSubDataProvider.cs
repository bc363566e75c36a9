/*
 * Groups named ISubDataProvider instances, reachable by enumeration or by name, and answers per
 * DataTreeNode whether sub data exists and what it is.
 */
using System;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    public interface IDataTreeNodeSubDataProvider
    {
        IEnumerable<ISubDataProvider> SubDataProviders
        {
            get;
        }
        ISubDataProvider this[string name]
        {
            get;
        }

        event EventHandler HasSubDataChanged;


        bool HasSubData(DataTreeNode dataTreeNode);

        object[] GetSubData(DataTreeNode dataTreeNode);
    }
}
