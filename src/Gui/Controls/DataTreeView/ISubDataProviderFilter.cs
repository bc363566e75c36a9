/*
 * A named filter that can be switched on or off and returns a boolean decision for each parent and
 * sub data pair.
 */
using System;

namespace Cytera.Mesa.Gui.Controls.DataTreeView
{
    public interface ISubDataProviderFilter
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


        event EventHandler FilterChanged;

        event EventHandler EnabledChanged;

        bool FilterSubData(object data, object subData);
    }
}
