/*
 * Supplies full and short titles for a data view, is initialized with a DataViewModel, signals
 * title changes, and reports its own disposal.
 */
using System;
using System.Windows.Forms;

using Cytera.Mesa.Data;
using Cytera.Mesa.Data.Store;

namespace Cytera.Mesa.Gui.Controls.Perspective.DataView
{
    public interface IDataViewTitleProvider : IDisposeNotifier
    {
        bool ProvidesCompleteTitle
        {
            get;
        }


        string DataViewTitle
        {
            get;
        }
        string DataViewShortTitle
        {
            get;
        }


        event EventHandler DataViewTitleChanged;

        void Initialize(DataViewModel dataViewModel);
    }
}
