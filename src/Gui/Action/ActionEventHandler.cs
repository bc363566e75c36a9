using System;

namespace Cytera.Mesa.Gui.Action
{
	/// <summary>
	/// Represents the method that handles all action events.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">An ActionEventArgs that contains the event data.</param>
	public delegate void ActionEventHandler(object sender, ActionEventArgs e);
}
