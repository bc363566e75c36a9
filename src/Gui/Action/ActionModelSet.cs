/*
 * Tracks the active ActionModel within an ActionGroup tree, giving it the set's shortcut key
 * chords and taking them back from the model it replaces. Construction walks the tree recursively
 * and subscribes to each model's ActiveChanged and Performed events. It uses the first model
 * already marked active, or else the first model found, as both the active model and the default.
 * After that, a model turning active becomes ActiveModel, and the active one turning inactive
 * hands over to the default. Performing a model activates it while
 * AutoActivateDispatchedActionModel is true.
 */
using System;

namespace Cytera.Mesa.Gui.Action
{
	/// <summary>
	/// A set of Action Models
	/// </summary>
	public class ActionModelSet : IActionGroupElement
	{
		#region Constructor

		public ActionModelSet(ActionGroup actionModels, KeyChord[] shortcutKeyChords)
		{
			_ActionModels = actionModels;
			_ShortcutKeyChords = shortcutKeyChords;

			// Bind to ActionModels
			BindToActionModels(_ActionModels);

			// The group needs at least one ActionModel somewhere in its tree, or _FirstActionModel
			// stays null and the next line throws.
			if (_ActiveModel == null)	// Use the first model
				_ActiveModel = _FirstActionModel;

			// Make sure the active model funcitons as the Active Model
			_ActiveModel.Active = true;
			_ActiveModel.ShortcutKeyChords = _ShortcutKeyChords;

			// Save the default active model
			_DefaultActiveModel = _ActiveModel;

			// Auto Active Dispatched ActionModel
			_AutoActivateDispatchedActionModel = true;
		}

		#endregion

		#region Event Handling

		public event ActiveActionModelChangedEventHandler ActiveModelChanged;

		protected virtual void OnActiveModelChanged(ActiveActionModelChangedEventArgs e)
		{
			if (ActiveModelChanged != null)
				ActiveModelChanged(this, e);
		}

		protected virtual void BindToActionModels(ActionGroup actionModels)
		{
			foreach (IActionGroupElement actionModelHandler in actionModels.Elements)
			{
				if (actionModelHandler is ActionModel)
				{
					ActionModel model = actionModelHandler as ActionModel;
					model.ActiveChanged += new EventHandler(ActionModel_ActiveChanged);
					model.Performed += new EventHandler(ActionModel_Performed);

					// Only the first active model found in tree order is used, and later active
					// models are left as they are.
					if (model.Active && _ActiveModel == null)
						_ActiveModel = model;

					if (_FirstActionModel == null)
						_FirstActionModel = model;

				}
				else if (actionModelHandler is ActionGroup)
				{
					BindToActionModels(actionModelHandler as ActionGroup);
				}
			}
		}

		private void ActionModel_ActiveChanged(object sender, EventArgs e)
		{
			ActionModel model = sender as ActionModel;
			// A model turning inactive when it is not ActiveModel is ignored. If the default model
			// itself turns inactive, the setter sees no change and does nothing.
			if (model.Active)
				ActiveModel = model;
			else if (model == ActiveModel)
				ActiveModel = _DefaultActiveModel;
		}

		private void ActionModel_Performed(object sender, EventArgs e)
		{
			if (AutoActivateDispatchedActionModel)
				((ActionModel)sender).Active = true;
		}

		#endregion

		#region Private Member Fields

		ActionGroup _ActionModels;

		ActionModel _ActiveModel;
		ActionModel _DefaultActiveModel;

		ActionModel _FirstActionModel;

		KeyChord[] _ShortcutKeyChords;

		bool _AutoActivateDispatchedActionModel;

		#endregion

		#region Public Properties

		public ActionModel ActiveModel
		{
			get { return _ActiveModel; }
			set
			{
				if (_ActiveModel != value)
				{
					ActionModel oldActiveModel = _ActiveModel;
					// The field is assigned before the old model is deactivated, so the old
					// model's ActiveChanged handler sees it is no longer ActiveModel and does not
					// fall back to the default.
					_ActiveModel = value;

					if (oldActiveModel != null)
					{
						oldActiveModel.ShortcutKeyChords = null;
						oldActiveModel.Active = false;
					}

					if (_ActiveModel != null)
					{
						_ActiveModel.ShortcutKeyChords = _ShortcutKeyChords;
						_ActiveModel.Active = true;
					}

					// The event args carry only the previous model, and the new one is read from
					// ActiveModel.
					ActiveActionModelChangedEventArgs e = new ActiveActionModelChangedEventArgs(oldActiveModel);
					OnActiveModelChanged(e);
				} // End If
			} // End Property Setter
		}

		public ActionGroup ActionModels
		{
			get { return _ActionModels; }
		}

		public bool AutoActivateDispatchedActionModel
		{
			get { return _AutoActivateDispatchedActionModel; }
			set { _AutoActivateDispatchedActionModel = value; }
		}

		public KeyChord[] ShortcutKeyChords
		{
			get { return _ShortcutKeyChords; }
		}

		#endregion
	} // End Class ActionModelSet
} // End Namespace
