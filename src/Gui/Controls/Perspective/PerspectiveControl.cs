#region Using directives

using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Cytera.Mesa.Gui.Util;
using static Cytera.Mesa.Gui.Util.Win32;

#endregion

namespace Cytera.Mesa.Gui.Controls.Perspective {
	/// <summary>
	/// A control that displays the views that are open within a perspective
	/// within user defined panes.
	/// </summary>
	public class PerspectiveControl : StripControl, IMessageFilter {
		#region Private Fields

		private PerspectiveModel _PerspectiveModel;

		private IViewControlFactory _ViewControlFactory;

		private IList<PaneControl> _PaneControls;

		private PaneControl _TransferViewSourcePaneControl;
		private PaneControl _TransferViewTargetPaneControl;
		private Point _TransferViewStartPosition;
		private Point _TransferViewStartPaneCursorLocation;
		private bool _TransferViewFeedbackStarted;
		private Cursor _TransferViewFeedbackCursor;
		private PerspectiveControlTransferViewForm _TransferViewForm;

		private KeyChord _CloseShortcutKeyChord;

		#endregion

		#region Ctor & Dtor

		/// <summary>
		/// Creates a new instance of PerspectiveControl.
		/// </summary>
		/// <param name="viewControlFactory">The view control factory used to
		/// create new instances of the view controls the perspective control
		/// will need to display.</param>
		/// <param name="closeShortcutKeyChord">The key chord that will be
		/// associated with the close menu item in each view's system menu.</param>
		public PerspectiveControl(IViewControlFactory viewControlFactory, KeyChord closeShortcutKeyChord) {
			_ViewControlFactory = viewControlFactory;
			_CloseShortcutKeyChord = closeShortcutKeyChord;

			_PaneControls = new List<PaneControl>();

			// The feedback cursor is loaded from an embedded resource beside PerspectiveControl's
			// namespace, also for subclasses. The stream is closed as soon as the cursor has been
			// built from it.
			Stream s = typeof(PerspectiveControl).Assembly.GetManifestResourceStream(typeof(PerspectiveControl), "Resources.Cursors.TransferViewFeedbackCursor.cur");
			_TransferViewFeedbackCursor = new Cursor(s);
			s.Close();
			_TransferViewForm = new PerspectiveControlTransferViewForm();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets/Sets the perspective model for the perspective control.
		/// </summary>
		public PerspectiveModel PerspectiveModel {
			get {
				return _PerspectiveModel;
			}
			set {
				// The change event fires only when the reference actually changes. Assigning the
				// same model again does nothing.
				if (_PerspectiveModel != value) {
					SetPerspectiveModel(value);
					OnPerspectiveModelChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the IViewControlFactory implementation that is used to create
		/// view controls for the perspective.
		/// </summary>
		public IViewControlFactory ViewControlFactory {
			get {
				return _ViewControlFactory;
			}
		}

		/// <summary>
		/// Gets an accessor for all of the pane controls owned by this
		/// perspective control.
		/// </summary>
		public IList<PaneControl> PaneControls {
			get {
				return _PaneControls;
			}
		}

		/// <summary>
		/// Gets an accessor for all of the panes that are contained in the current
		/// perspective.
		/// </summary>
		public IList<PaneModel> AllPanes {
			get {
				return (PerspectiveModel == null) ? null : PerspectiveModel.AllPanes;
			}
		}

		/// <summary>
		/// Gets the active pane for the perspective.
		/// </summary>
		public PaneModel ActivePane {
			get {
				return (PerspectiveModel == null) ? null : PerspectiveModel.ActivePane;
			}
		}

		/// <summary>
		/// Convenience accessor for all view models.
		/// </summary>
		public ViewModel[] AllViews {
			get {
				return (PerspectiveModel == null) ? null : PerspectiveModel.AllViews;
			}
		}

		/// <summary>
		/// A convenience accessor for document view models.
		/// </summary>
		public ViewModel[] DocumentViews {
			get {
				return (PerspectiveModel == null) ? null : PerspectiveModel.DocumentViews;
			}
		}

		/// <summary>
		/// A convenience accessor for modified views.
		/// </summary>
		public ViewModel[] ModifiedViews {
			get {
				return (PerspectiveModel == null) ? null : PerspectiveModel.ModifiedViews;
			}
		}

		/// <summary>
		/// Gets the active view model in the model.
		/// </summary>
		public ViewModel ActiveView {
			get {
				return (PerspectiveModel == null) ? null : PerspectiveModel.ActiveView;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the PerspectiveModel changes.
		/// </summary>
		public event EventHandler PerspectiveModelChanged;

		/// <summary>
		/// Occurs when a close button on the active pane is clicked.
		/// </summary>
		public event EventHandler ActivePaneCloseButtonClicked;

		/// <summary>
		/// Occurs when the active pane changes.
		/// </summary>
		public event EventHandler ActivePaneChanged;

		/// <summary>
		/// Occurs when the active view changes.
		/// </summary>
		public event EventHandler ActiveViewChanged;

		/// <summary>
		/// Occurs when a view is opened.
		/// </summary>
		public event ViewModelEventHandler ViewOpened;

		/// <summary>
		/// Occurs when a view is closed.
		/// </summary>
		public event ViewModelEventHandler ViewClosed;

		#endregion

		#region Base Overrides

		/// <summary>
		/// Watches mouse-move and key-down messages for the whole application while a view transfer
		/// is under way. It always returns false, so every message still reaches its own control;
		/// the filter only observes the drag.
		/// </summary>
		bool IMessageFilter.PreFilterMessage(ref Message m) {
			if (_TransferViewSourcePaneControl == null) {
				return false;
			}

			switch ((WM) m.Msg) {
				case WM.WM_MOUSEFIRST: {
					// The mouse message carries the held buttons in wParam. Any value other than
					// the left button alone, including left plus a modifier key, ends the drag as
					// if the button were released.
					MK wParam = (MK) m.WParam.ToInt32();

					if (wParam != MK.MK_LBUTTON) {
						if (_TransferViewTargetPaneControl != null) {
							_TransferViewTargetPaneControl.IsTransferTarget = false;
							_TransferViewTargetPaneControl = null;
						}

						// The target is cleared first, so EndTransferView moves nothing and only
						// tears down the drag state.
						EndTransferView();
						return false;
					}

					Point cursorMousePosition = Cursor.Position;

					// Once the user moves far enough from the start position,
					// show the transfer view form.
					if (!_TransferViewFeedbackStarted) {
						// The drag has to pass a 12 pixel dead zone on either axis before any
						// feedback shows. For example, a start at (100,100) and a cursor at
						// (113,100) begin feedback, but (112,112) does not. This keeps a plain
						// click on a title or tab from turning into a transfer.
						if (Math.Abs(cursorMousePosition.X - _TransferViewStartPosition.X) > 12 || Math.Abs(cursorMousePosition.Y - _TransferViewStartPosition.Y) > 12) {
							_TransferViewFeedbackStarted = true;

							Cursor.Current = _TransferViewFeedbackCursor;
							MoveTransferViewForm(cursorMousePosition);
							ShowTransferViewForm();
							// Panes hidden in the model are shown for the length of the drag so
							// they can take a drop. HideHiddenPaneControls hides them again when
							// the drag ends.
							ShowHiddenPaneControls();
						}

						// The first move that crosses the threshold only starts feedback. Target
						// detection begins with the next move.
						return false;
					}

					MoveTransferViewForm(cursorMousePosition);

					PaneControl targetPaneControl = null;

					// Find the first visible target pane the mouse is over.
					foreach (PaneControl paneControl in this.PaneControls) {
						if (paneControl.Visible) {
							Rectangle screenRectangle = new Rectangle(paneControl.PointToScreen(new Point(0, 0)), paneControl.Size);
							if (screenRectangle.Contains(cursorMousePosition)) {
								targetPaneControl = paneControl;
								break;
							}
						}
					}

					if (targetPaneControl == null) {
						if (_TransferViewTargetPaneControl != null) {
							_TransferViewTargetPaneControl.IsTransferTarget = false;
							_TransferViewTargetPaneControl = null;
						}
					} else {
						// Only one pane carries IsTransferTarget at a time. The previous target is
						// cleared before the new one is marked.
						if (_TransferViewTargetPaneControl != targetPaneControl) {
							if (_TransferViewTargetPaneControl != null) {
								_TransferViewTargetPaneControl.IsTransferTarget = false;
								_TransferViewTargetPaneControl = null;
							}
						}

						_TransferViewTargetPaneControl = targetPaneControl;
						_TransferViewTargetPaneControl.IsTransferTarget = true;
					}

					break;
				}
				case WM.WM_KEYFIRST: {
					// Only the low 16 bits of wParam are compared with Keys.Escape. Escape cancels
					// the drag with no target, so the view stays where it was.
					Keys keyChord = (Keys) (m.WParam.ToInt32() & 0xffff);
					if (keyChord == Keys.Escape) {
						if (_TransferViewTargetPaneControl != null) {
							_TransferViewTargetPaneControl.IsTransferTarget = false;
							_TransferViewTargetPaneControl = null;
						}

						EndTransferView();
					}
					break;
				}
			}
			return false;
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the control is reclaimed by garbage collection.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing) {
			if (!IsDisposed) {
				if (disposing) {
					// The cursor and the feedback form are created in the constructor and belong
					// to this control. They are disposed only on the disposing path.
					_TransferViewFeedbackCursor.Dispose();
					_TransferViewForm.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Sets the perspective model for the control.
		/// </summary>
		/// <param name="perspectiveModel">The new perspective model for the control.</param>
		protected virtual void SetPerspectiveModel(PerspectiveModel perspectiveModel) {
			// The old model is detached only if it still points at this control, so a model
			// already taken by another control keeps that link. The handlers are removed so the
			// old model no longer raises events here.
			if (_PerspectiveModel != null) {
				if (_PerspectiveModel.PerspectiveControl == this) {
					_PerspectiveModel.SetPerspectiveControl(null);
				}

				_PerspectiveModel.ActivePaneChanged -= new EventHandler(PerspectiveModel_ActivePaneChanged);
				_PerspectiveModel.ActiveViewChanged -= new EventHandler(PerspectiveModel_ActiveViewChanged);
				_PerspectiveModel.ViewOpened -= new ViewModelEventHandler(PerspectiveModel_ViewOpened);
				_PerspectiveModel.ViewClosed -= new ViewModelEventHandler(PerspectiveModel_ViewClosed);
			}

			_PerspectiveModel = perspectiveModel;

			// All child, virtual and pane controls are dropped before any rebuild. Setting the
			// model to null leaves the control empty.
			this.Controls.Clear();
			this.VirtualControls.Clear();
			_PaneControls.Clear();

			if (_PerspectiveModel == null) {
				return;
			}

			_PerspectiveModel.SetPerspectiveControl(this);

			this.SuspendLayout();

			BuildPaneStripModelControls(perspectiveModel, this);

			// Only the first maximized pane found has its window states adjusted. Later maximized
			// panes are left for the model to settle.
			foreach (PaneControl paneControl in this.PaneControls) {
				PaneModel paneModel = paneControl.PaneModel;
				if (paneModel.WindowState == FormWindowState.Maximized) {
					_PerspectiveModel.AdjustPaneWindowStates(paneModel);
					break;
				}
			}

			// Model events are subscribed only after the controls are built. Changes raised during
			// the build are therefore not forwarded.
			_PerspectiveModel.ActivePaneChanged += new EventHandler(PerspectiveModel_ActivePaneChanged);
			_PerspectiveModel.ActiveViewChanged += new EventHandler(PerspectiveModel_ActiveViewChanged);
			_PerspectiveModel.ViewOpened += new ViewModelEventHandler(PerspectiveModel_ViewOpened);
			_PerspectiveModel.ViewClosed += new ViewModelEventHandler(PerspectiveModel_ViewClosed);

			this.ResumeLayout();
		}

		/// <summary>
		/// Recurrsively builds view controls for each pane in the model and
		/// adds them to the control.
		/// </summary>
		/// <param name="paneStripModel">The pane strip model that the pane strip
		/// control should be built from.</param>
		/// <param name="paneStripControl">The pane strip control that the
		/// pane strip model should be built into.  Generally this is the root pane
		/// strip model and the perspective control itself.</param>
		protected virtual void BuildPaneStripModelControls(PaneStripModel paneStripModel, StripControl paneStripControl) {
			// SpringDivisionMode.Specified makes each child take its SpringPercentage from the
			// model. Every child also has a minimum size of 75 by 75.
			paneStripControl.Orientation = paneStripModel.Orientation;
			paneStripControl.SpringDivisionMode = SpringDivisionMode.Specified;

			for (int i = 0; i < paneStripModel.Elements.Count; ++i) {
				IPaneStripElement element = paneStripModel.Elements[i];
				Control elementControl = null;

				if (element is PaneModel) {
					PaneModel paneModel = element as PaneModel;

					PaneControl paneControl = new PaneControl(paneModel, ViewControlFactory, _CloseShortcutKeyChord);
					paneModel.SetCreatedPaneControl(paneControl);

					paneControl.TitleMouseDown += new MouseEventHandler(PaneControl_TitleMouseDown);
					paneControl.TitleMouseUp += new MouseEventHandler(PaneControl_TitleMouseUp);
					paneControl.TabMouseDown += new MouseEventHandler(PaneControl_TabMouseDown);
					paneControl.TabMouseUp += new MouseEventHandler(PaneControl_TabMouseUp);
					paneControl.CloseButtonClick += new EventHandler(PaneControl_CloseButtonClick);
					
					_PaneControls.Add(paneControl);
					elementControl = paneControl;
				} else if (element is PaneStripModel) {
					PaneStripModel childPaneStripModel = element as PaneStripModel;

					PaneStripControl childPaneStripControl = new PaneStripControl(childPaneStripModel);

					// Nested strips are built depth first, each into its own PaneStripControl.
					BuildPaneStripModelControls(childPaneStripModel, childPaneStripControl);

					elementControl = childPaneStripControl;
				}

				paneStripControl.Controls.Add(elementControl);
				paneStripControl.SetWidthSpring(elementControl, true);
				paneStripControl.SetHeightSpring(elementControl, true);
				paneStripControl.SetSpringPercentage(elementControl, element.SpringPercentage);
				paneStripControl.SetMinimumSpringSize(elementControl, new Size(75, 75));

				// A splitter goes between each pair of neighbouring elements, so n elements get n
				// minus 1 splitters and there is none after the last.
				if (i < paneStripModel.Elements.Count - 1) {
					SplitterControl splitter = new SplitterControl();
					splitter.BorderVisible = false;
					paneStripControl.Controls.Add(splitter);
				}
			}
		}

		/// <summary>
		/// Provides the implementation for the PerspectiveModelChanged event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnPerspectiveModelChanged(EventArgs e) {
			if (PerspectiveModelChanged != null) {
				PerspectiveModelChanged(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the ActivePaneCloseButtonClicked event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnActivePaneCloseButtonClicked(EventArgs e) {
			if (ActivePaneCloseButtonClicked != null) {
				ActivePaneCloseButtonClicked(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the ActivePaneChanged event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnActivePaneChanged(EventArgs e) {
			if (ActivePaneChanged != null) {
				ActivePaneChanged(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the ActiveViewChanged event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnActiveViewChanged(EventArgs e) {
			if (ActiveViewChanged != null) {
				ActiveViewChanged(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the ViewOpened event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnViewOpened(ViewModelEventArgs e) {
			if (ViewOpened != null) {
				ViewOpened(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the ViewClosed event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnViewClosed(ViewModelEventArgs e) {
			if (ViewClosed != null) {
				ViewClosed(this, e);
			}
		}

		/// <summary>
		/// Records the cursor in screen coordinates and relative to the source pane, so the
		/// feedback image keeps the same grab offset as it moves. The filter is removed before it
		/// is added, so repeated mouse-downs never register it twice.
		/// </summary>
		protected void BeginTransferView(PaneControl paneControl) {
			_TransferViewSourcePaneControl = paneControl;

			_TransferViewStartPosition = Cursor.Position;
			_TransferViewStartPaneCursorLocation = _TransferViewSourcePaneControl.PointToClient(_TransferViewStartPosition);

			Application.RemoveMessageFilter(this);
			Application.AddMessageFilter(this);
		}

		protected void EndTransferView() {
			Application.RemoveMessageFilter(this);
			HideTransferViewForm();

			if (_TransferViewTargetPaneControl != null) {
				_TransferViewTargetPaneControl.IsTransferTarget = false;

				// The view that moves is the source pane's active view at the moment of release,
				// not necessarily the tab that was pressed.
				ViewModel transferViewModel = _TransferViewSourcePaneControl.PaneModel.ActiveView;

				// A drop on the source pane itself changes nothing.
				if (_TransferViewSourcePaneControl != _TransferViewTargetPaneControl) {
					_TransferViewSourcePaneControl.TransferView(transferViewModel, _TransferViewTargetPaneControl);

					// Transferring, may have made the target pane active, in which
					// case it would be de-activated in the transfer process.
					// Set the target pane active.
					_TransferViewTargetPaneControl.PaneModel.Active = true;

					// Records the target as the preferred pane for this view in the model's map.
					PerspectiveModel.ViewPreferredPaneMap[transferViewModel.View] = _TransferViewTargetPaneControl.PaneModel.Pane;
				}
			}

			// The drag state is reset on every path. This is what lets the early check in
			// PreFilterMessage skip all messages until the next BeginTransferView.
			_TransferViewSourcePaneControl = null;
			_TransferViewTargetPaneControl = null;
			_TransferViewFeedbackStarted = false;

			HideHiddenPaneControls();

			Cursor.Current = Cursors.Default;
		}

		protected void ShowTransferViewForm() {
			ListStripControl tabListStripControl = _TransferViewSourcePaneControl.TabListStripControl;
			// The tab strip is hidden only for the screenshot, so the drag image shows the pane
			// without its tabs. Its visibility is then restored.
			bool restoreTabListStripControlVisibility = tabListStripControl.Visible;
			if (restoreTabListStripControlVisibility) {
				tabListStripControl.Visible = false;
			}

			Image capturedPaneImage = ImageUtils.CaptureControlImage(_TransferViewSourcePaneControl);

			if (restoreTabListStripControlVisibility) {
				tabListStripControl.Visible = true;
			}

			_TransferViewForm.BackgroundImage = capturedPaneImage;
			_TransferViewForm.Size = _TransferViewSourcePaneControl.Size;
			_TransferViewForm.Show();

			((Form) TopLevelControl).Activate();
		}

		protected void HideTransferViewForm() {
			// The captured image belongs to the form and is disposed when the form is hidden.
			// Every show makes a new capture.
			if (_TransferViewForm.BackgroundImage != null) {
				_TransferViewForm.BackgroundImage.Dispose();
			}
			_TransferViewForm.Hide();
		}

		protected void ShowHiddenPaneControls() {
			this.SuspendLayout();

			foreach (PaneControl paneControl in this.PaneControls) {
				if (!paneControl.Visible) {
					paneControl.Visible = true;

					if (!paneControl.Parent.Visible) {
						paneControl.Parent.Visible = true;
					}
				}
			}

			this.ResumeLayout();
		}

		protected void HideHiddenPaneControls() {
			this.SuspendLayout();

			foreach (PaneControl paneControl in this.PaneControls) {
				// Only panes that are hidden in the model are hidden again. A parent strip is
				// hidden only when its own model is not visible.
				if (paneControl.Visible && !paneControl.PaneModel.Visible) {
					paneControl.Visible = false;

					if (paneControl.Parent.Visible && paneControl.Parent is PaneStripControl) {
						PaneStripControl paneStripControl = (PaneStripControl) paneControl.Parent;
						if (!paneStripControl.PaneStripModel.Visible) {
							paneStripControl.Visible = false;
						}
					}
				}
			}

			this.ResumeLayout();
		}

		protected void MoveTransferViewForm(Point cursorMousePosition) {
			// Example: a grab at (30,10) inside the pane with the cursor at (500,400) places the
			// form at (470,390).
			Point paneScreenLocation = new Point(
				cursorMousePosition.X - _TransferViewStartPaneCursorLocation.X,
				cursorMousePosition.Y - _TransferViewStartPaneCursorLocation.Y
			);

			_TransferViewForm.Location = paneScreenLocation;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Handles the ActivePaneChanged event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PerspectiveModel_ActivePaneChanged(object sender, EventArgs e) {
			this.OnActivePaneChanged(e);
		}

		/// <summary>
		/// Handles the ActiveViewChanged event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PerspectiveModel_ActiveViewChanged(object sender, EventArgs e) {
			this.OnActiveViewChanged(e);
		}

		/// <summary>
		/// Handles the ViewOpened event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PerspectiveModel_ViewOpened(object sender, ViewModelEventArgs e) {
			this.OnViewOpened(e);
		}

		/// <summary>
		/// Handles the ViewClosed event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PerspectiveModel_ViewClosed(object sender, ViewModelEventArgs e) {
			this.OnViewClosed(e);
		}

		/// <summary>
		/// Handles the TitleMouseDown event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PaneControl_TitleMouseDown(object sender, MouseEventArgs e) {
			BeginTransferView(sender as PaneControl);
		}

		/// <summary>
		/// Handles the TitleMouseUp event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PaneControl_TitleMouseUp(object sender, MouseEventArgs e) {
			EndTransferView();
		}

		/// <summary>
		/// Handles the TabMouseDown event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PaneControl_TabMouseDown(object sender, MouseEventArgs e) {
			BeginTransferView(sender as PaneControl);
		}

		/// <summary>
		/// Handles the TabMouseUp event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PaneControl_TabMouseUp(object sender, MouseEventArgs e) {
			EndTransferView();
		}

		/// <summary>
		/// Handles the CloseButtonClick event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void PaneControl_CloseButtonClick(object sender, EventArgs e) {
			OnActivePaneCloseButtonClicked(e);
		}

		#endregion
	}
}
