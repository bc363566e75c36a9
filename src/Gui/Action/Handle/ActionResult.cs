using System;

namespace Cytera.Mesa.Gui.Action.Handle
{
    /// <summary>
    /// The result of the action attempted.
    /// </summary>
    public enum ActionResult
    {
        /// <summary>
        /// The action was not handled by the caller.
        /// </summary>
        NotHandled,

        /// <summary>
        /// The action succeeded.
        /// </summary>
        Succeeded,

        /// <summary>
        /// The action failed.
        /// </summary>
        Failed,

        /// <summary>
        /// The action was aborted.
        /// </summary>
        Aborted
    }
}
