/*
 * Looks up an IDataTreeNodeSubDataProvider by the Type of a node's data, and enumerates all of
 * them.
 */
using System;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    public interface IDataTreeNodeSubDataProviderMap
    {
        IDataTreeNodeSubDataProvider this [Type nodeDataType] { get; }


        IEnumerable<IDataTreeNodeSubDataProvider> AllDataTreeNodeSubDataProviders
        {
            get;
        }
    }
}
