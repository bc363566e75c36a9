using System;

namespace Cytera.Mesa.Gui.Action.Handle
{
	/// <summary>
	/// Interface for action handlers.
	/// </summary>
	public interface IActionHandler
	{
		#region methods

		/// <summary>
		/// Handle an action.  Determine whether or not the objects controlled by
		/// the action handler can respond to the action asked of it.
        /// 
        /// If the action source is known to execute the action then Enabled 
        /// Status should be skipped.
		/// </summary>
		/// <param name="actionRequest">The action request</param>
		/// <returns>A response to the action request</returns>
		ActionResponse HandleAction( ActionRequest actionRequest );
		#endregion
	}
}
