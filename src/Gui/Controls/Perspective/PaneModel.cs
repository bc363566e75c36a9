/*
 * Models one pane of a perspective: the view models it holds, which of them is active, and its
 * visibility, window state, active flag and spring percentage, each raising a change event only
 * when its value changes. The nested ViewModelCollection reports inserts, removals and clears, and
 * the pane answers by wiring or unwiring each view's ActiveChanged and Disposed events and
 * recomputing visibility. View activity and ActiveView are kept in step in both directions. The
 * pane's control is handed in through SetCreatedPaneControl, and the close operations use it, when
 * present, to suspend layout while views are removed.
 */
using System;
using System.Collections.Generic;


namespace Cytera.Mesa.Gui.Controls.Perspective {
    public class PaneModel : IPaneStripElement {
        //--=== EVENTS ===--
        public event EventHandler VisibleChanged;
        public event EventHandler WindowStateChanged;
        public event EventHandler SpringPercentageChanged;
        public event EventHandler ActiveChanged;
        /// <summary>
        /// The custom accessors control handler order. Any earlier registration of the same
        /// delegate is removed first, so it is never listed twice, and handlers whose target is a
        /// PaneControl go to the front of the invocation list so the control reacts before other
        /// subscribers; all others are appended.
        /// </summary>
        public event EventHandler ActiveViewChanged {
            add {
                _ActiveViewChangedEventHandler -= value;
                if (value.Target is PaneControl) {
                    _ActiveViewChangedEventHandler = (EventHandler)Delegate.Combine(value, _ActiveViewChangedEventHandler);
                } else {
                    _ActiveViewChangedEventHandler += value;
                }
            }
            remove {
                _ActiveViewChangedEventHandler -= value;
            }
        }
        public event EventHandler PaneControlCreated;

        //--=== FIELDS ===--
        private ViewModelCollection _Views;
        private Pane _Pane;
        private PaneControl _PaneControl;
        private PerspectiveModel _PerspectiveModel;
        private bool _Visible;
        private System.Windows.Forms.FormWindowState _WindowState;
        private bool _Active;
        private float _SpringPercentage;
        private ViewModel _ActiveView;
        /// <summary>
        /// When true, UpdateVisibleState derives Visible from the view count and pane type.
        /// </summary>
        private bool _AutoVisible;

        //--- Handler fields ---
        EventHandler _ActiveViewChangedEventHandler;

        //--=== CONSTRUCTORS ===--
        public PaneModel(Pane pane) {
            _Pane = pane;
            _Views = new ViewModelCollection(this);
            _Visible = false;
            _WindowState = System.Windows.Forms.FormWindowState.Normal;
            _Active = false;
            _SpringPercentage = 0f;
            // Set through the property, not the field, so the initial Visible is computed at once:
            // false for an empty pane, true for a Document pane. _Views and _Pane must already be
            // assigned, since that computation reads them.
            AutoVisible = true;

            // The pane subscribes to its own collection, so views added or removed through Views
            // by any caller are wired up and reflected in visibility.
            _Views.ViewModelInserted += new ViewModelEventHandler(Views_ViewModelInserted);
            _Views.ViewModelRemoved += new ViewModelEventHandler(Views_ViewModelRemoved);
            _Views.ViewModelsClearing += new EventHandler(Views_ViewModelsClearing);
        }

        //--=== PROPERTIES ===--
        public ViewModelCollection Views {
            get {
                return _Views;
            }
        }

        public Pane Pane {
            get {
                return _Pane;
            }
        }

        public PaneControl PaneControl {
            get {
                return _PaneControl;
            }
        }

        public PerspectiveModel PerspectiveModel {
            get {
                return _PerspectiveModel;
            }
            set {
                _PerspectiveModel = value;
            }
        }

        public bool Visible {
            get {
                return _Visible;
            }
            set {
                // While AutoVisible is on, the next UpdateVisibleState call overwrites a value set
                // here.
                if (_Visible != value) {
                    _Visible = value;
                    OnVisibleChanged(EventArgs.Empty);
                }
            }
        }

        public bool AutoVisible {
            get {
                return _AutoVisible;
            }
            set {
                // Turning it on recomputes Visible at once; turning it off keeps the current
                // Visible value.
                _AutoVisible = value;
                UpdateVisibleState();
            }
        }

        public System.Windows.Forms.FormWindowState WindowState {
            get {
                return _WindowState;
            }
            set {
                if (_WindowState != value) {
                    _WindowState = value;
                    // Visibility is recomputed before listeners hear of the new state.
                    UpdateVisibleState();
                    OnWindowStateChanged(EventArgs.Empty);
                }
            }
        }

        public float SpringPercentage {
            get {
                return _SpringPercentage;
            }
            set {
                if (_SpringPercentage != value) {
                    _SpringPercentage = value;
                    OnSpringPercentageChanged(EventArgs.Empty);
                }
            }
        }

        public bool Active {
            get {
                return _Active;
            }
            set {
                if (_Active != value) {
                    _Active = value;
                    OnActiveChanged(EventArgs.Empty);
                }
            }
        }

        public ViewModel ActiveView {
            get {
                return _ActiveView;
            }
            set {
                // The field is assigned before any view's Active flag changes. If a flag change
                // raises that view's ActiveChanged, ViewModel_ActiveChanged finds the new
                // ActiveView already in place, so the equality check stops recursion and the old
                // view's deactivation does not clear the new one.
                if (_ActiveView != value) {
                    ViewModel oldValue = _ActiveView;
                    _ActiveView = value;

                    if (oldValue != null) {
                        oldValue.Active = false;
                    }

                    if (_ActiveView != null) {
                        _ActiveView.Active = true;
                    }

                    OnActiveViewChanged(EventArgs.Empty);
                }
            }
        }

        //--=== METHODS ===--
        public void CloseView(ViewModel viewModel) {
            // Null is ignored, which lets CloseActiveView run when no view is active. The view is
            // removed before Dispose, so the removal handler has already detached the Disposed
            // subscription.
            if (viewModel == null) {
                return;
            }
            viewModel.Close();
            Views.Remove(viewModel);
            viewModel.Dispose();
        }
        
        public void CloseActiveView() {
            CloseView(ActiveView);
        }
        
        public void CloseViews(IList<ViewModel> viewModelList) {
            if (viewModelList == null) {
                return;
            }

            // Layout and view activation are suspended while several views go away, and the
            // finally block resumes them even if closing one view throws.
            if (PaneControl != null) {
                PaneControl.SuspendLayout();
                PaneControl.SuspendViewControlActivation();
            }
            try {
                foreach (ViewModel viewModel in viewModelList) {
                    CloseView(viewModel);
                }
            } finally {
                if (PaneControl != null) {
                    PaneControl.ResumeViewControlActivation();
                    PaneControl.ResumeLayout();
                }
            }
        }

        public void CloseAllViews() {
            // Copying first matters: CloseView removes each view from Views, and changing a
            // collection while enumerating it makes the enumerator throw.
            List<ViewModel> viewModelList = new List<ViewModel>();
            foreach (ViewModel viewModel in Views) {
                viewModelList.Add(viewModel);
            }
            CloseViews(viewModelList);
        }

        //--- On... methods ---
        protected virtual void OnVisibleChanged(EventArgs e) {
            if (VisibleChanged != null) {
                VisibleChanged(this, e);
            }
        }

        protected virtual void OnWindowStateChanged(EventArgs e) {
            if (WindowStateChanged != null) {
                WindowStateChanged(this, e);
            }
        }

        protected virtual void OnSpringPercentageChanged(EventArgs e) {
            if (SpringPercentageChanged != null) {
                SpringPercentageChanged(this, e);
            }
        }

        protected virtual void OnActiveChanged(EventArgs e) {
            if (ActiveChanged != null) {
                ActiveChanged(this, e);
            }
        }

        /// <summary>
        /// Raises through the backing delegate kept by the custom accessors, so PaneControl
        /// handlers run first.
        /// </summary>
        protected virtual void OnActiveViewChanged(EventArgs e) {
            if (_ActiveViewChangedEventHandler != null) {
                _ActiveViewChangedEventHandler(this, e);
            }
        }

        protected virtual void ViewModelAdded(ViewModel viewModel) {
            // Each inserted view is hooked so its activation and disposal update this pane;
            // ViewModelRemoved undoes these same steps.
            viewModel.ActiveChanged += new EventHandler(ViewModel_ActiveChanged);
            viewModel.Disposed += new EventHandler(ViewModel_Disposed);
            viewModel.PaneModel = this;
            UpdateVisibleState();
            // A minimized pane that receives a view is restored to Normal; the count test holds
            // whenever this runs after an insert.
            if (Views.Count > 0 && WindowState == System.Windows.Forms.FormWindowState.Minimized) {
                WindowState = System.Windows.Forms.FormWindowState.Normal;
            }
        }

        protected virtual void ViewModelRemoved(ViewModel viewModel) {
            viewModel.ActiveChanged -= new EventHandler(ViewModel_ActiveChanged);
            viewModel.Disposed -= new EventHandler(ViewModel_Disposed);
            viewModel.PaneModel = null;
            UpdateVisibleState();
        }

        protected virtual void OnPaneControlCreated(EventArgs e) {
            if (PaneControlCreated != null) {
                PaneControlCreated(this, e);
            }
        }

        /// <summary>
        /// The field is set before PaneControlCreated fires, so handlers can already read
        /// PaneControl.
        /// </summary>
        internal void SetCreatedPaneControl(PaneControl paneControl) {
            _PaneControl = paneControl;
            OnPaneControlCreated(EventArgs.Empty);
        }

        //--=== PRIVATE METHODS ===--
        private void UpdateVisibleState() {
            if (AutoVisible) {
                // Document panes stay visible even when empty; other panes show only with at least
                // one view, so a tool pane losing its last view becomes invisible.
                bool view = Views.Count > 0 || (_Pane.PaneType == PaneType.Document);
                // An empty pane cannot stay maximized. Going back to Normal re-enters this method
                // through the WindowState setter, which then finds nothing more to change.
                if (Views.Count == 0 && WindowState == System.Windows.Forms.FormWindowState.Maximized) {
                    WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
                Visible = view;
            }
        }

        //--- _Views event handlers ---
        private void Views_ViewModelInserted(object sender, ViewModelEventArgs e) {
            ViewModelAdded(e.ViewModel);
        }

        private void Views_ViewModelRemoved(object sender, ViewModelEventArgs e) {
            ViewModelRemoved(e.ViewModel);
        }

        private void Views_ViewModelsClearing(object sender, EventArgs e) {
            // Runs from OnClear, before the list is emptied, because CollectionBase.Clear raises
            // no per-item removal; this is where cleared views are unhooked.
            foreach (ViewModel viewModel in Views) {
                ViewModelRemoved(viewModel);
            }
        }

        //--- ViewModel event handlers ---
        private void ViewModel_ActiveChanged(object sender, EventArgs e) {
            ViewModel viewModel = sender as ViewModel;
            // A view becoming active takes over ActiveView; a view going inactive clears it only
            // if it is still the active one, so a deactivation arriving after another view took
            // over changes nothing.
            if (viewModel.Active) {
                ActiveView = viewModel;
            } else if (viewModel == ActiveView) {
                ActiveView = null;
            }
        }

        private void ViewModel_Disposed(object sender, EventArgs e) {
            ViewModel viewModel = sender as ViewModel;
            // A view disposed without CloseView is dropped from the pane here; Remove ignores
            // views no longer present.
            Views.Remove(viewModel);
        }


        /// <summary>
        /// Typed list of view models over CollectionBase whose completion hooks raise the events
        /// the owning pane listens to.
        /// </summary>
        public class ViewModelCollection : System.Collections.CollectionBase {
            //--- EVENTS ---
            public event ViewModelEventHandler ViewModelInserted;
            public event ViewModelEventHandler ViewModelRemoved;
            public event System.EventHandler ViewModelsClearing;
            public event System.EventHandler ViewModelsCleared;

            //--- FIELDS ---
            private PaneModel _PaneModel;

            //--- CONSTRUCTORS ---
            internal ViewModelCollection(PaneModel paneModel) {
                _PaneModel = paneModel;
            }

            //--- PROPERTIES ---
            public PaneModel PaneModel {
                get {
                    return _PaneModel;
                }
            }

            //--- METHODS ---
            public ViewModel Add(ViewModel view) {
                List.Add(view);
                return view;
            }

            public void Remove(ViewModel view) {
                // CollectionBase.Remove throws ArgumentException for an item not in the list, so
                // absent views are skipped instead.
                if (List.Contains(view)) {
                    List.Remove(view);
                }
            }

            public bool Contains(ViewModel view) {
                return List.Contains(view);
            }

            public ViewModel this[int i] {
                get {
                    return (ViewModel)List[i];
                }
            }

            public ViewModel[] GetValues() {
                // Returns a snapshot array that later changes to the collection do not affect.
                ViewModel[] viewArray = new ViewModel[List.Count];
                List.CopyTo(viewArray, 0);
                return viewArray;
            }

            //--- OVERRIDDEN METHODS FOR COLLECTIONBASE ---
            protected override void OnInsertComplete(int index, object value) {
                base.OnInsertComplete(index, value);
                ViewModel viewModel = (ViewModel)value;
                if (ViewModelInserted != null) {
                    ViewModelInserted(this, new ViewModelEventArgs(viewModel, index));
                }
                // A view already active when added becomes the pane's ActiveView, after listeners
                // have wired it up.
                if (viewModel.Active) {
                    _PaneModel.ActiveView = viewModel;
                }
            }

            protected override void OnRemoveComplete(int index, object value) {
                base.OnRemoveComplete(index, value);
                ViewModel viewModel = (ViewModel)value;
                if (ViewModelRemoved != null) {
                    ViewModelRemoved(this, new ViewModelEventArgs(viewModel, index));
                }
                // Removing the active view leaves the pane with no active view; no other view is
                // chosen.
                if (viewModel == _PaneModel.ActiveView) {
                    _PaneModel.ActiveView = null;
                }
            }

            protected override void OnClear() {
                if (ViewModelsClearing != null) {
                    ViewModelsClearing(this, EventArgs.Empty);
                }
                base.OnClear();
            }

            protected override void OnClearComplete() {
                base.OnClearComplete();
                if (ViewModelsCleared != null) {
                    ViewModelsCleared(this, EventArgs.Empty);
                }
                // Clear bypasses OnRemoveComplete, so the active view and visibility are reset
                // here instead.
                _PaneModel.ActiveView = null;
                _PaneModel.UpdateVisibleState();
            }

        } // End class ViewModelCollection

    }
}
