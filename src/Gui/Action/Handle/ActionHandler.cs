/*
 * Keeps at most one IActionStrategy for each Action and passes each request to the strategy bound
 * to its action. A request whose action has no bound strategy gets ActionResponse.NotHandled.
 */
using System;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Action.Handle
{
	public class ActionHandler : IActionHandler
	{
		private IDictionary<Action, IActionStrategy> _ActionStrategies;
		
		public ActionHandler()
		{
			_ActionStrategies = new Dictionary<Action, IActionStrategy>();
		}			
		
		#region IActionHandler Members

		public ActionResponse HandleAction(ActionRequest actionRequest)
		{
			IActionStrategy strategy = GetActionStrategy(actionRequest.Action);
			if(strategy != null)
				return strategy.Invoke(actionRequest);
			return ActionResponse.NotHandled;			
		}

		public void BindActionStrategy(Action action, IActionStrategy strategy)
		{
			// A null action or null strategy is ignored without error, and binding an already
			// bound action replaces its earlier strategy.
			if(action != null && strategy != null)
				_ActionStrategies[action] = strategy;
		}

		public void UnbindActionStrategy(Action action)
		{
			// Unbinding a null or unbound action does nothing.
			if(action != null && _ActionStrategies.ContainsKey(action))
				_ActionStrategies.Remove(action);
		}

		public IActionStrategy GetActionStrategy(Action action)
		{
			// Returns null for an unbound action, and HandleAction turns that into NotHandled.
			if(_ActionStrategies.ContainsKey(action))
				return _ActionStrategies[action];
			return null;
		}

		#endregion
	}
}
