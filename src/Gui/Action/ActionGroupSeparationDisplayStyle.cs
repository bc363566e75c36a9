using System;

namespace Cytera.Mesa.Gui.Action
{
    /// <summary>
    /// Chooses how a group of actions is set apart from neighbouring actions when displayed.
    /// </summary>
    public enum ActionGroupSeparationDisplayStyle
    {
        ///<summary>
        ///Actions display without separation.
        ///</summary>
        None,

        ///<summary>
        ///Actions display with a separation line between then.
        ///</summary>
        Inline,

        ///<summary>
        ///Actions display with a cascading menu item submenu.
        ///</summary>
        Cascade
    }
}
