/*
 * Bundles the context of one action invocation: the action, the control that handles it, the
 * focused control, and the event source and arguments. It also carries a per-request attribute
 * dictionary that starts empty. HandlerControl is the only value that can be replaced after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Action.Handle
{
	public class ActionRequest
	{
		private Action _Action;
		private Control _HandlerControl;
		private Control _FocusedControl;
		private object _EventSource;
		private EventArgs _EventArgs;

		private Dictionary<string, object> _Attributes;

		/// <summary>
		/// Reads the focused control once, when the request is built, so a request created later
		/// can record a different focus.
		/// </summary>
		public ActionRequest(Action action, Control handlerControl, object eventSource, EventArgs eventArgs)
			: this(action, handlerControl, ControlUtils.GetDotNetControlContainingFocus(), eventSource, eventArgs)
		{
		}

		public ActionRequest(Action action, Control handlerControl, Control focusedControl, object eventSource, EventArgs eventArgs)
		{
			_Action = action;
			_HandlerControl = handlerControl;
			_FocusedControl = focusedControl;
			_EventSource = eventSource;
			_EventArgs = eventArgs;
			_Attributes = new Dictionary<string, object>();
		}

		public Action Action
		{
			get { return _Action; }
		}

		public Control HandlerControl
		{
			get { return _HandlerControl; }
			set { _HandlerControl = value; }
		}

		public Control FocusedControl
		{
			get { return _FocusedControl; }
		}

		public object EventSource
		{
			get { return _EventSource; }
		}

		/// <summary>
		/// Null when the event source is not a Control.
		/// </summary>
		public Control EventSourceControl
		{
			get { return _EventSource as Control; }
		}

		public EventArgs EventArgs
		{
			get { return _EventArgs; }
		}

		/// <summary>
		/// Null unless the event arguments are a CancelEventArgs; a plain EventArgs gives null.
		/// </summary>
		public CancelEventArgs CancelEventArgs
		{
			get { return _EventArgs as CancelEventArgs; }
		}

		public Dictionary<string, object> Attributes
		{
			get { return _Attributes; }
		}

		/// <summary>
		/// Returns null both for a missing key and for a key stored with a null value; a null key
		/// throws ArgumentNullException from the dictionary.
		/// </summary>
		public object GetAttributeValue(string attributeKey)
		{
			if (Attributes.ContainsKey(attributeKey))
			{
				return Attributes[attributeKey];
			}
			return null;
		}
	}
}
