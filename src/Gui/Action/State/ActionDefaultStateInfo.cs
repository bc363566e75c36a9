namespace Cytera.Mesa.Gui.Action.State
{
	/// <summary>
	/// This class is just an association of an action, an action state property,
	/// and a default value for the property and action (used in ActionState).
	/// </summary>
	public class ActionDefaultStateInfo
	{
		private Action _Action;
		private ActionStateProperty _ActionStateProperty;
		private bool _DefaultValue;
		
		/// <summary>
		/// Creates a new instance of the ActionDefaultStateInfo class
		/// </summary>
		/// <param name="action">The action</param>
		/// <param name="actionStateProperty">The action state property</param>
		/// <param name="defaultValue">The default value</param>
		public ActionDefaultStateInfo(Action action, ActionStateProperty actionStateProperty,
			bool defaultValue)
		{
			// Values are fixed here; no setters exist, so an instance cannot change after
			// construction.
			_Action = action;
			_ActionStateProperty = actionStateProperty;
			_DefaultValue = defaultValue;
		}

		/// <summary>
		/// The associated Action instance
		/// </summary>
		/// <value>
		/// The associated Action instance
		/// </value>
		public Action Action
		{
			get { return _Action; }
		}

		/// <summary>
		/// The associated ActionStateProperty.
		/// </summary>
		/// <value>
		/// The associated ActionStateProperty.
		/// </value>
		public ActionStateProperty ActionStateProperty
		{
			get { return _ActionStateProperty; }
		}

		/// <summary>
		/// The default value for this action and property.
		/// </summary>
		/// <value>
		/// The default value for this action and property.
		/// </value>
		public bool DefaultValue
		{
			get { return _DefaultValue; }
		}
	}
}
