/*
 * A title provider that supplies no title: both titles are null and ProvidesCompleteTitle is
 * false, with each member virtual for subclasses. Initialize stores the data view model, and
 * DataViewTitleChanged is raised only through OnDataViewTitleChanged, which this class does not
 * call itself.
 */
using System;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.Perspective.DataView {
  public class DefaultDataViewTitleProvider : DisposeNotifier, IDataViewTitleProvider {

    private DataViewModel _DataViewModel;

    public virtual bool ProvidesCompleteTitle {
      get { return false; }
    }

    public virtual String DataViewTitle {
      get { return null; }
    }

    public virtual String DataViewShortTitle {
      get { return null; }
    }

    public DataViewModel DataViewModel {
      get { return _DataViewModel; }
    }

    public virtual void Initialize(DataViewModel dataViewModel) {
      _DataViewModel = dataViewModel;
    }

    public event EventHandler DataViewTitleChanged;
    protected virtual void OnDataViewTitleChanged(EventArgs e) {
      if (DataViewTitleChanged != null) {
        DataViewTitleChanged(this, e);
      }
    }
  }
} 
