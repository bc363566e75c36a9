/*
 * Holds the runtime state of one Action definition: enabled, checked, active and its shortcut
 * chords. Each setter raises a matching event that containers such as ActionGroup listen to.
 * Tooltip text is put together from the action's texts and primary chord on first read and kept.
 */
namespace Cytera.Mesa.Gui.Action {
    using System;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;

    /// <summary>
    /// Implementation of Action
    /// </summary>
    public class ActionModel : IActionGroupElement {
        
        /// <summary>
        /// Enabled starts at the action's DefaultEnabled value. The chords are assigned through the
        /// property, so OnShortcutKeyChordsChanged runs during construction.
        /// </summary>
        public ActionModel(Action action) {
            _Action = action;
            _Enabled = _Action.DefaultEnabled;
            _Checked = false;
            _Active = false;
            ShortcutKeyChords = _Action.ShortcutKeyChords;
        }

        private Action _Action;
        /// <summary>
        /// Gets the definition for this action
        /// </summary>
        public Action Action {
            get { return _Action; }
        }

        private bool _Enabled;
        /// <summary>
        /// Gets or sets whether the action is enabled
        /// </summary>
        public bool Enabled {
            get { return _Enabled; }
            // Raises EnabledChanged only on a real change, so setting the same value twice fires
            // once.
            set {
                if (_Enabled != value) {
                    _Enabled = value;
                    OnEnabledChanged(EventArgs.Empty);
                }
            }
        }

        #region Shortcut Keys

        private KeyChord[] _ShortcutKeyChords;
        /// <summary>
        /// Gets or sets all possible chords that would trigger this action
        /// </summary>
        public KeyChord[] ShortcutKeyChords {
            get { return _ShortcutKeyChords; }
            // Raises ShortcutKeyChordsChanged on every assignment, even if the same array is set
            // again.
            set { 
                _ShortcutKeyChords = value;
                OnShortcutKeyChordsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the preferred key chord
        /// </summary>
        public KeyChord PrimaryShortcutKeyChord {
            // The first chord is the preferred one. Returns null for a null or empty array.
            get {
                if (ShortcutKeyChords != null && ShortcutKeyChords.Length > 0) {
                    return ShortcutKeyChords[0];
                } else {
                    return null;
                }
            }
        }

        #endregion

        #region Checked

        private bool _Checked;
        /// <summary>
        /// Gets or sets whether the action is checked
        /// </summary>
        public bool Checked {
            get { return _Checked; }
            // Ignored entirely for non-checkable actions. For checkable ones, CheckedChanged fires
            // on every assignment even when the value is unchanged, and ActionGroup's handler
            // relies on the CheckedAction equality check to absorb such repeats.
            set {
                if (Action.Checkable) {
                    _Checked = value;
                    OnCheckedChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Active

        private bool _Active;
        /// <summary>
        /// Gets or sets whether the action is active
        /// </summary>
        public bool Active {
            get { return _Active; }
            // Raises ActiveChanged only when the value actually changes.
            set {
                if (_Active != value) {
                    _Active = value;
                    OnActiveChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region ActionInfo

        private ToolTipData _ToolTipData;
        /// <summary>
        /// Gets information regarding the action
        /// </summary>
        public ToolTipData ToolTipData {
            // Built once on first read and then reused, so it reflects the texts and primary chord
            // present at that moment.
            get {
                if (_ToolTipData == null) {
                    string displayName = Action.DisplayName;
                    string description = Action.LongDescription;
                    // A long description equal to the display name is replaced by a single space
                    // so the name is not shown twice. That whitespace-only text is then replaced
                    // by the shortcut below.
                    if (description == displayName) {
                        description = " ";
                    }
                    // Example: display name "Open", description "Opens a file", primary chord C
                    // gives the description "Opens a file", two line breaks, then "(" + C + ")".
                    // With no description, the text is only the bracketed chord.
                    if (PrimaryShortcutKeyChord != null) {
                        string shortcut = "(" + PrimaryShortcutKeyChord.ToString() + ")";
                        if (string.IsNullOrWhiteSpace(description)) {
                            description = shortcut;
                        } else {
                            description = description + "\n\n" + shortcut;
                        }
                    }

                    _ToolTipData = new ToolTipData(description, displayName);
                }
                return _ToolTipData;
            }
        }

        #endregion

        #region Events

        public event EventHandler EnabledChanged;
        public event EventHandler CheckedChanged;
        public event EventHandler ActiveChanged;
        public event EventHandler ShortcutKeyChordsChanged;

        public event EventHandler Performed;
        /// <summary>
        /// Internal, so only code in this assembly can raise Performed.
        /// </summary>
        internal void Perform() {
            OnPerformed(EventArgs.Empty);
        }

        #endregion

        #region OnEvent

        protected virtual void OnEnabledChanged(EventArgs e) {
            if (EnabledChanged != null)
                EnabledChanged(this, e);
        }

        protected virtual void OnCheckedChanged(EventArgs e) {
            if (CheckedChanged != null)
                CheckedChanged(this, e);
        }

        protected virtual void OnActiveChanged(EventArgs e) {
            if (ActiveChanged != null)
                ActiveChanged(this, e);
        }

        protected virtual void OnShortcutKeyChordsChanged(EventArgs e) {
            if (ShortcutKeyChordsChanged != null)
                ShortcutKeyChordsChanged(this, e);
        }

        protected virtual void OnPerformed(EventArgs e) {
            if (Performed != null)
                Performed(this, e);
        }

        #endregion
    }
}
