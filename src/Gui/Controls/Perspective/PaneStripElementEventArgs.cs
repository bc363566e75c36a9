/*
 * Event data carrying one pane strip element, stored as given without a null check and exposed
 * read-only.
 */
using System;

namespace Cytera.Mesa.Gui.Controls.Perspective {
  public class PaneStripElementEventArgs : EventArgs {
    private IPaneStripElement _PaneStripElement;

    public PaneStripElementEventArgs(IPaneStripElement p) {
      _PaneStripElement = p;
    }

    public IPaneStripElement PaneStripElement {
      get { return _PaneStripElement; }
    }
  }
} 
