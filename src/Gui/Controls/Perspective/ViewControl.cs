#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Cytera.Mesa.Gui.Util;

#endregion

namespace Cytera.Mesa.Gui.Controls.Perspective {
	/// <summary>
	/// A ViewControl displays the contents of a single view using all supporting
	/// controls for the view such as tool bars and menus.
	/// </summary>
	public class ViewControl : Panel {
		#region Public Static Fields

		/// <summary>
		/// The image used to represent an information message in a message tool strip.
		/// </summary>
		public static readonly Image InformationMessageImage;

		/// <summary>
		/// The image used to represent a warning message in a message tool strip.
		/// </summary>
		public static readonly Image WarningMessageImage;

		/// <summary>
		/// The image used to represent an error message in a message tool strip.
		/// </summary>
		public static readonly Image ErrorMessageImage;
		#endregion

		#region Private Fields

		/// <summary>
		/// Holds the model for this view. Setting the ViewModel property moves the event
		/// subscriptions to the new model.
		/// </summary>
		private ViewModel _ViewModel;

		private StripControl _ContainerControl;

		private Control _ContentControl;

		private ToolStripControl[] _ToolStrips;

		private ToolStripControl _MessageToolStrip;

		private BetterMenuItem _Menu;

		private LabelControl _StatusLabelControl;

		#endregion

		#region Ctor & Dtor

		/// <summary>
		/// Initializes the static fields of ViewControl.
		/// </summary>
		static ViewControl() {
			Type t = typeof(ViewControl);
			InformationMessageImage = ImageUtils.LoadImageResource(t, "Resources.Images.ViewControlMessages.information.png");
			WarningMessageImage = ImageUtils.LoadImageResource(t, "Resources.Images.ViewControlMessages.warning.png");
			ErrorMessageImage = ImageUtils.LoadImageResource(t, "Resources.Images.ViewControlMessages.error.png");
		}

		/// <summary>
		/// Creates a new instance of ViewControl.
		/// </summary>
		public ViewControl() {
			this.SuspendLayout();

			this.ForeColor = SystemColors.WindowText;
			this.BackColor = SystemColors.Window;
			this.Name = "ViewControl";
			this.Size = new Size(450, 500);
			this.ResizeRedraw = true;

			this.DoubleBuffered = true;
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			// Double buffering, all-painting-in-WM_PAINT and user painting are set together to cut
			// flicker when resizing. ResizeRedraw repaints the whole control on every resize.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.Selectable, true);

			TabStop = false;

			Margin = Padding.Empty;
			Padding = Padding.Empty;
			BorderStyle = BorderStyle.None;

			// The message strip has to exist before any message property is used. Install places
			// it after the view's own tool strips.
			InitializeMessageToolStrip();

			// Tool strips and content stack vertically in a single strip that fills the view.
			_ContainerControl = new StripControl();
			_ContainerControl.Orientation = Orientation.Vertical;
			_ContainerControl.Dock = DockStyle.Fill;

			this.Controls.Add(_ContainerControl);

			this.ResumeLayout(false);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets/Sets the ViewModel that contains the contents of the view.
		/// </summary>
		public ViewModel ViewModel {
			get {
				return _ViewModel;
			}
			set {
				// Changes are skipped when the same model is assigned again. The old model is
				// unsubscribed before the new one is subscribed.
				if (_ViewModel == value) {
					return;
				}

				if (_ViewModel != null) {
					UnregisterFromViewModel();
				}

				_ViewModel = value;

				if (_ViewModel != null) {
					RegisterWithViewModel();
				}

				OnViewModelChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a convenience accessor for the ViewModel.View property.
		/// </summary>
		public View View {
			get {
				return (ViewModel == null) ? null : ViewModel.View;
			}
		}

		/// <summary>
		/// Gets the ToolStrips for the view.  This property must be defined as soon as
		/// the constructor is called, but the actual building of the tool strips can be
		/// deferred to the Install method.
		/// </summary>
		public ToolStripControl[] ToolStrips {
			get {
				return _ToolStrips;
			}
			set {
				_ToolStrips = value;
			}
		}

		/// <summary>
		/// Gets the menu for the view.
		/// </summary>
		public BetterMenuItem Menu {
			get {
				return _Menu;
			}
			set {
				_Menu = value;
			}
		}

		/// <summary>
		/// Gets the container control which contains all of the tool strip controls
		/// and the content control for the view.
		/// </summary>
		public StripControl ContainerControl {
			get {
				return _ContainerControl;
			}
		}

		/// <summary>
		/// Gets the content control for the view.
		/// </summary>
		public Control ContentControl {
			get {
				return _ContentControl;
			}
			set {
				if (_ContentControl != null) {
					// The content control can be set only once. Once it holds a control, any
					// further set throws, even one with the same value or null.
					throw new ArgumentException("The Content Control can only be set once.");
				}

				_ContentControl = value;

				if (_ContentControl != null) {
					OnContentControlSet(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets/Sets the status label control used to display the
		/// current progress of the view when the view is active.
		/// </summary>
		public LabelControl StatusLabelControl {
			get {
				return _StatusLabelControl;
			}
			set {
				_StatusLabelControl = value;
				UpdateStatusLabelControl();
			}
		}

		/// <summary>
		/// Gets/Sets the text for the message tool strip.
		/// </summary>
		public string MessageText {
			get {
				return MessageLabelControl.Text;
			}
			set {
				MessageLabelControl.Text = value;
			}
		}

		/// <summary>
		/// Gets/Sets the image for the message tool strip.
		/// </summary>
		public Image MessageImage {
			get {
				return MessageLabelControl.Image;
			}
			set {
				MessageLabelControl.Image = value;
			}
		}

		/// <summary>
		/// Gets/Sets a value indicating whether the message tool strip is visible.
		/// </summary>
		public bool MessageVisible {
			get {
				return _MessageToolStrip.Visible;
			}
			set {
				_MessageToolStrip.Visible = value;
			}
		}

		/// <summary>
		/// Gets the label control within the message tool strip.
		/// </summary>
		private LabelControl MessageLabelControl {
			get {
				// The message label is always the first virtual control, added in
				// InitializeMessageToolStrip.
				return (LabelControl) _MessageToolStrip.VirtualControls[0];
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the ViewModel property has been changed.
		/// </summary>
		public event EventHandler ViewModelChanged;

		/// <summary>
		/// Occurs after the ContentControl property has been set.  This provides a point 
		/// for loading/rendering the visual contents of the view after the ViewModel
		/// has been changed.
		/// </summary>
		public event EventHandler ContentControlSet;

		/// <summary>
		/// Occurs after the control has been installed.  This provides a good point for
		/// performing initialization that relies on controls parented on this view
		/// control having an initialized layout. 
		/// </summary>
		public event EventHandler Installed;

		/// <summary>
		/// Occurs when the view is about to close.  This provides a good place to check
		/// if the view needs to be saved before closing and optionally cancel closing
		/// if the view is not saved or save failed.
		/// </summary>
		public event CancelEventHandler Closing;

		#endregion

		#region Public Methods

		/// <summary>
		/// Manually causes the view to be installed.  Installing a view consists of
		/// installing tool strips and the content control for a view.
		/// </summary>
		public virtual void Install() {
			this.SuspendLayout();
			ContainerControl.SuspendLayout();

			// Tab order follows install order: the view's tool strips first, then the message
			// strip, then the content control last.
			int toolStripTabIndex = 0;

			ToolStripControl[] toolStrips = ToolStrips;
			if (toolStrips != null && toolStrips.Length > 0) {
				foreach (ToolStripControl toolStrip in toolStrips) {
					InstallToolStrip(toolStrip, ref toolStripTabIndex);
				}
			}

			InstallToolStrip(_MessageToolStrip, ref toolStripTabIndex);

			// Install needs ContentControl to be set beforehand.
			ContentControl.Margin = Padding.Empty;
			ContainerControl.Controls.Add(ContentControl);
			ContainerControl.SetHeightSpring(ContentControl, true);
			ContainerControl.SetWidthSpring(ContentControl, true);
			ContentControl.TabIndex = toolStripTabIndex;

			ContainerControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Retrieves a ToolStripControl by its name.
		/// </summary>
		/// <param name="name">The name of the tool strip to seek.</param>
		/// <returns>The tool strip with the given name or null.</returns>
		public ToolStripControl GetToolStrip(string name) {
			if (ToolStrips == null) {
				return null;
			}

			foreach (ToolStripControl toolStrip in ToolStrips) {
				if (toolStrip.Name == name) {
					return toolStrip;
				}
			}

			return null;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Registers this view control as a listener to events on the view model.
		/// </summary>
		protected virtual void RegisterWithViewModel() {
			this.ViewModel.ReadOnlyChanged += new EventHandler(ViewModel_ReadOnlyChanged);
			this.ViewModel.ModifiedChanged += new EventHandler(ViewModel_ModifiedChanged);
			this.ViewModel.Closing += new CancelEventHandler(ViewModel_Closing);
			this.ViewModel.Disposed += new EventHandler(ViewModel_Disposed);
		}

		/// <summary>
		/// Removes this view control as a listener of events on the view model.
		/// </summary>
		protected virtual void UnregisterFromViewModel() {
			this.ViewModel.ReadOnlyChanged -= new EventHandler(ViewModel_ReadOnlyChanged);
			this.ViewModel.ModifiedChanged -= new EventHandler(ViewModel_ModifiedChanged);
			this.ViewModel.Closing -= new CancelEventHandler(ViewModel_Closing);
			this.ViewModel.Disposed -= new EventHandler(ViewModel_Disposed);
		}

		/// <summary>
		/// Provides the implementation for the ViewModelChanged event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnViewModelChanged(EventArgs e) {
			if (ViewModelChanged != null) {
				ViewModelChanged(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the ContentControlSet event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnContentControlSet(EventArgs e) {
			if (ContentControlSet != null) {
				ContentControlSet(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the Installed event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnInstalled(EventArgs e) {
			if (Installed != null) {
				Installed(this, e);
			}
		}

		/// <summary>
		/// Provides the implementation for the Closing event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnClosing(CancelEventArgs e) {
			if (Closing != null) {
				Closing(this, e);
			}
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the control is reclaimed by garbage collection.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing) {
			if (!IsDisposed) {
				if (disposing) {
					// Children are detached and the model is cleared before the owned parts are
					// disposed. Clearing the model unsubscribes the handlers, so the model stops
					// calling into a disposed control.
					Controls.Clear();
					ViewModel = null;
					ContainerControl.Dispose();

					if (Menu != null) {
						this.Menu.Dispose();
					}

					if (ContextMenu != null) {
						this.ContextMenu.Dispose();
					}

					if (ToolStrips != null) {
						foreach (ToolStripControl toolStrip in ToolStrips) {
							toolStrip.Dispose();
						}
					}

					if (_MessageToolStrip != null) {
						_MessageToolStrip.Dispose();
					}
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Causes the text of the status label control to be updated.
		/// </summary>
		protected void UpdateStatusLabelControl() {
			// The status text is updated only for the active view, once the content is set, a
			// status label is assigned and this view's top level form is the active form.
			if (ViewModel == null || !ViewModel.Active || ContentControl == null || StatusLabelControl == null || TopLevelControl != Form.ActiveForm) {
				return;
			}

			UpdateStatusLabelControlHook();
		}

		/// <summary>
		/// Updates the status label control with text representing the current
		/// status/progress of the view.  The override of this method should check
		/// for null on StatusLabelControl to verify that it has been set since it
		/// is a public property.
		/// </summary>
		protected virtual void UpdateStatusLabelControlHook() {
		}

		/// <summary>
		/// Called when the Read/Only value on the view model has been changed.
		/// </summary>
		protected virtual void ViewModelReadOnlyChanged() {
		}

		/// <summary>
		/// Called when the modified value on the view model has been changed.
		/// </summary>
		protected virtual void ViewModelModifiedChanged() {
		}

		/// <summary>
		/// Signals the OnInstalled event.  This should be called by the perspective control
		/// after the control has been installed.
		/// </summary>
		internal void InstallComplete() {
			OnInstalled(EventArgs.Empty);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Initializes the message tool strip.
		/// </summary>
		private void InitializeMessageToolStrip() {
			LabelControl messageLabelControl = new LabelControl();
			Padding labelImageMargin = messageLabelControl.ImageMargin;
			// Only the right margin of the label's image is changed, so the text sits 3 pixels
			// away from the icon.
			labelImageMargin.Right = 3;
			messageLabelControl.ImageMargin = labelImageMargin;
			messageLabelControl.BackColor = Color.LightYellow;

			_MessageToolStrip = new ToolStripControl();
			_MessageToolStrip.BackColor = Color.LightYellow;

			_MessageToolStrip.Visible = false;
			_MessageToolStrip.VirtualControls.Add(messageLabelControl);
			_MessageToolStrip.SetWidthSpring(messageLabelControl, true);
		}

		/// <summary>
		/// Installs the toolstrip in the container control.
		/// </summary>
		/// <param name="toolStrip">The toolstrip to install.</param>
		/// <param name="tabIndex">The tab index for the toolstrip.</param>
		private void InstallToolStrip(ToolStripControl toolStrip, ref int tabIndex) {
			toolStrip.SuspendLayout();
			toolStrip.Margin = Padding.Empty;
			// Each installed strip gets a one pixel ControlDark border along the bottom only.
			toolStrip.Border = new Border(0, 0, 0, 1, SystemColors.ControlDark);
			ContainerControl.Controls.Add(toolStrip);
			ContainerControl.SetWidthSpring(toolStrip, true);
			toolStrip.ResumeLayout(false);
			toolStrip.TabIndex = tabIndex;
			++tabIndex;
		}

		/// <summary>
		/// Handles the ReadOnlyChanged event on the view model.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void ViewModel_ReadOnlyChanged(object sender, EventArgs e) {
			ViewModelReadOnlyChanged();
		}

		/// <summary>
		/// Handles the ModifiedChanged event on the view model.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void ViewModel_ModifiedChanged(object sender, EventArgs e) {
			ViewModelModifiedChanged();
		}

		/// <summary>
		/// Handles the Closing event on the view model.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void ViewModel_Closing(object sender, CancelEventArgs e) {
			OnClosing(e);
		}

		/// <summary>
		/// Handles the Disposed event on the view model.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void ViewModel_Disposed(object sender, EventArgs e) {
			// When the model is disposed, this control clears its reference to it, which also
			// removes all of the subscriptions.
			ViewModel = null;
		}

		#endregion
	}
}
