/*
 * Keeps a table from each registered state source to its action state formulas and, when a source
 * reports new facts, evaluates each formula over those facts and writes the result to the Enabled,
 * Checked or Active property of that action's model. Registering a source hooks its
 * StateFactsChanged and Disposed events, so fact changes are processed as they arrive and a
 * disposed source leaves the table by itself. Subclasses choose the active source and map an
 * action to a model, and helper methods reset or apply per-action defaults through an action
 * scope.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Cytera.Mesa.Gui.Action.State.Formula;
using Cytera.Mesa.Gui.Action.State.Source;

namespace Cytera.Mesa.Gui.Action.State {
	
	public abstract class AbstractStateFactsProcessor : IStateFactsProcessor {
		
		private object _Owner;
		
		/// <summary>
		/// Can be set only once: null is rejected, and a second assignment throws once a value is
		/// held.
		/// </summary>
		public virtual object Owner {
			get { return _Owner; }
			set {
				if ( value == null ) {
					throw new ArgumentNullException();
				}
				if ( Owner != null ) {
					throw new InvalidOperationException();
				}
				_Owner = value;
			}
		}
		
		/// <summary>
		/// Backing field for <see cref="StateSourceForumulaMap"/>.
		/// </summary>
		private IDictionary _StateSourceForumulaMap;
		/// <summary>
		/// Keys are state sources and values are the ActionStateFormula arrays given to
		/// RegisterStateSource; registering the same source again replaces its array.
		/// </summary>
		protected IDictionary StateSourceForumulaMap { get { return _StateSourceForumulaMap; } }
		
		public AbstractStateFactsProcessor() {
			_StateSourceForumulaMap = new Hashtable();
		}
		
		public virtual void RegisterStateSource(IStateSource stateSource, ActionStateFormula[] stateFormulas) {
			StateSourceForumulaMap[stateSource] = stateFormulas;
			// From here on, each fact change raised by the source runs ProcessStateFacts with the
			// facts carried in the event.
			stateSource.StateFactsChanged += new StateFactsEventHandler(StateSource_StateFactsChanged);
			// Disposing the source unregisters it, which removes its entry and both handlers.
			stateSource.Disposed += new EventHandler(StateSource_Disposed);
		}
		
		public virtual void UnregisterStateSource(IStateSource stateSource) {
			if ( stateSource == null ) {
				return;
			}
			StateSourceForumulaMap.Remove(stateSource);
			stateSource.StateFactsChanged -= new StateFactsEventHandler(StateSource_StateFactsChanged);
			stateSource.Disposed -= new EventHandler(StateSource_Disposed);
		}
		
		public virtual ActionStateFormula[] GetStateFormulas(IStateSource stateSource) {
			// Hashtable gives null for a source that was never registered, so this returns null
			// rather than throwing.
			return (ActionStateFormula[]) StateSourceForumulaMap[stateSource];
		}
		
		/// <summary>
		/// Evaluates the action state formulas over their state source and applies the
		/// results to application state.
		/// </summary>
		public virtual void ProcessStateFacts() {
			// Does nothing when the subclass reports no active source.
			IStateSource stateSource = ActiveStateSource;
			if ( stateSource != null ) {
				ProcessStateFacts(stateSource);
			}
		}
		
		/// <summary>
		/// Evaluates the action state formulas over their state source and applies the
		/// results to application state.
		/// </summary>
		/// <param name="stateSource">The state source to evaluate.</param>
		public virtual void ProcessStateFacts(IStateSource stateSource) {
			// Pulls the current facts from the source itself, whereas the event path passes the
			// facts it received.
			ProcessStateFacts(stateSource, stateSource.GetFacts());
		}
		
		protected virtual void ProcessStateFacts(IStateSource stateSource, int[] facts) {
			
			if ( stateSource == null ) {
				return;
			}
			
			ActionStateFormula[] stateFormulas = GetStateFormulas(stateSource);
			foreach ( ActionStateFormula stateFormula in stateFormulas ) {
				bool formulaResult = stateFormula.Evaluate(facts);
				
				Action action = stateFormula.Action;
				// May be null, in which case this formula is skipped.
				ActionModel actionModel = GetActionModel(action, stateSource);
				if ( actionModel == null ) {
					continue;
				}
				switch ( stateFormula.ActionStateProperty ) {
					case ActionStateProperty.Enabled:
						actionModel.Enabled = formulaResult;
						break;
					case ActionStateProperty.Checked:
						// Checked is written only for checkable actions, so a formula aimed at a
						// non-checkable action has no effect.
						if ( action.Checkable ) {
							actionModel.Checked = formulaResult;
						}
						break;
					case ActionStateProperty.Active:
						// Active only moves from false to the formula result, so once a model is
						// active a later false result leaves it active, and several formulas for
						// one action act as an OR.
						if ( !actionModel.Active ) {
							actionModel.Active = formulaResult;
						}
						break;
					default:
						break;
				}
				
			}
		}
		
		/// <summary>
		/// Resets only Enabled, to the action's DefaultEnabled, for each listed action with a model
		/// in the scope; the info's property and value are ignored.
		/// </summary>
		protected void RestoreActionDefaults(ActionDefaultStateInfo[] actionDefaultStateInfos, ActionScope actionScope) {
			foreach ( ActionDefaultStateInfo actionDefaultStateInfo in actionDefaultStateInfos ) {
				Action action = actionDefaultStateInfo.Action;
				ActionModel model = actionScope.GetActionModel(action);
				if ( model != null ) {
					model.Enabled = action.DefaultEnabled;
				}
			}
		}
		
		/// <summary>
		/// Same reset as the overload above, with the actions taken from state formulas.
		/// </summary>
		protected void RestoreActionDefaults(ActionStateFormula[] actionStateFormulas, ActionScope actionScope) {
			foreach ( ActionStateFormula actionStateFormula in actionStateFormulas ) {
				Action action = actionStateFormula.Action;
				ActionModel model = actionScope.GetActionModel(action);
				if ( model != null ) {
					model.Enabled = action.DefaultEnabled;
				}
			}
		}
		
		/// <summary>
		/// Unlike RestoreActionDefaults, writes the info's own DefaultValue to whichever property
		/// it names, and sets Active directly, so it can clear it.
		/// </summary>
		protected void ApplyActionDefaults(ActionDefaultStateInfo[] actionDefaultStateInfos, ActionScope actionScope) {
			foreach ( ActionDefaultStateInfo actionDefaultStateInfo in actionDefaultStateInfos ) {
				Action action = actionDefaultStateInfo.Action;
				ActionModel model = actionScope.GetActionModel(action);
				if ( model != null ) {
					switch ( actionDefaultStateInfo.ActionStateProperty ) {
						case ActionStateProperty.Enabled:
							model.Enabled = actionDefaultStateInfo.DefaultValue;
							break;
						case ActionStateProperty.Checked:
							if ( action.Checkable ) {
								model.Checked = actionDefaultStateInfo.DefaultValue;
							}
							break;
						case ActionStateProperty.Active:
							model.Active = actionDefaultStateInfo.DefaultValue;
							break;
						default:
							break;
					}
				}
			}
		}
		
		public abstract IStateSource ActiveStateSource
			{ get; }
		
		protected abstract ActionModel GetActionModel(Action action, IStateSource stateSource);
		
		private void StateSource_StateFactsChanged(object sender, StateFactsEventArgs e) {
			ProcessStateFacts((IStateSource) sender, e.Facts);
		}
		
		private void StateSource_Disposed(object sender, EventArgs e) {
			UnregisterStateSource((IStateSource) sender);
		}
	}
}
