/*
 * Routes actions raised by registered event sources to handlers bound to controls. A dispatch
 * performs the action model unless its event is already canceled (the event path also requires the
 * model to be enabled). It then walks up the parent chain from a starting control, offering the
 * request to each bound handler until one returns a result other than NotHandled. Bindings are
 * dropped when their control is disposed, and sources are unwired when they are disposed. After a
 * successful dispatch, a checkable action's Checked state is toggled.
 */
using System;

namespace Cytera.Mesa.Gui.Action.Handle
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Cytera.Mesa.Gui.Controls;
	using Cytera.Mesa.Gui.Util;
	
	/// <summary>
	/// Summary description for ActionDispatcher.
	/// </summary>
	public sealed class ActionDispatcher
	{
		#region Constructors and Destructors
		public ActionDispatcher()
		{
			_ControlToActionHandlerMap = new Dictionary<Control, IActionHandler>();
			_ActionEventHandler = new ActionEventHandler(DispatchActionHandler);
			_ActionEventSourceDisposedEventHandler = new EventHandler(ActionEventSource_Disposed);
		}
		#endregion Constructors and Destructors

		#region Methods
		public ActionResponse DispatchAction(object sender, ActionEventArgs e)
		{
			// The wait cursor covers the whole dispatch, and the finally block restores the
			// previous cursor on every exit, early returns included.
			Cursor originalCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				ActionModel actionModel = e.ActionModel;
				if (!actionModel.Enabled)
				{
					return ActionResponse.NotHandled;
				}

				Action action = actionModel.Action;
				EventArgs eventArgs = e.EventArgs;

				CancelEventArgs cancelEventArgs = eventArgs as CancelEventArgs;
				// An already canceled event returns Aborted without performing the action.
				if (cancelEventArgs != null && cancelEventArgs.Cancel)
				{
					return ActionResponse.Aborted;
				}

				// Perform runs before any handler is looked up, so it runs even when none is
				// found.
				actionModel.Perform();
				
				object eventSource = e.EventSource;
								
				Control eventSourceControl = (eventSource as Control);

				// Search stages: stage 1 starts at the event source control, stage 2 at the
				// control holding focus, and stage 3 at the parent of a VirtualControl source. A
				// stage ends when FindHandler reaches a Form or the top of the chain without a
				// handler.
				int searchStage = 1;
				Control focusedControl = ControlUtils.GetDotNetControlContainingFocus();

				Control workingHandlerControl = eventSourceControl;
				IActionHandler foundActionHandler = null;

				
				ActionResponse actionResponse = ActionResponse.NotHandled;

				// Any other result, including Aborted and Failed, stops the search.
				while (actionResponse.Result == ActionResult.NotHandled)
				{
					// Find handler by traversing the control hierarchy.
					FindHandler(ref workingHandlerControl, ref foundActionHandler);
					if (foundActionHandler == null || workingHandlerControl == null)
					{
						if (searchStage == 1)
						{
							searchStage++;
							workingHandlerControl = focusedControl;
							foundActionHandler = null;
							continue;
						}
						else if (searchStage == 2)
						{
							searchStage++;
							if (!(eventSource is VirtualControl))
							{
								// Without a VirtualControl source, the next pass sees the same
								// state and fails the same way, which lands in the final branch.
								continue;
							}
							workingHandlerControl = (eventSource as VirtualControl).Parent;
							foundActionHandler = null;
							continue;
						}
						else
						{
							System.Console.WriteLine("Action {0} not handled.", action.DisplayName);
							break;
						}
					}

					// If the handler returns NotHandled, the search resumes from its control's
					// parent, so handlers further out get a chance.
					actionResponse = HandleAction(foundActionHandler, new ActionRequest(action, workingHandlerControl, focusedControl, eventSource, eventArgs), cancelEventArgs);
					
					// Get the parent and try again
					workingHandlerControl = workingHandlerControl.Parent;
				}

				UpdateActionModelCheckedState(actionModel, actionResponse.Result);

				return actionResponse;
			}
			finally
			{
				Cursor.Current = originalCursor;
			}
		}

		/// <summary>
		/// Unlike the event-based overload, this one takes the action model from the action scope
		/// of the request's handler control and does not check Enabled. It searches the chain in a
		/// single stage with no fallback, and writes each handler's control into the request before
		/// calling it.
		/// </summary>
		public ActionResponse DispatchAction(ActionRequest actionRequest)
		{
			// Make sure we have an action and handler control
			if (actionRequest == null)
			{
				return ActionResponse.NotHandled;
			}
			Control handlerControl = actionRequest.HandlerControl;
			if (handlerControl == null)
			{
				return ActionResponse.NotHandled;
			}

			// Locate the action scope for the handler control
			ActionScope actionScope = ActionScopeManager.Instance.FindActionScope(handlerControl);
			if (actionScope == null)
			{
				return ActionResponse.NotHandled;
			}

			// Find the corresponding action model in the action scope
			Action action = actionRequest.Action;
			ActionModel actionModel = actionScope.FindActionModel(action);

			if (actionModel == null)
			{
				return ActionResponse.NotHandled;
			}

			// Check for Cancel flag
			EventArgs eventArgs = actionRequest.EventArgs;
			CancelEventArgs cancelEventArgs = eventArgs as CancelEventArgs;
			if (cancelEventArgs != null && cancelEventArgs.Cancel)
			{
				return ActionResponse.Aborted;
			}

			// Perform the action
			actionModel.Perform();

			// Find the correct handler to process the rquest
			Control focusedControl = actionRequest.FocusedControl;

			IActionHandler foundActionHandler = null;

			ActionResponse actionResponse = ActionResponse.NotHandled;
			while (actionResponse.Result == ActionResult.NotHandled)
			{
				// Find handler by traversing the control hierarchy.
				FindHandler(ref handlerControl, ref foundActionHandler);
				if (foundActionHandler == null || handlerControl == null)
				{
					break;
				}

				actionRequest.HandlerControl = handlerControl;
				actionResponse = HandleAction(foundActionHandler, actionRequest, cancelEventArgs);
				
				// Get the parent and try again
				handlerControl = handlerControl.Parent;
			}

			UpdateActionModelCheckedState(actionModel, actionResponse.Result);

			return actionResponse;
		}

		/// <summary>
		/// Both arguments are required, and binding a control again replaces its handler.
		/// </summary>
		public void BindActionHandler(Control control, IActionHandler handler)
		{
			if (handler == null || control == null)
			{
				throw new ArgumentException();
			}

			control.Disposed += new EventHandler(Control_Disposed);
			_ControlToActionHandlerMap[control] = handler;
		}

		public void RegisterActionEventSource(IActionEventSource source)
		{
			if (source != null)
			{
				source.ActionPerformed += _ActionEventHandler;
				source.Disposed += _ActionEventSourceDisposedEventHandler;
			}
		}

		public void UnregisterActionEventSource(IActionEventSource source)
		{
			if (source != null)
			{
				source.ActionPerformed -= _ActionEventHandler;
				source.Disposed -= _ActionEventSourceDisposedEventHandler;
			}
		}
		#endregion Methods

		#region Helper Methods
		private void DispatchActionHandler(object sender, ActionEventArgs e)
		{
			DispatchAction(sender, e);
		}

		private IActionHandler GetBoundActionHandler(Control control)
		{
			if (_ControlToActionHandlerMap.ContainsKey(control))
			{
				return _ControlToActionHandlerMap[control];
			}

			return null;
		}

		/// <summary>
		/// Leaves both refs at the first control that has a bound handler. On reaching a Form
		/// without one, handlerControl stays on the Form and handler is null; if the parents run
		/// out, handlerControl is null.
		/// </summary>
		private void FindHandler(ref Control handlerControl, ref IActionHandler handler)
		{
			while (handlerControl != null)
			{
				handler = GetBoundActionHandler(handlerControl);
				if (handler != null)
				{
					return;
				}

				// Once we're at the form level -- stop. We don't want to check 'outside' the form.
				if (handlerControl is Form)
				{
					return;
				}

				handlerControl = handlerControl.Parent;
			}
		}

		/// <summary>
		/// A null response counts as Failed and an AbortedException as Aborted, while other
		/// exceptions propagate. Aborted or Failed sets Cancel on the source event's
		/// CancelEventArgs.
		/// </summary>
		private ActionResponse HandleAction(IActionHandler handler, ActionRequest actionRequest, CancelEventArgs cancelEventArgs)
		{
			ActionResponse actionResponse = ActionResponse.NotHandled;
			try
			{
				actionResponse = handler.HandleAction(actionRequest);
				if (actionResponse == null)
				{
					actionResponse = ActionResponse.Failed;
				}
			}
			catch (AbortedException)
			{
				actionResponse = ActionResponse.Aborted;
			}

			ActionResult result = actionResponse.Result;

			// Abort if necessary
			bool aborted = result == ActionResult.Aborted || result == ActionResult.Failed;
			if (aborted && cancelEventArgs != null)
			{
				cancelEventArgs.Cancel = true;
			}

			return actionResponse;
		}

		/// <summary>
		/// Only checkable actions change: Succeeded flips Checked, and any other result writes the
		/// current value back through the setter.
		/// </summary>
		private void UpdateActionModelCheckedState(ActionModel actionModel, ActionResult actionResult)
		{
			if (actionModel.Action.Checkable)
			{
				if (actionResult == ActionResult.Succeeded)
				{
					actionModel.Checked = !actionModel.Checked;
				}
				else
				{
					actionModel.Checked = actionModel.Checked;
				}
			}
		}
		#endregion Helper Methods

		#region Properties and Events
		private static ActionDispatcher _Instance = new ActionDispatcher();
		public static ActionDispatcher Instance
		{
			get
			{
				return _Instance;
			}
		}

		/// <summary>
		/// Entries are removed again by Control_Disposed when the bound control is disposed.
		/// </summary>
		private IDictionary<Control, IActionHandler> _ControlToActionHandlerMap;

		private ActionEventHandler _ActionEventHandler;
		private EventHandler _ActionEventSourceDisposedEventHandler;
		#endregion Properties and Events

		#region Delegate Implementations
		private void Control_Disposed(object sender, EventArgs e)
		{
			Control control = sender as Control;
			if (_ControlToActionHandlerMap.ContainsKey(control))
			{
				_ControlToActionHandlerMap.Remove(control);
			}
			(sender as Control).Disposed -= new EventHandler(this.Control_Disposed);
		}

		private void ActionEventSource_Disposed(object sender, EventArgs e)
		{
			UnregisterActionEventSource(sender as IActionEventSource);
		}
		#endregion Delegate Implementations
	}
}
