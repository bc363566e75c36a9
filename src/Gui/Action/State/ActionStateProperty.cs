using System;

namespace Cytera.Mesa.Gui.Action.State
{
    /// <summary>
    /// The set of action state properties.
    /// </summary>
    public enum ActionStateProperty
    {
        /// <summary>
        /// Enabled comes first, so it is the default value of this enum.
        /// </summary>
        Enabled,
        Checked,
        Active,
    }
}
