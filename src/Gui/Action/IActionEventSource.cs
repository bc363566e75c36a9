using System;

using Cytera.Mesa.Gui.Action;

namespace Cytera.Mesa.Gui.Action
{
	/// <summary>
	/// Designate an object as being able to provide notification of action events.
	/// </summary>
	public interface IActionEventSource : IDisposeNotifier
	{
		/// <summary>
		/// Gets the action model that is encapsulated by the action event source.
		/// </summary>
		ActionModel ActionModel { get; }

		/// <summary>
		/// Raised when an action event occurs.
		/// </summary>
		event ActionEventHandler ActionPerformed;

		/// <summary>
		/// Gets the object that is the source of the event.
		/// </summary>
		object EventSource { get; }
	}
}
