using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.Perspective
{
    #region Class PerspectiveModel
    /// <summary>
    /// Using this model, you can request information about the state of a perspective,
    /// such as the number of panes and views, the currently active pane and view, 
    /// and manipulate the perspective by closing views.
    /// </summary>
    ///
    public class PerspectiveModel : PaneStripModel
    {
        //==========================================================================
        // VARIABLES
        //==========================================================================

        private Perspective _Perspective;
        /// <summary>
        /// Set only through SetPerspectiveControl; stays null until then, and CloseViews then skips
        /// the layout suspension.
        /// </summary>
        private PerspectiveControl _PerspectiveControl;
        private PaneModel _ActivePane;
        private IList<PaneModel> _AllPanes;
        /// <summary>
        /// Overrides View.PreferredPane per view: FindBestFitPane consults this map first and falls
        /// back to the view's own PreferredPane only when no entry exists.
        /// </summary>
        private IDictionary<View, Pane> _ViewPreferredPaneMap;

        /// <summary>
        /// Reentrancy guard for AdjustPaneWindowStates; setting a pane's WindowState there raises
        /// WindowStateChanged, which calls back into the same method.
        /// </summary>
        private bool _AdjustingWindowStates;

        //==========================================================================
        // EVENTS
        //==========================================================================

        /// <summary>
        /// Fired when the user clicks on a different pane.
        /// </summary>
        public event EventHandler ActivePaneChanged;

        /// <summary>
        /// Fired when the user changes either the active pane or view.
        /// </summary>
        ///
        public event EventHandler ActiveViewChanged;

        /// <summary>
        /// Fired when a view is opened.
        /// </summary>
        ///
        public event ViewModelEventHandler ViewOpened;

        /// <summary>
        /// Fired when a view is closed.
        /// </summary>
        ///
        public event ViewModelEventHandler ViewClosed;

        //==========================================================================
        // CONSTRUCTORS
        //==========================================================================

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="perspective">Perspective instance</param>
        /// <param name="orientation">The orientation of the pane strip.</param>
        public PerspectiveModel(Perspective perspective, Orientation orientation)
            : base(orientation)
        {
            _Perspective = perspective;
            _AllPanes = new List<PaneModel>();
            // A spring percentage of 1.0 lets the top-level strip take the whole available space.
            SpringPercentage = 1.0f;
            _ViewPreferredPaneMap = new Dictionary<View, Pane>();
        }

        //==========================================================================
        // PROPERTIES
        //==========================================================================

        /// <summary>
        /// The perspective instance.
        /// </summary>
        ///
        public Perspective Perspective
        {
            get { return _Perspective; }
        }

        /// <summary>
        /// The perspective control instance.
        /// </summary>
        ///
        public PerspectiveControl PerspectiveControl
        {
            get { return _PerspectiveControl; }
        }

        /// <summary>
        /// View to pane mappings.
        /// </summary>
        ///
        public IDictionary<View, Pane> ViewPreferredPaneMap
        {
            get { return _ViewPreferredPaneMap; }
        }

        /// <summary>
        /// All the <see cref="PaneModel"/> instances bound to this perspective.
        /// </summary>
        ///
        public IList<PaneModel> AllPanes
        {
            get { return _AllPanes; }
        }

        /// <summary>
        /// The currently active <see cref="PaneModel"/>. The active pane is
        /// distinguished visually by its dark blue background color. This is the pane that all menu
        /// commands effect, unless the user toggles the active view, in which
        /// case, the menu commands will apply to the active view in the active pane.
        /// </summary>
        /// <remarks>
        /// The active pane is changed when a pane is clicked, or the active view is changed.
        /// Set to null to deactivate all panes (can happen when all panes are minimized).
        /// </remarks>
        ///
        public PaneModel ActivePane
        {
            get { return _ActivePane; }

            // Setting the same pane again is a no-op and raises no events. Both ActivePaneChanged
            // and ActiveViewChanged fire on any change, because the active view is read through
            // the active pane.
            set
            {
                // If the active pane is changing to a new value...
                if (_ActivePane != value)
                {
                    // Keep track of the old active pane.
                    PaneModel prevActivePane = _ActivePane;

                    // Set the new active pane.
                    _ActivePane = value;

                    // If there was a previous active pane...
                    if (prevActivePane != null)
                    {
                        // Mark the previously active pane as inactive.
                        prevActivePane.Active = false;

                        // Remove the event handler for the active view changing.
                        prevActivePane.ActiveViewChanged -= ActivePane_ActiveViewChanged;
                    }

                    // If the new active pane is not null...
                    if (_ActivePane != null)
                    {
                        // Activating a minimized pane restores it first, so the active pane is
                        // never left minimized.
                        if (_ActivePane.WindowState == FormWindowState.Minimized)
                        {
                            _ActivePane.WindowState = FormWindowState.Normal;
                        }

                        // Make the new active pane visible.
                        _ActivePane.Visible = true;

                        // Mark the new active pane as active.
                        _ActivePane.Active = true;

                        // Set an event handler for the active view changing.
                        _ActivePane.ActiveViewChanged += ActivePane_ActiveViewChanged;
                    }

                    // Raise the ActivePaneChanged event.
                    OnActivePaneChanged(EventArgs.Empty);

                    // Raise the ActiveViewChanged event.
                    OnActiveViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// All activated ViewModelses contained by all the panes in this perspective.
        /// </summary>
        ///
        public ViewModel[] AllViews
        {
            // Returns a new array on each call, in pane order then view order; changing it does
            // not change the panes.
            get
            {
                // Create a temporary list of views.
                IList<ViewModel> viewModelList = new List<ViewModel>();

                // Iterate through all the panes...
                foreach (PaneModel paneModel in AllPanes)
                {
                    // Iterate through all the views contained by the pane...
                    foreach (ViewModel viewModel in paneModel.Views)
                    {
                        // Add each view to the list of views.
                        viewModelList.Add(viewModel);
                    }
                }

                // Create an array of views.
                ViewModel[] viewModelArray = new ViewModel[viewModelList.Count];

                // Copy the list of views into the array.
                viewModelList.CopyTo(viewModelArray, 0);

                // Assign the view array to the return temp.
                return viewModelArray;
            }
        }

        /// <summary>
        /// All document ViewModelses contained by all the panes in this perspective.
        /// </summary>
        ///
        public ViewModel[] DocumentViews
        {
            get
            {
                // Create a temporary list of views.
                IList<ViewModel> viewModelList = new List<ViewModel>();

                // Iterate through all the panes...
                foreach (PaneModel paneModel in AllPanes)
                {
                    // Iterate through all the views contained by the pane...
                    foreach (ViewModel viewModel in paneModel.Views)
                    {
                        // If the view is a document...
                        if (viewModel.View.Document)
                        {
                            // Add the document to the list of documents.
                            viewModelList.Add(viewModel);
                        }
                    }
                }

                // Create an array of views.
                ViewModel[] viewModelArray = new ViewModel[viewModelList.Count];

                // Copy the list of views into the array.
                viewModelList.CopyTo(viewModelArray, 0);

                // Assign the view array to the return temp.
                return viewModelArray;
            }
        }

        /// <summary>
        /// All modified ViewModelses contained by all the panes in this perspective.
        /// </summary>
        ///
        public ViewModel[] ModifiedViews
        {
            get
            {
                // Create a temporary list of views.
                IList<ViewModel> viewModelList = new List<ViewModel>();

                // Iterate through all the panes...
                foreach (PaneModel paneModel in AllPanes)
                {
                    // Iterate through all the views contained by the pane...
                    foreach (ViewModel viewModel in paneModel.Views)
                    {
                        // If the view has been modified...
                        if (viewModel.Modified)
                        {
                            // Add the view to the list of documents.
                            viewModelList.Add(viewModel);
                        }
                    }
                }

                // Create an array of views.
                ViewModel[] viewModelArray = new ViewModel[viewModelList.Count];

                // Copy the list of views into the array.
                viewModelList.CopyTo(viewModelArray, 0);

                // Assign the view array to the return temp.
                return viewModelArray;
            }
        }

        /// <summary>
        /// The currently active <see cref="ViewModel"/>. This is the view that
        /// most menu commands will apply to unless a menu that explicitly targets
        /// the active pane is used.
        /// </summary>
        ///
        public ViewModel ActiveView
        {
            // Null whenever no pane is active, for example after every pane has been minimized or
            // hidden.
            get
            {
                if (ActivePane != null)
                {
                    return ActivePane.ActiveView;
                }
                else
                {
                    return null;
                }
            }

            // A value not held by any pane, including null, is ignored and leaves the active pane
            // and view unchanged.
            set
            {
                // Iterate through all the panes...
                foreach (PaneModel paneModel in AllPanes)
                {
                    // Iterate through all the views contained by the pane...
                    foreach (ViewModel viewModel in paneModel.Views)
                    {
                        // If the view is the one we are looking for...
                        if (viewModel == value)
                        {
                            // Assign the view's pane to the active pane.
                            ActivePane = paneModel;

                            // Assign the view as the pane's active view.
                            ActivePane.ActiveView = viewModel;

                            // The first match wins; a view model held by two panes activates only
                            // the earlier pane in AllPanes.
                            return;
                        }
                    }
                }
            }
        }

        //==========================================================================
        // METHODS
        //==========================================================================

        /// <summary>
        /// Add a view to this perspective.
        /// </summary>
        /// <param name="viewModel">The view to add.</param>
        ///
        public void AddView(ViewModel viewModel)
        {
            // Does nothing when no panes are bound, because FindBestFitPane then returns null.
            PaneModel bestFitPaneModel = FindBestFitPane(viewModel);

            if (bestFitPaneModel != null)
            {
                bestFitPaneModel.Views.Add(viewModel);
            }
        }

        /// <summary>
        /// Find the best fit pane for the specified view model, based on the view's
        /// PreferredPane setting.
        /// </summary>
        /// <param name="viewModel">The view model to find a pane for.</param>
        /// <returns>The best fitting pane model, or null if there are no panes.</returns>
        public PaneModel FindBestFitPane(ViewModel viewModel)
        {
            // Rank distance is used as a tie-break among panes of the preferred type. For example,
            // with a preferred rank of 2 and candidate panes ranked 0, 3 and 5, the pane ranked 3
            // wins because its distance of 1 is smallest.
            Pane preferredPane = viewModel.View.PreferredPane;

            if (ViewPreferredPaneMap.ContainsKey(viewModel.View))
            {
                preferredPane = ViewPreferredPaneMap[viewModel.View];
            }

            PaneType preferredPaneType = preferredPane.PaneType;
            int preferredPaneTypeRank = preferredPane.PaneTypeRank;
            PaneModel currentBestFitPaneModel = null;

            // Starts from the first pane, so a pane of the wrong type is still returned when none
            // of the preferred type exists. Null is returned only when there are no panes at all.
            if (AllPanes.Count > 0)
            {
                currentBestFitPaneModel = AllPanes[0];
            }

            foreach (PaneModel paneModel in AllPanes)
            {
                if (paneModel.Pane.PaneType == preferredPaneType)
                {
                    // The first pane of the preferred type replaces a fallback of another type.
                    // After that, a pane replaces the current pick only when strictly closer in
                    // rank, so the earlier pane wins ties.
                    if (currentBestFitPaneModel.Pane.PaneType != preferredPaneType
                    || Math.Abs(paneModel.Pane.PaneTypeRank - preferredPaneTypeRank) < Math.Abs(currentBestFitPaneModel.Pane.PaneTypeRank - preferredPaneTypeRank))
                    {
                        currentBestFitPaneModel = paneModel;
                    }
                }
            }

            return currentBestFitPaneModel;
        }

        /// <summary>
        /// Given a View (or template view), find the corresponding ViewModel.
        /// </summary>
        /// <param name="view">The view to find.</param>
        /// <returns>If found, the corresponding ViewModel. Otherwise, null.</returns>
        ///
        public ViewModel FindView(View view)
        {
            // Matching uses View.Equals, so a template view can find an open view that compares
            // equal to it.
            if (view == null)
            {
                return null;
            }

            // Iterate through all the panes...
            foreach (PaneModel paneModel in AllPanes)
            {
                // Iterate through all the views contained by the pane...
                foreach (ViewModel viewModel in paneModel.Views)
                {
                    // If the view can be reused...
                    if (view.Equals(viewModel.View))
                    {
                        // Return the found view.
                        return viewModel;
                    }
                }
            }

            // Otherwise, return null.
            return null;
        }

        /// <summary>
        /// Given a name of the view (or template view), find the corresponding ViewModel.
        /// </summary>
        /// <param name="name">The name of the view to find.</param>
        /// <returns>If found, the corresponding ViewModel. Otherwise, null.</returns>
        ///
        public ViewModel FindView(string name)
        {
            // The comparison is an ordinal, case-sensitive name match, and the first match in pane
            // order is returned.
            if (name == null)
            {
                return null;
            }

            // Iterate through all the panes...
            foreach (PaneModel paneModel in AllPanes)
            {
                // Iterate through all the views contained by the pane...
                foreach (ViewModel viewModel in paneModel.Views)
                {
                    // If the names match...
                    if (name.Equals(viewModel.Name))
                    {
                        // Return the found view.
                        return viewModel;
                    }
                }
            }

            // Otherwise, return null.
            return null;
        }

        /// <summary>
        /// Find ViewModelses based on a View template.
        /// </summary>
        /// <param name="view">The view template to use as a search criterion.</param>
        /// <returns>ViewModelses found.</returns>
        ///
        public ViewModel[] FindViews(View view)
        {
            return FindViews(view, null);
        }

        /// <summary>
        /// Find ViewModelses based on a View template and view name.
        /// </summary>
        /// <param name="view">The View template to search for.</param>
        /// <param name="name">The name to search for.</param>
        /// <returns>ViewModelses found.</returns>
        public ViewModel[] FindViews(View view, string name)
        {
            // A null template gives null rather than an empty array; callers must check for both.
            if (view == null)
            {
                return null;
            }

            IList<ViewModel> viewModelList = new List<ViewModel>();

            // Iterate through all the panes...
            foreach (PaneModel paneModel in AllPanes)
            {
                // Iterate through all the views contained by the pane...
                foreach (ViewModel viewModel in paneModel.Views)
                {
                    // If the view can be reused...
                    if (view.Equals(viewModel.View))
                    {
                        // If the names match...
                        if (name == null || name.Equals(viewModel.Name))
                        {
                            // Add the found view.
                            viewModelList.Add(viewModel);
                        }
                    }
                }
            }

            // Create an array of views.
            ViewModel[] viewModelArray = new ViewModel[viewModelList.Count];

            // Copy the list of views into the array.
            viewModelList.CopyTo(viewModelArray, 0);

            // Assign the view array to the return temp.
            return viewModelArray;
        }

        /// <summary>
        /// Find the PaneModel that the ViewModel belongs to, in this perspective.
        /// </summary>
        /// <param name="viewModel">The ViewModel to find.</param>
        /// <returns>The PaneModel that the ViewModel was found to belong to, or null.</returns>
        ///
        public PaneModel FindViewPane(ViewModel viewModel)
        {
            // Iterate through all the panes...
            foreach (PaneModel paneModel in AllPanes)
            {
                // Iterate through all the views contained by the pane...
                foreach (ViewModel tab in paneModel.Views)
                {
                    // Compares by reference, not with Equals.
                    if (viewModel == tab)
                    {
                        return paneModel;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Attempts to close the view in this perspective, if found. 
        /// If closable, the view will be removed. Otherwise, a dialog will prompt the user
        /// to confirm the closing of the view. Will have no effect if the specified
        /// view is null.
        /// </summary>
        /// <param name="viewModel">The view to close.</param>
        ///
        public void CloseView(ViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            PaneModel paneModel = FindViewPane(viewModel);

            if (paneModel == null)
            {
                return;
            }

            paneModel.CloseView(viewModel);
        }

        /// <summary>
        /// Attempts to close the active view in this perspective, if found. 
        /// If closable, the view will be removed. Otherwise, a dialog will prompt the user
        /// to confirm the closing of the view. Will have no effect if there is no
        /// active view.
        /// </summary>
        ///
        public void CloseActiveView()
        {
            CloseView(ActiveView);
        }

        /// <summary>
        /// Close (or prompt to close) a list of specified views.
        /// </summary>
        /// <param name="viewModelList">The view to close.</param>
        ///
        public void CloseViews(IList<ViewModel> viewModelList)
        {
            // Views are grouped by owning pane so each pane gets one CloseViews call. Views not
            // found in any pane are dropped silently.
            if (viewModelList == null || viewModelList.Count == 0)
            {
                return;
            }

            IDictionary<PaneModel, IList<ViewModel>> paneModelToViewModelListMap = new Dictionary<PaneModel, IList<ViewModel>>();

            foreach (ViewModel viewModel in viewModelList)
            {
                PaneModel paneModel = FindViewPane(viewModel);

                if (paneModel != null)
                {
                    IList<ViewModel> viewModelList2 = null;

                    if (paneModelToViewModelListMap.ContainsKey(paneModel))
                    {
                        viewModelList2 = paneModelToViewModelListMap[paneModel];
                    }
                    else
                    {
                        viewModelList2 = new List<ViewModel>();
                        paneModelToViewModelListMap[paneModel] = viewModelList2;
                    }

                    viewModelList2.Add(viewModel);
                }
            }

            // Layout is suspended across all panes so closing many views relayouts once. The
            // finally block makes sure it is always resumed, even if a pane throws.
            if (PerspectiveControl != null)
            {
                PerspectiveControl.SuspendLayout();
            }

            try
            {
                foreach (PaneModel paneModel in paneModelToViewModelListMap.Keys)
                {
                    paneModel.CloseViews(paneModelToViewModelListMap[paneModel]);
                }
            }
            finally
            {
                if (PerspectiveControl != null)
                {
                    PerspectiveControl.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Register the pane model.
        /// </summary>
        /// <param name="paneModel">The pane model to register.</param>
        ///
        public void BindToPaneModel(PaneModel paneModel)
        {
            // The pane is added before any event hookup, so handlers triggered by the activation
            // below already see it in AllPanes.
            AllPanes.Add(paneModel);

            // Associate this perspective model with the pane model.
            //
            paneModel.PerspectiveModel = this;

            // Register for events.
            //
            paneModel.VisibleChanged += PaneModel_VisibleChanged;
            paneModel.WindowStateChanged += PaneModel_WindowStateChanged;
            paneModel.ActiveChanged += PaneModel_ActiveChanged;
            paneModel.Views.ViewModelInserted += PaneModel_ViewModelInserted;
            paneModel.Views.ViewModelRemoved += PaneModel_ViewModelRemoved;

            // Check to see if the pane is set to be active and show it if it is.
            //
            if (paneModel.Active)
            {
                // A pane that arrives already active becomes the active pane, and the previous
                // active pane is deactivated.
                ActivePane = paneModel;
            }
        }

        #region Event Raising
        protected virtual void OnActivePaneChanged(EventArgs e)
        {
            if (ActivePaneChanged != null)
                ActivePaneChanged(this, e);
        }

        protected virtual void OnActiveViewChanged(EventArgs e)
        {
            if (ActiveViewChanged != null)
                ActiveViewChanged(this, e);
        }

        protected virtual void OnViewOpened(ViewModelEventArgs e)
        {
            if (ViewOpened != null)
                ViewOpened(this, e);
        }

        protected virtual void OnViewClosed(ViewModelEventArgs e)
        {
            if (ViewClosed != null)
                ViewClosed(this, e);
        }
        #endregion

        internal void SetPerspectiveControl(PerspectiveControl perspectiveControl)
        {
            _PerspectiveControl = perspectiveControl;
        }

        /// <summary>
        /// Keeps panes consistent. Maximizing one pane minimizes all others, and restoring one to
        /// Normal restores all others. Minimizing a pane leaves the others alone.
        /// </summary>
        internal void AdjustPaneWindowStates(PaneModel senderPaneModel)
        {
            if (_AdjustingWindowStates == false)
            {
                _AdjustingWindowStates = true;
            }
            else
            {
                return;
            }

            // The state is read once up front, because the loop below changes other panes and
            // reentry is blocked by the guard.
            FormWindowState senderWindowState = senderPaneModel.WindowState;

            // If the active pane is going to be minimized in this method content, unset it being the active pane.
            //
            if (senderPaneModel == ActivePane
            && senderWindowState == FormWindowState.Minimized)
            {
                // Clearing the active pane before minimizing matters, since the ActivePane setter
                // would otherwise restore a minimized pane to Normal.
                ActivePane = null;
            }

            if (senderWindowState != FormWindowState.Minimized)
            {
                foreach (PaneModel paneModel in AllPanes)
                {
                    if (paneModel != senderPaneModel)
                    {
                        if (senderWindowState == FormWindowState.Maximized)
                        {
                            paneModel.WindowState = FormWindowState.Minimized;
                        }
                        else if (senderWindowState == FormWindowState.Normal)
                        {
                            paneModel.WindowState = FormWindowState.Normal;
                        }
                    }
                }
            }

            // The flag is not reset if a pane setter throws, which would block every later
            // adjustment.
            _AdjustingWindowStates = false;
        }

        #region Event Handling Methods
        private void PaneModel_VisibleChanged(object sender, EventArgs e)
        {
            PaneModel senderPaneModel = sender as PaneModel;

            // If the active pane is changed to invisible in this method, unset it being the active pane.
            //
            if (senderPaneModel == ActivePane && !senderPaneModel.Visible)
            {
                ActivePane = null;
            }
        }

        private void PaneModel_WindowStateChanged(object sender, EventArgs e)
        {
            AdjustPaneWindowStates(sender as PaneModel);
        }

        /// <summary>
        /// Keeps ActivePane in step when a pane's Active flag is changed directly. The ActivePane
        /// setter re-entering here with the same value is a no-op.
        /// </summary>
        private void PaneModel_ActiveChanged(object sender, EventArgs e)
        {
            PaneModel senderPaneModel = sender as PaneModel;

            // If the pane is changed to be active, make it the active pane.
            //
            if (senderPaneModel.Active)
            {
                ActivePane = senderPaneModel;
            }
            else if (senderPaneModel == ActivePane)
            {
                ActivePane = null;
            }
        }
        #endregion

        /// <summary>
        /// Forwards view changes only from the current active pane; the handler is moved whenever
        /// ActivePane changes.
        /// </summary>
        private void ActivePane_ActiveViewChanged(object sender, EventArgs e)
        {
            // Raise the ActiveViewChanged event.
            OnActiveViewChanged(EventArgs.Empty);
        }

        private void PaneModel_ViewModelInserted(object sender, ViewModelEventArgs e)
        {
            OnViewOpened(e);
        }

        private void PaneModel_ViewModelRemoved(object sender, ViewModelEventArgs e)
        {
            OnViewClosed(e);
        }
    }
    #endregion
}
