/*
 * A details-view ListView that keeps a master list of columns in AllColumns, of which only those
 * in Columns are shown. A right click on the header pops up a menu for toggling column visibility,
 * caught by a NativeWindow attached to the native header handle. Every window message is wrapped
 * in a Begin/EndSelection pair, so the selection-change notifications raised while handling one
 * message collapse into a single SelectedIndexChanged. Drag-over scrolls the list near its edges,
 * and when MultiCheck is off at most one item is checked.
 */
namespace Cytera.Mesa.Gui.Controls {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using Cytera.Mesa.Collections;
    using Cytera.Mesa.Gui.Util;

    public class BetterListView : ListView {

        /// <summary>
        /// The header menu is created here and filled in only when it pops up, from the columns
        /// present at that moment.
        /// </summary>
        public BetterListView()
            : base() {
            _AllColumns = new BetterList<ColumnHeader>();
            _HeaderControlContextMenu = new ContextMenu();
            _HeaderControlContextMenu.Popup += HeaderControlContextMenu_Popup;

            View = View.Details;
            FullRowSelect = true;
            AllowColumnReorder = true;
            MultiSelect = true;
            MultiCheck = true;
            HideSelection = false;
            Sorting = SortOrder.None;
            HeaderStyle = ColumnHeaderStyle.Clickable;
            Margin = Padding.Empty;
            BorderStyle = BorderStyle.None;
            DoubleBuffered = true;
        }

        private bool _ReadOnly;
        /// <summary>
        /// Gets or sets whether no changes can be made to the list
        /// </summary>
        [Browsable(false)]
        public bool ReadOnly {
            get { return _ReadOnly; }
            set {
                if (_ReadOnly != value) {
                    _ReadOnly = value;
                    OnReadOnlyChanged(EventArgs.Empty);
                }
            }
        }

        private bool _MultiCheck;
        /// <summary>
        /// Gets or sets whether multiple items can be checked
        /// </summary>
        [Browsable(false)]
        public bool MultiCheck {
            get { return _MultiCheck; }
            set { _MultiCheck = value; }
        }

        /// <summary>
        /// Filled by callers. Columns must also appear here to be listed in the header menu or
        /// found by GetColumn.
        /// </summary>
        private BetterList<ColumnHeader> _AllColumns;
        /// <summary>
        /// Gets all columns, including columns that are not displayed
        /// </summary>
        [Browsable(false)]
        public IList<ColumnHeader> AllColumns {
            get { return _AllColumns; }
        }

        /// <summary>
        /// Gets all columns that are not displayed
        /// </summary>
        [Browsable(false)]
        public IList<ColumnHeader> HiddenColumns {
            // Computed fresh on each read by checking every entry of AllColumns against Columns.
            get {
                List<ColumnHeader> hiddenColumns = new List<ColumnHeader>(AllColumns.Count);
                foreach (ColumnHeader column in AllColumns) {
                    if (!Columns.Contains(column)) {
                        hiddenColumns.Add(column);
                    }
                }
                return hiddenColumns;
            }
        }

        #region GetColumn, SetColumnVisiblility

        internal ContextMenu HeaderControlContextMenu {
            get { return _HeaderControlContextMenu; }
        }

        /// <summary>
        /// Gets the column for the specified name
        /// </summary>
        /// <param name="name">[Optional] Identifier</param>
        public virtual ColumnHeader GetColumn(string name) {
            // The name is matched exactly and case-sensitively, and the first match in AllColumns
            // order wins. A null name returns null.
            if (name == null)
                return null;

            foreach (ColumnHeader column in AllColumns) {
                if (name.Equals(column.Name)) {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Showing a column that is already visible does nothing. Hiding always calls Remove and
        /// raises ColumnVisiblilityChanged, even when the column was already hidden. Shown columns
        /// are appended at the end of Columns.
        /// </summary>
        public virtual void SetColumnVisiblility(ColumnHeader columnHeader, bool visible) {
            if (visible && !Columns.Contains(columnHeader)) {
                Columns.Add(columnHeader);
                OnColumnVisiblilityChanged(EventArgs.Empty);
            } else if (!visible) {
                Columns.Remove(columnHeader);
                OnColumnVisiblilityChanged(EventArgs.Empty);
            }
        }

        public virtual bool GetColumnVisiblility(ColumnHeader columnHeader) {
            return Columns.Contains(columnHeader);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the read-only state is changed
        /// </summary>
        [Description("Occurs when the read-only state is changed")]
        public event EventHandler ReadOnlyChanged;
        /// <summary>
        /// Occurs when the visiblility of the column is changed
        /// </summary>
        [Description("Occurs when the visiblility of the column is changed")]
        public event EventHandler ColumnVisiblilityChanged;

        #endregion

        #region Implementation

        #region Select-related Methods

        public bool AnyItemsSelected() {
            return SelectedItems.Count > 0;
        }

        public bool OneItemSelected() {
            return SelectedItems.Count == 1;
        }

        #endregion

        #region WndProc Macros

        /// <summary>
        /// Nesting depth of Begin/EndSelection, and whether a selection change was held back while
        /// the depth was above zero.
        /// </summary>
        private int _SelectedIndexChangedSuspendedCount;
        private bool _SelectedIndexChangedWhileSuspended;

        public void BeginSelection() {
            _SelectedIndexChangedSuspendedCount++;
        }

        /// <summary>
        /// The depth never goes below zero. Example: two BeginSelection calls followed by two
        /// EndSelection calls raise one SelectedIndexChanged, and only after the second End, if any
        /// change arrived in between.
        /// </summary>
        public void EndSelection() {
            if (_SelectedIndexChangedSuspendedCount > 0) {
                _SelectedIndexChangedSuspendedCount--;
            }
            if (_SelectedIndexChangedSuspendedCount == 0 && _SelectedIndexChangedWhileSuspended) {
                _SelectedIndexChangedWhileSuspended = false;
                OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The finally block makes sure the depth is restored even if message handling throws, so
        /// notifications do not stay held back.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m) {
            BeginSelection();
            try {
                base.WndProc(ref m);
            } finally {
                EndSelection();
            }
        }

        #endregion

        /// <summary>
        /// While suspended, only the flag is set, so any number of changes become one event when
        /// the last EndSelection runs.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e) {
            if (_SelectedIndexChangedSuspendedCount > 0) {
                _SelectedIndexChangedWhileSuspended = true;
            } else {
                base.OnSelectedIndexChanged(e);
            }
        }

        /// <summary>
        /// Only details view with an allowed drop effect is handled. Over an item, EnsureVisible
        /// scrolls a partly visible edge row into view.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e) {
            base.OnDragOver(e);
            if (e.Effect == DragDropEffects.None || View != View.Details) {
                return;
            }
            // DragEventArgs carries screen coordinates, so they are converted to client
            // coordinates before hit-testing.
            Point clientLocation = PointToClient(new Point(e.X, e.Y));
            var itemAt = GetItemAt(clientLocation.X, clientLocation.Y);
            if (itemAt != null) {
                itemAt.EnsureVisible();
                return;
            }
            var topItem = TopItem;
            ListViewItem topItemAfterScroll = null;
            if (topItem != null) {
                // With no item under the cursor, the point one row height above is tested, using
                // the top item's height as the row height. Example: with 17-pixel rows and the
                // cursor just past the last visible row, the row above it is found and made
                // visible.
                var itemAtFromTopItem = GetItemAt(clientLocation.X, clientLocation.Y - TopItem.Bounds.Height);
                if (itemAtFromTopItem != null) {
                    itemAtFromTopItem.EnsureVisible();
                    topItemAfterScroll = TopItem;
                    //If the scroll didn't work, then user is at the last item on
                    //the screen. Thus, scroll down 1 additional item if possible
                    if (topItemAfterScroll == topItem) {
                        int indexOfLastItem = itemAtFromTopItem.Index + 1;
                        if (indexOfLastItem < Items.Count) {
                            itemAtFromTopItem = Items[indexOfLastItem];
                            if (itemAtFromTopItem != null) {
                                itemAtFromTopItem.EnsureVisible();
                            }
                        }
                    }
                }
            }
        }

        #region ContextMenu Support

        private ContextMenu _LastContextMenu;
        /// <summary>
        /// This listens for the ContextMenu to popup and updates the selected
        /// index which works around a bug in WinForms.
        /// </summary>
        protected override void OnContextMenuChanged(EventArgs e) {
            base.OnContextMenuChanged(e);
            if (_LastContextMenu != null)
                _LastContextMenu.Popup -= ContextMenu_Popup;

            // The handler is moved from the previous menu to the new one, so a replaced menu no
            // longer raises selection events.
            _LastContextMenu = ContextMenu;
            if (ContextMenu != null)
                ContextMenu.Popup += ContextMenu_Popup;
        }

        /// <summary>
        /// Calls the base method directly, bypassing the suspension count, so the event fires even
        /// while selection changes are being held back.
        /// </summary>
        private void ContextMenu_Popup(Object sender, EventArgs e) {
            base.OnSelectedIndexChanged(e);
        }
        #endregion

        #region HeaderControlContextMenu Support

        private ContextMenu _HeaderControlContextMenu;

        /// <summary>
        /// The items are rebuilt on every popup, so they always match AllColumns and the current
        /// visibility. Old items are discarded by Clear.
        /// </summary>
        private void HeaderControlContextMenu_Popup(object sender, EventArgs e) {
            _HeaderControlContextMenu.MenuItems.Clear();
            for (int i = 0; i < AllColumns.Count; i++) {
                ColumnHeader column = AllColumns[i];
                MenuItem mi = new MenuItem(column.Text);
                mi.Tag = column;
                _HeaderControlContextMenu.MenuItems.Add(mi);
                mi.Click += HeaderControlContextMenuItem_Click;
                if (Columns.Contains(column)) {
                    mi.Checked = true;
                }
                // Disallow right-clicking it 'off'
                mi.Enabled = (i != 0);
            }
        }

        /// <summary>
        /// Clicking a checked item (a visible column) hides it, and clicking an unchecked one shows
        /// it.
        /// </summary>
        private void HeaderControlContextMenuItem_Click(object sender, EventArgs e) {
            MenuItem mi = (MenuItem)sender;
            ColumnHeader column = (ColumnHeader)mi.Tag;
            SetColumnVisiblility(column, !mi.Checked);
        }
        #endregion

        #region HeaderControl Support

        /// <summary>
        /// Subclasses the native header window, so its messages reach this WndProc before default
        /// processing.
        /// </summary>
        internal class HeaderControl : NativeWindow {
            private BetterListView _ListView;

            public HeaderControl(BetterListView listView) {
                _ListView = listView;

                // Get Hwnd to ListView's header control.
                IntPtr hHeaderControl = Win32.SendMessage(_ListView.Handle, Win32.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
                // LVM_GETHEADER returns the handle of the header owned by the list view, and
                // AssignHandle routes that header's messages here.
                AssignHandle(hHeaderControl);
            }

            /// <summary>
            /// The menu is shown only when AllColumns has entries. The message is still passed on
            /// afterwards, so the header's own right-click handling also runs.
            /// </summary>
            protected override void WndProc(ref Message m) {
                if (_ListView.AllColumns.Count > 0) {
                    Win32.WM wm = (Win32.WM)m.Msg;
                    switch (wm) {
                        case Win32.WM.WM_RBUTTONDOWN:
                            ContextMenu cm = _ListView.HeaderControlContextMenu;
                            cm.Show(_ListView, _ListView.PointToClient(Cursor.Position));
                            break;
                    }
                }
                base.WndProc(ref m);
            }
        }

        #endregion

        #region Dispose Method
        /// <summary>
        /// The header window is detached from its native handle, and the popup handler is removed
        /// from the current context menu before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (_HeaderControl != null) {
                    _HeaderControl.ReleaseHandle();
                }
                _HeaderControlContextMenu.Dispose();
                if (ContextMenu != null) {
                    ContextMenu.Popup -= ContextMenu_Popup;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        HeaderControl _HeaderControl;
        /// <summary>
        /// A new HeaderControl is attached each time the handle is created, because a recreated
        /// list view gets a new header handle.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            _HeaderControl = new HeaderControl(this);
            base.OnHandleCreated(e);
        }

        #region OnEvent

        protected virtual void OnReadOnlyChanged(EventArgs e) {
            ReadOnlyChanged?.Invoke(this, e);
        }
        protected virtual void OnColumnVisiblilityChanged(EventArgs e) {
            ColumnVisiblilityChanged?.Invoke(this, e);
        }

        #endregion

        /// <summary>
        /// With MultiCheck off, checking one item unchecks every other checked item. Each of those
        /// unchecks re-enters this method with Checked false, so the loop does not recurse further.
        /// The base call comes last, so ItemChecked subscribers see the single-check state already
        /// applied.
        /// </summary>
        protected override void OnItemChecked(ItemCheckedEventArgs e) {
            if (!MultiCheck) {
                if (e.Item.Checked) {
                    try {
                        foreach (ListViewItem listViewItem in CheckedItems) {
                            if (listViewItem != e.Item) {
                                listViewItem.Checked = false;
                            }
                        }
                    } catch (ArgumentOutOfRangeException) { /*no-op: already removed*/}
                }
            }
            base.OnItemChecked(e);
        }
        #endregion
    }
}
