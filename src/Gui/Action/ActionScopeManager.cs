using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace Cytera.Mesa.Gui.Action {
	public sealed class ActionScopeManager : ControlObjectManager<ActionScope> {
		/// <summary>
		/// One shared instance; the private constructor keeps others from being made.
		/// </summary>
		public static readonly ActionScopeManager Instance = new ActionScopeManager();

		#region Constructors

		private ActionScopeManager() {}

		#endregion

		#region Public Properties

		public ICollection<ActionScope> ActionScopes {
			get { return this.Values; }
		}

		#endregion

    #region Public Methods

    /// <summary>
    /// Null when neither the control nor an ancestor up to its Form has a scope.
    /// </summary>
    public ActionScope FindActionScope(Control control) {
      return FindObject(control);
    }

    #endregion
	}
}
