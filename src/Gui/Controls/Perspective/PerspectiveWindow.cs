/*
 * Hosts a PerspectiveControl in a top-level window and tracks which perspective, pane and view are
 * active. Changes come from the control's PerspectiveModelChanged event and the perspective
 * model's pane and view events, and go into the private Set methods. Those methods cache the
 * references, move event subscriptions, refresh the title, main menu and status bar, and re-raise
 * the window's own change events. Keyboard shortcuts cycle focus between visible panes and switch
 * the active pane between normal and maximized. Static members find and update every open window
 * of this type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Util;
using static Cytera.Mesa.Gui.Util.Win32;

namespace Cytera.Mesa.Gui.Controls.Perspective {
	public class PerspectiveWindow : WindowForm {
		private PerspectiveModel _ActivePerspectiveModel;
		private PaneModel _ActivePaneModel;
		private ViewModel _ActiveViewModel;

		private BetterMenuItem _ActiveViewMenu;
		private int _ActiveViewMenuIndex;


		/// <summary>
		/// Builds a new list on each read from Application.OpenForms, in open-form order, so the
		/// result is a snapshot that does not include forms opened later.
		/// </summary>
		public static IEnumerable<PerspectiveWindow> PerspectiveWindows {
			get {
				FormCollection formCollection = Application.OpenForms;
				List<PerspectiveWindow> perspectiveWindows = new List<PerspectiveWindow>();
				foreach (Form form in formCollection) {
					PerspectiveWindow perspectiveWindow = form as PerspectiveWindow;
					if (perspectiveWindow != null) {
						perspectiveWindows.Add(perspectiveWindow);
					}
				}
				return perspectiveWindows;
			}
		}

		/// <summary>
		/// Null when no perspective window is open; otherwise the first one in open-form order.
		/// </summary>
		public static PerspectiveWindow First {
			get {
				foreach (PerspectiveWindow perspectiveWindow in PerspectiveWindows) {
					return perspectiveWindow;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Updates the named label in every open perspective window; windows that have no label of
		/// that name are skipped.
		/// </summary>
		public static void UpdateStatusBarLabelControl(string labelName, string labelText, Image labelImage, string toolTipText) {
			IEnumerable<PerspectiveWindow> perspectiveWindows = PerspectiveWindows;
			foreach (PerspectiveWindow perspectiveWindow in perspectiveWindows) {
				LabelControl labelControl = perspectiveWindow.GetStatusBarLabelControl(labelName);
				if (labelControl != null) {
					labelControl.Text = labelText;
					labelControl.Image = labelImage;
					labelControl.ToolTipText = toolTipText;
				}
			}
		}

		/// <summary>
		/// A minimized window is restored to Normal before it is brought forward, while a maximized
		/// one keeps its state.
		/// </summary>
		public static PerspectiveWindow ActivateFirst() {
			PerspectiveWindow window = First;
			if (window == null) {
				return null;
			}
			if (window.WindowState == FormWindowState.Minimized) {
				window.WindowState = FormWindowState.Normal;
			}
			window.BringToFront();
			window.Activate();
			return window;
		}


		/// <summary>
		/// These are public mutable statics, and ProcessCmdKey reads them on each keystroke, so
		/// reassigning one changes the shortcut for every window.
		/// </summary>
		public static Keys PaneTraversalKeys = Keys.Oemtilde | Keys.Control;
		public static Keys PaneWindowStateChangeKeys = Keys.M | Keys.Control;


		/// <summary>
		/// Handlers are attached before the initial model is applied, so the active pane, view,
		/// title, menu and status bar are filled in from the control's current perspective.
		/// </summary>
		public PerspectiveWindow(PerspectiveControl perspectiveControl, ToolStripControl[] topStripControls, StatusBarControl statusBarControl)
				: base(perspectiveControl, topStripControls, statusBarControl) {
			perspectiveControl.PerspectiveModelChanged += new System.EventHandler(this.PerspectiveControl_PerspectiveModelChanged);
			perspectiveControl.ActivePaneCloseButtonClicked += new System.EventHandler(this.PerspectiveControl_ActivePaneCloseButtonClicked);
			SetActivePerspectiveModel(perspectiveControl.PerspectiveModel);
			ActiveViewMenuIndex = 1;
		}


		public PerspectiveControl PerspectiveControl {
			get { return ContentControl as PerspectiveControl; }
		}

		/// <summary>
		/// Position in the main menu where the active view's menu is inserted; changing it does not
		/// move a menu that is already inserted.
		/// </summary>
		public int ActiveViewMenuIndex {
			get { return _ActiveViewMenuIndex; }
			set { _ActiveViewMenuIndex = value; }
		}

		public PerspectiveModel ActivePerspectiveModel {
			get { return _ActivePerspectiveModel; }
		}

		public PaneModel ActivePaneModel {
			get { return _ActivePaneModel; }
		}

		public ViewModel ActiveViewModel {
			get { return _ActiveViewModel; }
		}

		/// <summary>
		/// Looks up the control through the perspective control's factory; null when no view is
		/// active.
		/// </summary>
		public ViewControl ActiveViewControl {
			get {
				if (ActiveViewModel != null) {
					return this.PerspectiveControl.ViewControlFactory.GetCreated(ActiveViewModel);
				}
				return null;
			}
		}

		public View ActiveView {
			get {
				if (ActiveViewModel != null) {
					return ActiveViewModel.View;
				}
				return null;
			}
		}

		public override string SubTitleText {
			get {
				if (ActiveViewModel != null) {
					return ActiveViewModel.TitleWithStatusIndicators;
				}
				return null;
			}
		}


		public event EventHandler ActivePerspectiveChanged;
		public event EventHandler ActivePaneChanged;
		public event EventHandler ActiveViewChanged;
		public event EventHandler ActivePaneCloseButtonClicked;
		public event EventHandler NotifyIconBalloonTipClicked;

		public void FireNotifyIconBalloonTipClicked() {
			OnNotifyIconBalloonTipClicked(EventArgs.Empty);
		}

		protected virtual void OnActivePerspectiveChanged(EventArgs e) {
			if (ActivePerspectiveChanged != null) {
				ActivePerspectiveChanged(this, e);
			}
		}

		protected virtual void OnActivePaneChanged(EventArgs e) {
			if (ActivePaneChanged != null) {
				ActivePaneChanged(this, e);
			}
		}

		protected virtual void OnActiveViewChanged(EventArgs e) {
			if (ActiveViewChanged != null) {
				ActiveViewChanged(this, e);
			}
		}

		protected virtual void OnActivePaneCloseButtonClicked(EventArgs e) {
			if (ActivePaneCloseButtonClicked != null) {
				ActivePaneCloseButtonClicked(this, e);
			}
		}

		protected virtual void OnNotifyIconBalloonTipClicked(EventArgs e) {
			if (NotifyIconBalloonTipClicked != null) {
				NotifyIconBalloonTipClicked(this, e);
			}
		}


		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		/// <summary>
		/// Removes the menu inserted for the previous view, then inserts the new view's menu at
		/// ActiveViewMenuIndex. A view menu that is not a BetterMenuItem is not added, and nothing
		/// happens when the form has no main menu.
		/// </summary>
		protected void UpdateMainMenu() {
			if (Menu == null) return;

			if (_ActiveViewMenu != null) {
				Menu.MenuItems.Remove(_ActiveViewMenu);
			}
			_ActiveViewMenu = null;
			ViewControl viewControl = ActiveViewControl;
			if (viewControl == null) return;
			_ActiveViewMenu = viewControl.Menu as BetterMenuItem;
			if (_ActiveViewMenu != null) {
				Menu.MenuItems.Add(ActiveViewMenuIndex, _ActiveViewMenu);
			}
		}

		/// <summary>
		/// Hands the window's status label to the active view control; nothing happens if either of
		/// them is missing.
		/// </summary>
		protected void UpdateStatusBar() {
			ViewControl viewControl = ActiveViewControl;
			if (viewControl == null) return;
			LabelControl labelControl = StatusLabelControl;
			if (labelControl == null) return;
			viewControl.StatusLabelControl = labelControl;
		}

		/// <summary>
		/// keyData includes modifiers, so matches are exact: Ctrl+tilde or Ctrl+Shift+tilde
		/// traverses panes, and only plain Ctrl+M toggles maximize. Returning true consumes the key
		/// so the focused control never sees it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			WM msgID = (WM) msg.Msg;
			if (msgID == WM.WM_KEYFIRST)
			{			
				Keys keyCode = keyData;
				if ( keyCode == PaneTraversalKeys || keyCode == (PaneTraversalKeys | Keys.Shift) ) {
					HandleKeyboardPaneTraversal();
					return true;
				} else if ( keyCode == PaneWindowStateChangeKeys ) {
					HandleKeyboardPaneWindowStateChange();
					return true;
				}
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

		protected override void OnFormClosed(FormClosedEventArgs e) {
			// Every view in the active perspective is told the window closed before the base close
			// handling runs; no view is told when no perspective is set.
			ViewModel[] views = ActivePerspectiveModel != null ? ActivePerspectiveModel.AllViews : new ViewModel[0];
			foreach (ViewModel v in views) {
				v.WindowClosed();
			}
			base.OnFormClosed(e);
		}


		/// <summary>
		/// Works only when the active pane is in the Normal window state, and returns early if no
		/// pane control shows the active pane model.
		/// </summary>
		private void HandleKeyboardPaneTraversal() {
			if (ActivePerspectiveModel == null) return;
			PaneModel activePaneModel = ActivePerspectiveModel.ActivePane;
			if (activePaneModel == null || activePaneModel.WindowState != FormWindowState.Normal) return;

			IList<PaneControl> paneControls = this.PerspectiveControl.PaneControls;
			int activeIndex = 0;
			PaneControl activePaneControl = null;
			foreach (PaneControl paneControl in paneControls) {
				if ( paneControl.PaneModel == activePaneModel ) {
					activePaneControl = paneControl;
					break;
				}
				activeIndex++;
			}
			if (activePaneControl == null) return;

			// The Shift state is read from ModifierKeys when the key is handled; Shift moves
			// backwards.
			int direction = (ModifierKeys & Keys.Shift) == Keys.Shift ? -1 : 1;
			int index = activeIndex;
			// Steps in the chosen direction, wrapping at either end and skipping invisible panes.
			// For example, with 4 panes and the active one at 3, going forward gives 4, which
			// wraps to 0, and if 0 is hidden the loop moves on to 1. Reaching the start index
			// again stops the loop.
			do {
				index += direction;
				if (index == (direction == -1 ? -1 : paneControls.Count)) {
					index = direction == -1 ? paneControls.Count - 1 : 0;
				}
			} while (index != activeIndex && !paneControls[index].Visible);
			PaneControl currentPaneControl = paneControls[index];
			// Back at the starting pane means no other pane is visible, so focus stays where it
			// is.
			if (currentPaneControl == activePaneControl) return;

			currentPaneControl.PaneModel.Active = true;
			currentPaneControl.FocusActiveViewControl();
		}

		/// <summary>
		/// Swaps Normal and Maximized; a minimized pane is left as it is.
		/// </summary>
		private void HandleKeyboardPaneWindowStateChange() {
			if (ActivePerspectiveModel == null) return;
			PaneModel activePaneModel = ActivePerspectiveModel.ActivePane;
			if (activePaneModel == null) return;
			switch (activePaneModel.WindowState ) {
				case FormWindowState.Normal:
					activePaneModel.WindowState = FormWindowState.Maximized;
					break;
				case FormWindowState.Maximized:
					activePaneModel.WindowState = FormWindowState.Normal;
					break;
			}
		}


		/// <summary>
		/// Does nothing when the same model is passed. Before switching, it clears the pane and
		/// view so their change events fire, then it unsubscribes; removing a new delegate works
		/// because delegates compare by target and method. ActivePerspectiveChanged is raised last,
		/// after the new pane and view are set.
		/// </summary>
		private void SetActivePerspectiveModel(PerspectiveModel perspectiveModel) {
			if (_ActivePerspectiveModel != perspectiveModel) {
				if (_ActivePerspectiveModel != null) {
					SetActivePaneModel(null);
					SetActiveViewModel(null);
					_ActivePerspectiveModel.ActiveViewChanged -= new EventHandler(PerspectiveModel_ActiveViewChanged);
					_ActivePerspectiveModel.ActivePaneChanged -= new EventHandler(PerspectiveModel_ActivePaneChanged);
				}
				_ActivePerspectiveModel = perspectiveModel;
				if (_ActivePerspectiveModel != null) {
					SetActivePaneModel(_ActivePerspectiveModel.ActivePane);
					SetActiveViewModel(_ActivePerspectiveModel.ActiveView);
					_ActivePerspectiveModel.ActiveViewChanged += new EventHandler(PerspectiveModel_ActiveViewChanged);
					_ActivePerspectiveModel.ActivePaneChanged += new EventHandler(PerspectiveModel_ActivePaneChanged);
				}
				UpdateTitleText();
				OnActivePerspectiveChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// ActivePaneChanged is raised only when the reference actually changes.
		/// </summary>
		private void SetActivePaneModel(PaneModel paneModel) {
			if (_ActivePaneModel != paneModel) {
				_ActivePaneModel = paneModel;
				OnActivePaneChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Moves the title-change subscription from the old view to the new one, so only the active
		/// view's title updates refresh the window title. Title, menu and status bar are updated
		/// before ActiveViewChanged is raised, so handlers see them current.
		/// </summary>
		private void SetActiveViewModel(ViewModel viewModel) {
			if (_ActiveViewModel != viewModel) {
				if (_ActiveViewModel != null) {
					_ActiveViewModel.TitleWithStatusIndicatorsChanged -= new EventHandler(this.ViewModel_TitleWithStatusIndicatorsChanged);
				}
				_ActiveViewModel = viewModel;
				if (_ActiveViewModel != null) {
					_ActiveViewModel.TitleWithStatusIndicatorsChanged += new EventHandler(this.ViewModel_TitleWithStatusIndicatorsChanged);
				}
				UpdateTitleText();
				UpdateMainMenu();
				UpdateStatusBar();
				OnActiveViewChanged(EventArgs.Empty);
			}
		}

		private void PerspectiveControl_PerspectiveModelChanged(object sender, System.EventArgs e) {
			SetActivePerspectiveModel(this.PerspectiveControl.PerspectiveModel);
		}

		private void PerspectiveControl_ActivePaneCloseButtonClicked(object sender, System.EventArgs e) {
			OnActivePaneCloseButtonClicked(e);
		}

		/// <summary>
		/// Reads the current pane from the window's active perspective rather than from sender,
		/// because these handlers are only attached to that model.
		/// </summary>
		private void PerspectiveModel_ActivePaneChanged(object sender, System.EventArgs e) {
			SetActivePaneModel(ActivePerspectiveModel.ActivePane);
		}

		private void PerspectiveModel_ActiveViewChanged(object sender, System.EventArgs e) {
			SetActiveViewModel(ActivePerspectiveModel.ActiveView);
		}

		private void ViewModel_TitleWithStatusIndicatorsChanged(object sender, System.EventArgs e) {
			UpdateTitleText();
		}
	}
}
