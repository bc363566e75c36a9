/*
 * A strip control whose visibility mirrors a pane strip model: it copies the model's Visible at
 * construction and again on each VisibleChanged event, so showing or hiding should go through the
 * model.
 */
using System;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.Perspective {
  public class PaneStripControl : StripControl {

    private PaneStripModel _PaneStripModel;

    public PaneStripControl(PaneStripModel paneStripModel) {
      _PaneStripModel = paneStripModel;
      _PaneStripModel.VisibleChanged += new EventHandler(PaneStripModel_VisibleChanged);
      this.Visible = _PaneStripModel.Visible;
    }

    public PaneStripModel PaneStripModel {
      get { return _PaneStripModel; }
    }

    private void PaneStripModel_VisibleChanged(object sender, EventArgs e) {
      this.Visible = PaneStripModel.Visible;
    }
  }
} 
