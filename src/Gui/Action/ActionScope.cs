using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Action
{
	/// <summary>
	/// The action models of one control subtree, registered with ActionScopeManager under that
	/// subtree's control and looked up by their Action.
	/// </summary>
	public class ActionScope
	{
		private IDictionary<Action, ActionModel> _ActionModels = new Dictionary<Action, ActionModel>();

		public void AddActionModel(ActionModel actionModel)
		{
			_ActionModels[actionModel.Action] = actionModel;
		}

		/// <summary>
		/// Null when the scope holds no model for the action.
		/// </summary>
		public ActionModel FindActionModel(Action action)
		{
			ActionModel actionModel;
			return action != null && _ActionModels.TryGetValue(action, out actionModel) ? actionModel : null;
		}

		public ActionModel GetActionModel(Action action)
		{
			return FindActionModel(action);
		}

		/// <summary>
		/// The model whose current shortcut key chords hold exactly this chord, or null.
		/// </summary>
		public ActionModel FindActionModelForKeyChord(KeyChord keyChord)
		{
			foreach (ActionModel actionModel in _ActionModels.Values)
			{
				if (actionModel.ShortcutKeyChords == null) continue;
				foreach (KeyChord shortcut in actionModel.ShortcutKeyChords)
				{
					if (shortcut.Equals(keyChord)) return actionModel;
				}
			}
			return null;
		}

		/// <summary>
		/// Whether the chord is a proper prefix of some model's shortcut key chord.
		/// </summary>
		public bool FindIsKeyChordStart(KeyChord keyChord)
		{
			foreach (ActionModel actionModel in _ActionModels.Values)
			{
				if (actionModel.ShortcutKeyChords == null) continue;
				foreach (KeyChord shortcut in actionModel.ShortcutKeyChords)
				{
					if (IsProperPrefix(keyChord, shortcut)) return true;
				}
			}
			return false;
		}

		private static bool IsProperPrefix(KeyChord start, KeyChord keyChord)
		{
			if (start.KeyList.Count >= keyChord.KeyList.Count) return false;
			for (int i = 0; i < start.KeyList.Count; i++)
			{
				if (start.KeyList[i] != keyChord.KeyList[i]) return false;
			}
			return true;
		}
	}
}
