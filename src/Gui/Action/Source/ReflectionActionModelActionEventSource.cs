/*
 * Binds an arbitrary event source object to an ActionModel through reflection. RegisterForEvent
 * hooks a named event on the source, so raising that event calls OnActionPerformed with an
 * ActionEventArgs built from the original sender and arguments. In the other direction, when the
 * model's Enabled, Checked or shortcut key chord changes, the matching property on the source is
 * set through a cached setter. Each setter is looked up again by name whenever its property name
 * or its managed flag changes. The setter stays null when the state is unmanaged, when the name is
 * null, or when no usable public setter exists.
 */
using System;
using System.Reflection;

namespace Cytera.Mesa.Gui.Action.Source
{
	public abstract class ReflectionActionModelActionEventSource : ActionModelActionEventSource
	{
		/// <summary>
		/// Each of the three mirrored states has three fields: a flag saying whether the state is
		/// pushed to the source, the property name used for the lookup, and the setter cached from
		/// that lookup.
		/// </summary>
		private bool _EventSourceEnabledPropertyStateManaged;
		private string _EventSourceEnabledPropertyName;
		private MethodInfo _EventSourceEnabledPropertySetMethod;

		private bool _EventSourceCheckedPropertyStateManaged;
		private string _EventSourceCheckedPropertyName;
		private MethodInfo _EventSourceCheckedPropertySetMethod;

		private bool _EventSourceShortcutKeyChordPropertyStateManaged;
		private string _EventSourceShortcutKeyChordPropertyName;
		private MethodInfo _EventSourceShortcutKeyChordPropertySetMethod;

		/// <summary>
		/// Manages all three mirrored states by default.
		/// </summary>
		public ReflectionActionModelActionEventSource(object eventSource, ActionModel actionModel)
			: this(eventSource, actionModel, true, true, true)
		{
		}

		public ReflectionActionModelActionEventSource(object eventSource, ActionModel actionModel, bool eventSourceEnabledPropertyStateManaged, bool eventSourceCheckedPropertyStateManaged, bool eventSourceShortcutKeyChordPropertyStateManaged)
			: base(eventSource, actionModel)
		{
			// Assume Required Conventions, but make it configurable
			EventSourceEnabledPropertyName = "Enabled";
			EventSourceCheckedPropertyName = "Checked";
			EventSourceShortcutKeyChordPropertyName = "ShortcutKeyChord";
			// The names are assigned first while every flag is still false, so those assignments
			// only clear the setters. Each flag set to true here then runs the real lookup. A
			// false argument leaves its field unchanged, so no lookup runs and that setter stays
			// null.
			EventSourceEnabledPropertyStateManaged = eventSourceEnabledPropertyStateManaged;
			EventSourceCheckedPropertyStateManaged = eventSourceCheckedPropertyStateManaged;
			EventSourceShortcutKeyChordPropertyStateManaged = eventSourceShortcutKeyChordPropertyStateManaged;
		}

		public bool EventSourceEnabledPropertyStateManaged
		{
			get
			{
				return _EventSourceEnabledPropertyStateManaged;
			}
			set
			{
				// The cached MethodInfo is resolved again only on an actual change, so assigning
				// the same value repeats no reflection work.
				if (_EventSourceEnabledPropertyStateManaged != value)
				{
					_EventSourceEnabledPropertyStateManaged = value;
					InitEventSourceEnabledPropertySetMethod();
				}
			}
		}

		public string EventSourceEnabledPropertyName
		{
			get
			{
				return _EventSourceEnabledPropertyName;
			}
			set
			{
				if (_EventSourceEnabledPropertyName != value)
				{
					_EventSourceEnabledPropertyName = value;
					InitEventSourceEnabledPropertySetMethod();
				}
			}
		}

		public bool EventSourceCheckedPropertyStateManaged
		{
			get
			{
				return _EventSourceCheckedPropertyStateManaged;
			}
			set
			{
				if (_EventSourceCheckedPropertyStateManaged != value)
				{
					_EventSourceCheckedPropertyStateManaged = value;
					InitEventSourceCheckedPropertySetMethod();
				}
			}
		}

		public string EventSourceCheckedPropertyName
		{
			get
			{
				return _EventSourceCheckedPropertyName;
			}
			set
			{
				if (_EventSourceCheckedPropertyName != value)
				{
					_EventSourceCheckedPropertyName = value;
					InitEventSourceCheckedPropertySetMethod();
				}
			}
		}

		public bool EventSourceShortcutKeyChordPropertyStateManaged
		{
			get
			{
				return _EventSourceShortcutKeyChordPropertyStateManaged;
			}
			set
			{
				if (_EventSourceShortcutKeyChordPropertyStateManaged != value)
				{
					_EventSourceShortcutKeyChordPropertyStateManaged = value;
					InitEventSourceShortcutKeyChordPropertySetMethod();
				}
			}
		}

		public string EventSourceShortcutKeyChordPropertyName
		{
			get
			{
				return _EventSourceShortcutKeyChordPropertyName;
			}
			set
			{
				if (_EventSourceShortcutKeyChordPropertyName != value)
				{
					_EventSourceShortcutKeyChordPropertyName = value;
					InitEventSourceShortcutKeyChordPropertySetMethod();
				}
			}
		}

		/// <summary>
		/// Null when the state is unmanaged or the source has no matching public settable property;
		/// the model change handlers check for this before invoking.
		/// </summary>
		protected MethodInfo EventSourceEnabledPropertySetMethod
		{
			get
			{
				return _EventSourceEnabledPropertySetMethod;
			}
		}

		protected MethodInfo EventSourceCheckedPropertySetMethod
		{
			get
			{
				return _EventSourceCheckedPropertySetMethod;
			}
		}

		protected MethodInfo EventSourceShortcutKeyChordPropertySetMethod
		{
			get
			{
				return _EventSourceShortcutKeyChordPropertySetMethod;
			}
		}

		/// <summary>
		/// Every call subscribes another delegate, so registering twice makes each raise of the
		/// event fire the action twice. A name that matches no public event on the source throws an
		/// ArgumentException.
		/// </summary>
		public void RegisterForEvent(string eventName)
		{
			AddEventHandler(eventName, new EventHandler(EventSource_Event));
		}

		/// <summary>
		/// A new delegate can remove the earlier one because delegates with the same target and
		/// method compare equal. Each call removes at most one subscription.
		/// </summary>
		public void UnregisterForEvent(string eventName)
		{
			RemoveEventHandler(eventName, new EventHandler(EventSource_Event));
		}

		/// <summary>
		/// The handler expects the sender to be the ActionModel; the as-cast gives null for any
		/// other sender.
		/// </summary>
		protected override void ActionModelEnabledChanged(object sender, EventArgs e)
		{
			base.ActionModelEnabledChanged(sender, e);
			// We treat sender as the message source
			ActionModel actionModel = sender as ActionModel;
			// Change mirrored states
			if (EventSourceEnabledPropertySetMethod != null)
			{
				// The model's new Enabled value is written into the source's property after the
				// base handling has run, keeping the control in step with the model.
				EventSourceEnabledPropertySetMethod.Invoke(EventSource, new object[] { actionModel.Enabled });
			}
		}

		protected override void ActionModelCheckedChanged(object sender, EventArgs e)
		{
			base.ActionModelCheckedChanged(sender, e);
			// We treat sender as the message source
			ActionModel actionModel = sender as ActionModel;
			// Change mirrored states
			if (EventSourceCheckedPropertySetMethod != null)
			{
				EventSourceCheckedPropertySetMethod.Invoke(EventSource, new object[] { actionModel.Checked });
			}
		}

		protected override void ActionModelShortcutKeyChordsChanged(object sender, EventArgs e)
		{
			base.ActionModelShortcutKeyChordsChanged(sender, e);
			// We treat sender as the message source
			ActionModel actionModel = sender as ActionModel;
			// Change mirrored states
			if (EventSourceShortcutKeyChordPropertySetMethod != null)
			{
				// Only the primary chord is mirrored, so the source property gets a single chord
				// even when the model holds several.
				EventSourceShortcutKeyChordPropertySetMethod.Invoke(EventSource, new object[] { actionModel.PrimaryShortcutKeyChord });
			}
		}

		protected virtual void InitEventSourceEnabledPropertySetMethod()
		{
			InitEventSourcePropertySetMethod(EventSourceEnabledPropertyStateManaged, EventSourceEnabledPropertyName, ref _EventSourceEnabledPropertySetMethod);
		}

		protected virtual void InitEventSourceCheckedPropertySetMethod()
		{
			InitEventSourcePropertySetMethod(EventSourceCheckedPropertyStateManaged, EventSourceCheckedPropertyName, ref _EventSourceCheckedPropertySetMethod);
		}

		protected virtual void InitEventSourceShortcutKeyChordPropertySetMethod()
		{
			InitEventSourcePropertySetMethod(EventSourceShortcutKeyChordPropertyStateManaged, EventSourceShortcutKeyChordPropertyName, ref _EventSourceShortcutKeyChordPropertySetMethod);
		}

		protected virtual void InitEventSourcePropertySetMethod(bool stateManaged, string propertyName, ref MethodInfo propertySetMethod)
		{
			// The field is cleared first, so every early return leaves no setter from an earlier
			// name or flag in place.
			propertySetMethod = null;
			if (!stateManaged || propertyName == null)
				return;
			// The lookup uses the runtime type of the source, so properties declared on subclasses
			// are found.
			Type eventSourceType = EventSource.GetType();
			PropertyInfo propertyInfo = eventSourceType.GetProperty(propertyName);
			if (propertyInfo == null)
				return;
			// GetSetMethod returns null for read-only properties and for non-public setters, which
			// leaves that state unmirrored.
			propertySetMethod = propertyInfo.GetSetMethod();
		}

		private void EventSource_Event(object sender, EventArgs e)
		{
			// The original sender and event arguments are wrapped together with this source's
			// action model.
			OnActionPerformed(new ActionEventArgs(sender, e, this.ActionModel));
		}

		private void AddEventHandler(string eventName, Delegate d)
		{
			// An unknown event name throws an ArgumentException with no message. EventInfo also
			// rejects the handler if the event's delegate type does not match EventHandler.
			EventInfo eventInfo = GetEventInfo(eventName);
			if (eventInfo == null)
				throw new ArgumentException();
			eventInfo.AddEventHandler(EventSource, d);
		}

		private void RemoveEventHandler(string eventName, Delegate d)
		{
			EventInfo eventInfo = GetEventInfo(eventName);
			if (eventInfo == null)
				throw new ArgumentException();
			eventInfo.RemoveEventHandler(EventSource, d);
		}

		private EventInfo GetEventInfo(string eventName)
		{
			Type eventSourceType = EventSource.GetType();
			return eventSourceType.GetEvent(eventName);
		}
	}
}
