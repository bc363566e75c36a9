/*
 * Event data for cancelling an action on a form view element: the inherited Cancel flag, the
 * element concerned, a reason text and whether a message box should present it.
 */
using System.ComponentModel;

namespace Cytera.Mesa.Gui.Controls.FormView {
  public class FormViewElementCancelEventArgs : CancelEventArgs {
    //--- Fields ---
    private IFormViewElement _Element;
    private string _CancelReasonMessage;
    private bool _ShowCancelMessageBox;

    //--- Constructors ---
    public FormViewElementCancelEventArgs() {
    }
    /// <summary>
    /// Only this constructor turns ShowCancelMessageBox on; the parameterless one leaves it false
    /// and Element null.
    /// </summary>
    public FormViewElementCancelEventArgs(IFormViewElement element) {
      Element = element;
      ShowCancelMessageBox = true;
    }

    //--- Properties ---
    public virtual IFormViewElement Element {
      get {
        return _Element;
      }
      set {
        _Element = value;
      }
    }
    public virtual string CancelReasonMessage {
      get {
        return _CancelReasonMessage;
      }
      set {
        _CancelReasonMessage = value;
      }
    }
    public virtual bool ShowCancelMessageBox {
      get {
        return _ShowCancelMessageBox;
      }
      set {
        _ShowCancelMessageBox = value;
      }
    }
  }
}
