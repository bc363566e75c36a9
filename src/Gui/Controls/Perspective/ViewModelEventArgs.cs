/*
 * Event data pairing a view model with an integer index; both are stored as given, with no range
 * or null check, and are read-only.
 */
using System;

namespace Cytera.Mesa.Gui.Controls.Perspective {
  public class ViewModelEventArgs : EventArgs {
    private ViewModel _ViewModel;
    private int _Index;

    public ViewModelEventArgs(ViewModel v, int index) {
      _ViewModel = v;
      _Index = index;
    }

    public ViewModel ViewModel {
      get { return _ViewModel; }
    }

    public int Index {
      get { return _Index; }
    }
  }
} 
