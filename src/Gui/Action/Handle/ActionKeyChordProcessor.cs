/*
 * Turns keystrokes from the key message filter into action dispatches, matching multi-key chords
 * for each top-level form. Registration stores every prefix of each shortcut chord in one table,
 * so a key sequence is dropped as soon as it leaves all known chords. Each key press extends the
 * focused form's pending chord. A full match in the focused control's action scope queues the
 * action, a prefix known to that scope keeps the chord pending, and anything else resets it.
 * Queued actions run on a one-millisecond timer tick, after the key message has been handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Action.Handle
{
	public class ActionKeyChordProcessor
	{
		private static ActionKeyChordProcessor _Instance;
        /// <summary>
        /// The instance is created and hooked to the key filter on first access; the private
        /// constructor alone leaves it unhooked.
        /// </summary>
        public static ActionKeyChordProcessor Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ActionKeyChordProcessor();
                    _Instance.Install();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Maps each registered chord prefix to true, or to the Action for the last key of a chord
        /// registered with one. A later registration sharing a prefix overwrites that entry.
        /// </summary>
        private IDictionary _AllKeyChords;
        /// <summary>
        /// Holds the partly typed chord for each form; the entry is removed when its form closes.
        /// </summary>
        private IDictionary<Form, KeyChord> _FormCurrentKeyChords;
        private List<ActionEventArgs> _ActionQueue;
        private Timer _ActionQueueTimer;

        private ActionKeyChordProcessor()
        {
            _AllKeyChords = new Hashtable();
            _FormCurrentKeyChords = new Dictionary<Form, KeyChord>();
            _ActionQueue = new List<ActionEventArgs>();
        }

        /// <summary>
        /// Nothing is registered for a null action or an action without a command.
        /// </summary>
        public void RegisterActionKeyChords(Action action)
        {
            if (action == null || action.Command == null)
            {
                return;
            }

            KeyChord[] shortcuts = action.ShortcutKeyChords;
            if (shortcuts != null)
            {
                foreach (KeyChord shortcut in shortcuts)
                {
                    RegisterKeyChord(shortcut, action);
                }
            }
        }

        public void RegisterActionModelSetKeyChords(ActionModelSet actionModelSet)
        {
            if (actionModelSet == null)
            {
                return;
            }

            KeyChord[] shortcuts = actionModelSet.ShortcutKeyChords;
            if (shortcuts != null)
            {
                foreach (KeyChord shortcut in shortcuts)
                {
                    // No action is attached, so these chords are only marked as known; the scope
                    // decides what they trigger.
                    RegisterKeyChord(shortcut, null);
                }
            }
        }

        public void RegisterKeyChord(KeyChord keyChord)
        {
            RegisterKeyChord(keyChord, null);
        }

        private void Install()
        {
            // Unhooking first keeps a repeated Install from adding a second handler.
            Uninstall();
            KeyMessageFilter.Instance.KeyDown += new KeyMessageEventHandler(KeyDown);
        }

        private void Uninstall()
        {
            KeyMessageFilter.Instance.KeyDown -= new KeyMessageEventHandler(KeyDown);
        }

        /// <summary>
        /// Adds one entry per key of the chord. For a two-key chord K1, K2 it stores [K1] as true
        /// and [K1, K2] as the action, or true when no action is given.
        /// </summary>
        private void RegisterKeyChord(KeyChord keyChord, Action action)
        {
            KeyChord current = new KeyChord();
            int num = keyChord.KeyList.Count;

            for (int i = 0; i < num; ++i)
            {
                current.KeyList.Add(keyChord.KeyList[i]);
                Object value = true;
                if (i == num - 1 && action != null)
                {
                    value = action;
                }
                _AllKeyChords[new KeyChord(current)] = value;
            }
        }

        private void KeyDown(object sender, KeyMessageEventArgs e)
        {
            Control control = FocusChangeNotifier.Instance.FocusedControl;
            if (control == null) return;

            Form form = control.TopLevelControl as Form;
            if (form == null) return;

            KeyChord current = null;
            if (_FormCurrentKeyChords.ContainsKey(form))
            {
                current = _FormCurrentKeyChords[form];
            }
            else
            {
                current = new KeyChord();
                _FormCurrentKeyChords[form] = current;
                // FormClosed is hooked only when the form's entry is first created, so the entry
                // is dropped when the form closes.
                form.FormClosed += new FormClosedEventHandler(Form_FormClosed);
            }

            Keys keys = e.Keys;
            // Keys.None returns before touching the pending chord.
            if (keys == Keys.None) return;
            current.KeyList.Add(keys);

            // The sequence matches no registered prefix, so the chord starts over on the next key.
            if (!_AllKeyChords.Contains(current))
            {
                current.KeyList.Clear();
                return;
            }

            // Without an action scope for the focused control, nothing can match, so the chord is
            // reset.
            ActionScope scope = ActionScopeManager.Instance.FindActionScope(control);
            if (scope == null)
            {
                current.KeyList.Clear();
                return;
            }

            // On a full match the chord is cleared, the action is queued and the key is filtered
            // out so the control never sees it.
            ActionModel actionModel = scope.FindActionModelForKeyChord(current);
            if (actionModel != null)
            {
                current.KeyList.Clear();
                DispatchAction(e, actionModel);
                e.Filter = true;
                return;
            }
            else if (scope.FindIsKeyChordStart(current))
            {
                // The sequence starts a chord in this scope, so the key is swallowed and the chord
                // stays pending.
                e.Filter = true;
                return;
            }

            // Reached when the sequence is registered somewhere but is neither a match nor a start
            // in this scope.
            current.KeyList.Clear();
        }

        private void DispatchAction(KeyMessageEventArgs e, ActionModel actionModel)
        {
            ActionEventArgs actionEventArgs =
                new ActionEventArgs(KeyMessageFilter.Instance, e, actionModel);

            _ActionQueue.Add(actionEventArgs);
            // Only one timer exists at a time, so actions queued before it ticks all run together,
            // in order.
            if (_ActionQueueTimer == null)
            {
                _ActionQueueTimer = new Timer();
                _ActionQueueTimer.Interval = 1;
                _ActionQueueTimer.Tick += new EventHandler(ActionQueueTimer_Tick);
                _ActionQueueTimer.Start();
            }
        }

        private void ActionQueueTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                _ActionQueueTimer.Stop();
                _ActionQueueTimer.Dispose();
            }
            finally
            {
                // Cleared in finally so the next DispatchAction creates a new timer even if Stop
                // or Dispose throws.
                _ActionQueueTimer = null;
            }

            if (_ActionQueue.Count == 0)
            {
                return;
            }

            // The queue is copied and cleared before dispatching, so actions queued during
            // dispatch start a new timer instead of changing the list being walked.
            ActionEventArgs[] actionEventArgsArray = _ActionQueue.ToArray();
            _ActionQueue.Clear();
            foreach (ActionEventArgs actionEventArgs in actionEventArgsArray)
            {
                ActionDispatcher.Instance.DispatchAction(this, actionEventArgs);
            }
        }

        private void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            Form form = sender as Form;
            if (form != null)
            {
                if (_FormCurrentKeyChords.ContainsKey(form))
                {
                    _FormCurrentKeyChords.Remove(form);
                }
            }
        }
    }
}
