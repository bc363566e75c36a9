/*
 * A named, switchable source of sub data with named filters; Enabled and filter changes raise
 * events, and the data-taking methods fetch, filter and resolve sub data for a parent object.
 */
using System;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    public interface ISubDataProvider
    {
        string Name
        {
            get;
        }

        bool Enabled
        {
            get;
            set;
        }


        IEnumerable<ISubDataProviderFilter> Filters
        {
            get;
        }

        ISubDataProviderFilter this[string name]
        {
            get;
        }


        event EventHandler EnabledChanged;

        event EventHandler FilterChanged;

        object GetSubData(object data);

        bool FilterSubData(object data, object subData);

        object ResolveSubData(object data, object subData);
    }
}
