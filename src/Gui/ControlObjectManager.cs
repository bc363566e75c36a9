using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace Cytera.Mesa.Gui {
  public class ControlObjectManager<T> : Cytera.Mesa.Collections.BetterDictionary<Control, T> {
    #region Public Properties

    public ICollection<Control> Controls {
      get { return this.Keys; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Walks up from control and returns the first non-null entry. The climb stops after checking
    /// the first Form on the way, the root of the visible tree.
    /// </summary>
    public T FindObject(Control control) {
      while (control != null) {
        T target = this[control];
        if (target != null) {
          return target;
        }

        // In general, there's no way that a control's reference can go
        // above a Form...it's the root of the visible tree.
        if (control is Form) {
          break;
        }

        // It's not in the dictionary, so we go up to our parent.
        control = control.Parent;
      }

      return default(T);
    }

    #endregion
	}
}
