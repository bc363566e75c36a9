/*
 * Keeps an ordered list of group elements and, when single-check mode is on, tracks which of its
 * checkable actions is the one checked. The nested collection raises events on insert, remove and
 * clear, and the group's handlers bind to or unbind from each ActionModel's CheckedChanged.
 * Checking an action flows through ActionModel_CheckedChanged into the CheckedAction setter, which
 * unchecks the previous action and raises CheckedActionChanged. The setter stores the new value
 * before touching any Checked flag, so the events that flow back in find the group already updated
 * and stop there.
 */
namespace Cytera.Mesa.Gui.Action {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Cytera.Mesa.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;

    public class ActionGroup : IActionGroupElement, IDisplayObject {

        #region Constructor

        /// <summary>
        /// Delegates with no separation style and single-check mode off, so a group built this way
        /// leaves CheckedAction null and never raises CheckedActionChanged.
        /// </summary>
        public ActionGroup(string name,
            string displayName,
            string displayNameWithAccessKey,
            string shortDescription,
            string longDescription,
            Image smallIcon,
            Image largeIcon,
            bool showControlText)
            : this (name,
                displayName,
                displayNameWithAccessKey,
                shortDescription,
                longDescription,
                smallIcon,
                largeIcon,
                showControlText,
                ActionGroupSeparationDisplayStyle.None,
                false) {
        }

        public ActionGroup(string name,
            string displayName,
            string displayNameWithAccessKey,
            string shortDescription,
            string longDescription,
            Image smallIcon,
            Image largeIcon,
            bool showControlText,
            ActionGroupSeparationDisplayStyle separationDisplayStyle,
            bool enforceSingleActionChecked) {
            // The collection is created and filled in before the handlers are attached, but it
            // starts empty, so no element is left unbound.
            _Elements = new ActionGroupElementCollection();
            _Name = name;
            _DisplayName = displayName;
            _DisplayNameWithAccessKey = displayNameWithAccessKey;
            _ShortDescription = shortDescription;
            _LongDescription = longDescription;
            _SmallIcon = smallIcon;
            _LargeIcon = largeIcon;
            _ShowControlText = showControlText;
            _SeparationDisplayStyle = separationDisplayStyle;
            _EnforceSingleActionChecked = enforceSingleActionChecked;

            //Bind to children
            _Elements.ActionGroupElementInserted += Elements_ActionGroupElementInserted;
            _Elements.ActionGroupElementRemoved += Elements_ActionGroupElementRemoved;
            _Elements.ActionGroupElementsClearing += Elements_ActionGroupElementsClearing;
        }

        #endregion

        #region Properties

        private ActionGroupElementCollection _Elements;

        public ActionGroupElementCollection Elements {
            get { return _Elements; }
        }

        /// <summary>
        /// Stays null while EnforceSingleActionChecked is false, because the setter ignores every
        /// assignment in that mode.
        /// </summary>
        private ActionModel _CheckedAction;
        /// <summary>
        /// Gets or sets the action that is marked as checked
        /// </summary>
        public ActionModel CheckedAction {
            get { return _CheckedAction; }
            // Trace with A checked and B assigned: _CheckedAction becomes B, then A.Checked =
            // false raises A's CheckedChanged, whose handler sees A unchecked and not equal to
            // CheckedAction and does nothing. Then B.Checked = true comes back as CheckedAction =
            // B, which the equality check turns into a no-op. Assigning the value already held
            // raises nothing.
            set {
                if (EnforceSingleActionChecked) {
                    if (_CheckedAction != value) {
                        ActionModel oldCheckedAction = _CheckedAction;
                        _CheckedAction = value;
                        if (oldCheckedAction != null) {
                            oldCheckedAction.Checked = false;
                        }
                        if (_CheckedAction != null) {
                            _CheckedAction.Checked = true;
                        }
                        OnCheckedActionChanged(EventArgs.Empty);
                    }
                }
            }
        }

        private string _Name;
        /// <summary>
        /// Gets the internal name for referencing the group
        /// </summary>
        public string Name {
            get { return _Name; }
        }

        private string _DisplayName;
        /// <summary>
        /// Gets the display name for referencing the group
        /// </summary>
        public string DisplayName {
            get { return _DisplayName; }
        }

        private string _DisplayNameWithAccessKey;
        /// <summary>
        /// Gets the localized user interface text
        /// </summary>
        public string DisplayNameWithAccessKey {
            get { return _DisplayNameWithAccessKey; }
        }

        private string _ShortDescription;
        /// <summary>
        /// Gets the context-sensitive text description
        /// </summary>
        public string ShortDescription {
            get { return _ShortDescription; }
        }

        private string _LongDescription;
        /// <summary>
        /// Gets the full, context-sensitive text description
        /// </summary>
        public string LongDescription {
            get { return _LongDescription; }
        }

        private Image _SmallIcon;
        /// <summary>
        /// Gets the image representation for this action
        /// </summary>
        public Image SmallIcon {
            get { return _SmallIcon; }
        }

        private Image _LargeIcon;
        /// <summary>
        /// Gets the large image representation for this action
        /// </summary>
        public Image LargeIcon {
            get { return _LargeIcon; }
        }

        private bool _ShowControlText;
        /// <summary>
        /// Gets whether any UI control for this data should display text
        /// </summary>
        public bool ShowControlText {
            get { return _ShowControlText; }
        }

        private ActionGroupSeparationDisplayStyle _SeparationDisplayStyle;
        /// <summary>
        /// Gets how the group should be display with respect to other groups
        /// </summary>
        public ActionGroupSeparationDisplayStyle SeparationDisplayStyle {
            get { return _SeparationDisplayStyle; }
        }

        private bool _EnforceSingleActionChecked;
        /// <summary>
        /// Gets whether only one action can be checked at any one time
        /// </summary>
        public bool EnforceSingleActionChecked {
            get { return _EnforceSingleActionChecked; }
        }

        #endregion

        #region Bind (ActionModel)

        /// <summary>
        /// Only checkable actions are tracked. An action that arrives already checked takes over
        /// CheckedAction, which unchecks whatever action was checked before it in single-check
        /// mode.
        /// </summary>
        private void BindToActionModel(ActionModel actionModel) {
            if (actionModel.Action.Checkable) {
                // Removing first keeps the handler bound once when SetIndex inserts the element again.
                actionModel.CheckedChanged -= ActionModel_CheckedChanged;
                actionModel.CheckedChanged += ActionModel_CheckedChanged;
                if (actionModel.Checked) {
                    CheckedAction = actionModel;
                }
            }
        }

        /// <summary>
        /// CheckedAction is cleared while the handler is still attached. The action's Checked is
        /// set false, and the event that follows finds CheckedAction already null and does nothing.
        /// So an action removed from a single-check group leaves it unchecked.
        /// </summary>
        private void UnbindFromActionModel(ActionModel actionModel) {
            if (actionModel.Action.Checkable) {
                if (CheckedAction == actionModel) {
                    CheckedAction = null;
                }
                actionModel.CheckedChanged -= ActionModel_CheckedChanged;
            }
        }

        #endregion

        #region Elements Support

        /// <summary>
        /// A CollectionBase wrapper. Changes made through List pass through the base class hooks
        /// that raise this collection's events, and a source string is kept per element next to the
        /// list.
        /// </summary>
        public class ActionGroupElementCollection : CollectionBase {

            private BetterDictionary<IActionGroupElement, string> _ElementSources;

            public ActionGroupElementCollection() : base() {
                _ElementSources = new BetterDictionary<IActionGroupElement, string>();
            }

            /// <summary>
            /// The element is inserted before its source is recorded, so inserted-event handlers
            /// cannot yet read the source through the element indexer.
            /// </summary>
            public IActionGroupElement Add(IActionGroupElement element, string source) {
                List.Add(element);
                _ElementSources[element] = source;
                return element;
            }

            /// <summary>
            /// The source entry is dropped only when one exists, so removing an element added
            /// without a recorded source does not touch the dictionary.
            /// </summary>
            public void Remove(IActionGroupElement element) {
                List.Remove(element);
                if (_ElementSources.ContainsKey(element)) {
                    _ElementSources.Remove(element);
                }
            }

            public int GetIndex(IActionGroupElement element) {
                return List.IndexOf(element);
            }

            public void SetIndex(IActionGroupElement element, int newIndex) {
                // Removes through InnerList so no removed event fires and the element stays bound
                // while it is moved; the insert after it still raises an inserted event, whose
                // binding replaces the one already there.
                InnerList.Remove(element);
                List.Insert(newIndex, element);
            }

            public bool Contains(IActionGroupElement element) {
                return List.Contains(element);
            }

            public IActionGroupElement this[int i] {
                get { return (IActionGroupElement)List[i]; }
            }

            /// <summary>
            /// Returns null for an element that has no recorded source, rather than failing.
            /// </summary>
            public string this[IActionGroupElement element] {
                get { 
                    if (_ElementSources.ContainsKey(element)) {
                        return _ElementSources[element];
                    } else {
                        return null;
                    }
                }
            }

            /// <summary>
            /// Returns a snapshot in list order, so later changes to the collection do not affect
            /// the array.
            /// </summary>
            public IActionGroupElement[] GetValues() {
                IActionGroupElement[] a = new IActionGroupElement[List.Count];
                List.CopyTo(a, 0);
                return a;
            }

            #region Events

            public event ActionGroupElementEventHandler ActionGroupElementInserted;
            public event ActionGroupElementEventHandler ActionGroupElementRemoved;
            public event EventHandler ActionGroupElementsClearing;
            public event EventHandler ActionGroupElementsCleared;

            #endregion

            #region Notifications

            /// <summary>
            /// Raised after the base hook, so handlers see the element already at index.
            /// </summary>
            protected override void OnInsertComplete(int index, object value) {
                base.OnInsertComplete(index, value);
                if (ActionGroupElementInserted != null) {
                    ActionGroupElementInserted(this, new ActionGroupElementEventArgs((IActionGroupElement)value, index));
                }
            }

            protected override void OnRemoveComplete(int index, object value) {
                base.OnRemoveComplete(index, value);
                if (ActionGroupElementRemoved != null) {
                    ActionGroupElementRemoved(this, new ActionGroupElementEventArgs((IActionGroupElement)value, index));
                }
            }

            /// <summary>
            /// Raised before base.OnClear, while the elements are still in the list. This lets the
            /// group's handler walk them and unbind each one.
            /// </summary>
            protected override void OnClear() {
                if (ActionGroupElementsClearing != null) {
                    ActionGroupElementsClearing(this, EventArgs.Empty);
                }
                base.OnClear();
            }


            protected override void OnClearComplete() {
                base.OnClearComplete();
                if (ActionGroupElementsCleared != null) {
                    ActionGroupElementsCleared(this, EventArgs.Empty);
                }
            }

            #endregion

        }

        public class ActionGroupElementEventArgs : EventArgs {

            private IActionGroupElement _ActionGroupElement;
            private int _Index;

            public ActionGroupElementEventArgs(IActionGroupElement element, int index) {
                _ActionGroupElement = element;
                _Index = index;
            }

            public IActionGroupElement Element {
                get { return _ActionGroupElement; }
            }

            public int Index {
                get { return _Index; }
            }
        }

        public delegate void ActionGroupElementEventHandler(object sender, ActionGroupElementEventArgs e);

        #endregion

        #region OnEvent

        /// <summary>
        /// Occurs when the checked action changed
        /// </summary>
        [Description("Occurs when the checked action changed")]
        public event EventHandler CheckedActionChanged;

        /// <summary>
        /// Non-action elements are ignored, so only ActionModel entries take part in tracking the
        /// checked action.
        /// </summary>
        private void Elements_ActionGroupElementInserted(object sender, ActionGroupElementEventArgs e) {
            if (e.Element is ActionModel) {
                BindToActionModel((ActionModel)e.Element);
            }
        }

        private void Elements_ActionGroupElementRemoved(object sender, ActionGroupElementEventArgs e) {
            if (e.Element is ActionModel) {
                UnbindFromActionModel((ActionModel)e.Element);
            }
        }

        /// <summary>
        /// CollectionBase.Clear does not report each removed element, so this is the only point at
        /// which actions are unbound on a clear. It runs through OnClear before the list is
        /// emptied.
        /// </summary>
        private void Elements_ActionGroupElementsClearing(object sender, EventArgs e) {
            foreach (IActionGroupElement element in Elements) {
                if (element is ActionModel) {
                    UnbindFromActionModel((ActionModel)element);
                }
            }
        }

        /// <summary>
        /// Trace with A checked and the user checking B: B raises, CheckedAction = B unchecks A,
        /// and A's own event ends here because A is not CheckedAction. Unchecking the current
        /// action by itself sets CheckedAction to null.
        /// </summary>
        private void ActionModel_CheckedChanged(object sender, EventArgs e) {
            ActionModel actionModel = sender as ActionModel;
            if (actionModel.Checked) {
                CheckedAction = actionModel;
            } else {
                if (actionModel == CheckedAction) {
                    CheckedAction = null;
                }
            }
        }

        protected virtual void OnCheckedActionChanged(EventArgs e) {
            if (CheckedActionChanged != null)
                CheckedActionChanged(this, e);
        }

        #endregion
    }
}
