using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Controls {
	/// <summary>
	/// Stacks the destination panel, a splitter and the source panel vertically; the source panel
	/// always holds the tool strip with the show and transfer buttons, and the source control is
	/// only shown while the show button is checked.
	/// </summary>
	public class DataBrowserControl : StripControl {
		
		/// <summary>
		/// The default text displayed on the show source data/hide source date button.
		/// </summary>
		private static readonly string DefaultShowSourceDataButtonText =
			"Browse to Add...";
		
		/// <summary>
		/// The default image displayed on the show source data/hide source data button.
		/// </summary>
		private static Image DefaultShowSourceDataButtonImage =
			ImageUtils.LoadImageResource(typeof(DataBrowserControl), "Resources.Images.DataBrowserControl.ShowSourceDataButtonImage.png");
		
		/// <summary>
		/// The default text displayed on the transfer source data button.
		/// </summary>
		private static readonly string DefaultTransferSourceDataButtonText =
			"Add";
		
		/// <summary>
		/// The default image displayed on the transfer source data button.
		/// </summary>
		private static Image DefaultTransferSourceDataButtonImage =
			ImageUtils.LoadImageResource(typeof(DataBrowserControl), "Resources.Images.DataBrowserControl.TransferSourceDataButtonImage.png");
		
		#region IDataTransferStrategy Interface Member Variables
		
		/// <summary>
		/// Backing field for the <see cref="DataTransferStrategy"/> property.
		/// </summary>
		private IDataTransferStrategy _DataTransferStrategy;
		/// <summary>
		/// Only one browser is linked to a strategy at a time: the old strategy is detached only if
		/// it still points back here, so a strategy already given to another browser keeps that
		/// link.
		/// </summary>
		public virtual IDataTransferStrategy DataTransferStrategy {
			get { return _DataTransferStrategy; }
			set {
				if ( _DataTransferStrategy == value ) {
					return;
				}
				if ( _DataTransferStrategy != null ) {
					if ( _DataTransferStrategy.DataBrowserControl == this ) {
						_DataTransferStrategy.DataBrowserControl = null;
					}
					// Unhooking before the swap stops a replaced strategy from still toggling this
					// browser's transfer button.
					_DataTransferStrategy.CanTransferDataChanged -= new EventHandler(DataTransferStrategy_CanTransferDataChanged);
				}
				_DataTransferStrategy = value;
				if ( _DataTransferStrategy != null ) {
					_DataTransferStrategy.CanTransferDataChanged += new EventHandler(DataTransferStrategy_CanTransferDataChanged);
					_DataTransferStrategy.DataBrowserControl = this;
					// Syncs the button right away because no change event fires for the strategy's
					// current state. When set to null the button keeps its last enabled state.
					TransferSourceDataButton.Enabled = _DataTransferStrategy.CanTransferData;
				}
				OnDataTransferStrategyChanged(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Fired when the <see cref="DataTransferStrategy"/> property value has changed.
		/// </summary>
		public event EventHandler DataTransferStrategyChanged;
		
		/// <summary>
		/// Raises the <see cref="DataTransferStrategyChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDataTransferStrategyChanged(EventArgs e) {
			if ( DataTransferStrategyChanged != null ) { DataTransferStrategyChanged(this, e); }
		}
		
		#endregion
		
		#region DestinationControl Member Variables
		
		/// <summary>
		/// Backing field for the <see cref="DestinationControl"/> property.
		/// </summary>
		private Control _DestinationControl;
		
		/// <summary>
		/// Gets or sets the destination control.
		/// </summary>
		public virtual Control DestinationControl {
			get { return _DestinationControl; }
			set {
				if ( _DestinationControl == value ) {
					return;
				}
				if ( _DestinationControl != null ) {
					UninstallDestinationControl();
				}
				_DestinationControl = value;
				// Runs even for a null value; the install methods return early on null, and the
				// layout update may then create a source control from the factory.
				InstallDestinationControl();
				UpdateSourceControlLayout();
				OnDestinationControlChanged(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Fired when the <see cref="DestinationControl"/> property value has changed.
		/// </summary>
		public event EventHandler DestinationControlChanged;
		
		/// <summary>
		/// Raises the <see cref="DestinationControlChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDestinationControlChanged(EventArgs e) {
			if ( DestinationControlChanged != null ) { DestinationControlChanged(this, e); }
		}
		
		#endregion
		
		#region SourceControl Member Variables
		
		/// <summary>
		/// Backing field for the <see cref="SourceControl"/> property.
		/// </summary>
		private Control _SourceControl;
		
		/// <summary>
		/// Gets or sets the source control.
		/// </summary>
		public virtual Control SourceControl {
			get { return _SourceControl; }
			set {
				if ( _SourceControl == value ) {
					return;
				}
				if ( _SourceControl != null ) {
					UninstallSourceControl();
				}
				_SourceControl = value;
				// Setting a null source control makes the layout update below ask the factory
				// again, so clearing it can bring back a freshly created control.
				InstallSourceControl();
				UpdateSourceControlLayout();
				OnSourceControlChanged(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Fired when the <see cref="SourceControl"/> property value has changed.
		/// </summary>
		public event EventHandler SourceControlChanged;
		
		/// <summary>
		/// Raises the <see cref="SourceControlChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSourceControlChanged(EventArgs e) {
			if ( SourceControlChanged != null ) { SourceControlChanged(this, e); }
		}
		
		#endregion
		
		#region SourceControlFactory Member Variables
		
		/// <summary>
		/// Backing field for the <see cref="SourceControlFactory"/> property.
		/// </summary>
		private ISourceControlFactory _SourceControlFactory;
		
		/// <summary>
		/// Gets or sets the source control factory.
		/// </summary>
		public virtual ISourceControlFactory SourceControlFactory {
			get { return _SourceControlFactory; }
			// Read only when the source control is still null, so changing the factory after a
			// control exists has no effect until that control is cleared.
			set { _SourceControlFactory = value; }
		}
		
		/// <summary>
		/// Override to create the source control.
		/// </summary>
		/// <returns></returns>
		protected virtual Control CreateSourceControl() {
			if ( SourceControlFactory != null ) {
				return SourceControlFactory.Create();
			}
			return null;
		}
		
		#endregion
		
		/// <summary>
		/// Source splitter control.
		/// </summary>
		private SplitterControl _SplitterControl;
		
		/// <summary>
		/// Destination strip control.
		/// </summary>
		private StripControl _DestinationStripControl;
		
		/// <summary>
		/// Minimum spring size of the destination strip control while it is resizable.
		/// </summary>
		private Size _DestinationMinimumSpringSize = new Size(0, 50);
		
		/// <summary>
		/// Source strip control.
		/// </summary>
		private StripControl _SourceStripControl;
		
		/// <summary>
		/// Tool strip control.
		/// </summary>
		private ToolStripControl _ToolStripControl;
		
		/// <summary>
		/// Button that toggles the visibility of the source data.
		/// </summary>
		private ButtonControl _ShowSourceDataButton;
		public virtual ButtonControl ShowSourceDataButton { get { return _ShowSourceDataButton; } }
		
		/// <summary>
		/// Button that transfers the source data to the destination.
		/// </summary>
		private ButtonControl _TransferSourceDataButton;
		public virtual ButtonControl TransferSourceDataButton { get { return _TransferSourceDataButton; } }
		
		/// <summary>
		/// Layout is suspended for the whole setup so the spring sizes set below apply in one pass.
		/// </summary>
		public DataBrowserControl() {
			SuspendLayout();
			
			// Explicitely initialize fields that are not simple initializations.
			this.PaddingBorder = new Border(1, SystemColors.ControlDark);
			this.Orientation = Orientation.Vertical;
			
			// Initialize the display.
			this.BackColor = SystemColors.Control;
			this.Size = new Size(200, 200);
			
			// Initialize the investigate strip control.
			_DestinationStripControl = new StripControl();
			_DestinationStripControl.Orientation = Orientation.Vertical;
			_DestinationStripControl.PaddingBorder = new Border(0, 0, 0, 1, SystemColors.ControlDark);
			this.Controls.Add(_DestinationStripControl);
			this.SetHeightSpring(_DestinationStripControl, true);
			this.SetWidthSpring(_DestinationStripControl, true);
			this.SetSpringPercentage(_DestinationStripControl, 0.5f);
			// Make sure the minimum size of the investigate control is reasonable.
			this.SetMinimumSpringSize(_DestinationStripControl, _DestinationMinimumSpringSize);
			
			// Add the splitter control.
			_SplitterControl = new SplitterControl();
			_SplitterControl.BorderVisible = false;
			_SplitterControl.Thickness = 4;
			// The splitter stays disabled until the source control is shown and the destination is
			// resizable; see UpdateSourceControlLayout.
			_SplitterControl.Enabled = false;
			Controls.Add(_SplitterControl);
			
			// Initialize the source tool strip control.
			_SourceStripControl = new StripControl();
			_SourceStripControl.Orientation = Orientation.Vertical;
			this.Controls.Add(_SourceStripControl);
			this.SetHeightSpring(_SourceStripControl, true);
			this.SetWidthSpring(_SourceStripControl, true);
			this.SetSpringPercentage(_SourceStripControl, 0.5f);
			
			// Initialize the tool strip control.
			_ToolStripControl = new ToolStripControl();
			_SourceStripControl.Controls.Add(_ToolStripControl);
			_SourceStripControl.SetWidthSpring(_ToolStripControl, true);
			_ToolStripControl.Border = Border.Empty;
			// Pinning the source panel's minimum and maximum height to the tool strip height makes
			// it show only the buttons until the source control is shown.
			Size maximumSpringSize = new Size(0, _ToolStripControl.Height);
			SetMaximumSpringSize(_SourceStripControl, maximumSpringSize);
			SetMinimumSpringSize(_SourceStripControl, maximumSpringSize);
			
			// Initialize the show source data button.
			_ShowSourceDataButton = new ButtonControl(DefaultShowSourceDataButtonText, DefaultShowSourceDataButtonImage);
			_ToolStripControl.AddButtonControl(_ShowSourceDataButton);
			// Make the button checkable.
			_ShowSourceDataButton.Checkable = true;
			// Register event for showing or hiding the source control.
			_ShowSourceDataButton.Click += new EventHandler(ShowSourceDataButton_Click);
			
			// Initialize the transfer source data button.
			_TransferSourceDataButton = new ButtonControl(DefaultTransferSourceDataButtonText, DefaultTransferSourceDataButtonImage);
			_ToolStripControl.AddButtonControl(_TransferSourceDataButton);
			// Register event for transfering the source data.
			_TransferSourceDataButton.Visible = false;
			_TransferSourceDataButton.Enabled = false;
			_TransferSourceDataButton.Click += new EventHandler(TransferSourceDataButton_Click);
			
			// Setting this from its default of false runs the first layout update, which may
			// create the source control through the factory.
			DestinationControlResizable = true;
			
			ResumeLayout(false);
		}
		
		private bool _DestinationControlResizable;
		public bool DestinationControlResizable {
			get { return _DestinationControlResizable; }
			set {
				if ( _DestinationControlResizable != value ) {
					_DestinationControlResizable = value;
					UpdateSourceControlLayout();
					OnDestinationControlResizableChanged(EventArgs.Empty);
				}
			}
		}
		
		public event EventHandler DestinationControlResizableChanged;
		
		protected virtual void OnDestinationControlResizableChanged(EventArgs e) {
			if ( DestinationControlResizableChanged != null ) { DestinationControlResizableChanged(this, e); }
		}
		
		public bool ReadOnly {
			// Reads and writes go to the destination control, so the value depends on whatever
			// control is installed.
			get { return ControlUtils.GetReadOnly(DestinationControl); }
			set { ControlUtils.SetReadOnly(DestinationControl, value); }
		}
		
		public bool SourceControlVisible { get { return SourceControl != null && ShowSourceDataButton.Checked; } }
		
		public void ShowSourceControl() {
			if ( SourceControlVisible ) {
				return;
			}
			ToggleSourceControlVisible();
		}
		
		public void HideSourceControl() {
			if ( !SourceControlVisible ) {
				return;
			}
			ToggleSourceControlVisible();
		}
		
		public void ToggleSourceControlVisible() {
			// The checked state of the button is the single record of whether the source should be
			// shown; the layout update reads it back.
			ShowSourceDataButton.Checked = !ShowSourceDataButton.Checked;
			UpdateSourceControlLayout();
		}
		
		protected virtual void InstallDestinationControl() {
			if ( DestinationControl == null ) {
				return;
			}
			_DestinationStripControl.SuspendLayout();
			_DestinationStripControl.Controls.Add(DestinationControl);
			_DestinationStripControl.SetWidthSpring(DestinationControl, true);
			_DestinationStripControl.SetHeightSpring(DestinationControl, true);
			_DestinationStripControl.ResumeLayout(true);
			// Tab order puts the destination first (0) and the source second (1).
			DestinationControl.TabIndex = 0;
		}
		
		protected virtual void UninstallDestinationControl() {
			if ( DestinationControl == null ) {
				return;
			}
			_DestinationStripControl.Controls.Remove(DestinationControl);
		}
		
		protected virtual void InstallSourceControl() {
			if ( SourceControl == null ) {
				return;
			}
			_SourceStripControl.SuspendLayout();
			_SourceStripControl.Controls.Add(SourceControl);
			_SourceStripControl.SetWidthSpring(SourceControl, true);
			_SourceStripControl.SetHeightSpring(SourceControl, true);
			_SourceStripControl.ResumeLayout(true);
			SourceControl.TabIndex = 1;
		}
		
		protected virtual void UninstallSourceControl() {
			if ( SourceControl == null ) {
				return;
			}
			_SourceStripControl.Controls.Remove(SourceControl);
		}
		
		/// <summary>
		/// Derives every layout setting from the show button's checked state and
		/// DestinationControlResizable. Also creates the source control on first call if it is
		/// missing.
		/// </summary>
		protected virtual void UpdateSourceControlLayout() {
			
			bool sourceControlVisible = false;
			
			// Lazily create the source control.
			if ( SourceControl == null ) {
				Cursor oldCursor = Cursor;
				try {
					Cursor = Cursors.WaitCursor;
					// Goes back through the SourceControl setter, which calls this method again;
					// that nested call does nothing new because SourceControl is then set or the
					// factory gave null again.
					this.SourceControl = CreateSourceControl();
				} finally {
					Cursor = oldCursor;
				}
			}
			
			if ( SourceControl != null ) {
				// With no source control the button is forced unchecked below, so the button
				// cannot stay checked with nothing to show.
				sourceControlVisible = ShowSourceDataButton.Checked;
				// Focus is moved off the source control before it may be hidden, so focus does not
				// stay on a hidden control.
				if ( SourceControl.Focused && DestinationControl != null ) {
					DestinationControl.Focus();
				}
				SourceControl.Visible = sourceControlVisible;
			}
			ShowSourceDataButton.Checked = sourceControlVisible;
			
			TransferSourceDataButton.Visible = sourceControlVisible;
			
			bool spliterControlEnabled = DestinationControlResizable && sourceControlVisible;
			_SplitterControl.Enabled = spliterControlEnabled;
			if ( spliterControlEnabled ) {
				// Specified mode keeps the split the user drags; Even splits the space equally
				// when the splitter cannot be used.
				SpringDivisionMode = SpringDivisionMode.Specified;
			} else {
				SpringDivisionMode = SpringDivisionMode.Even;
			}
			
			// A size of 0 means no limit here; a fixed destination is pinned to its current height
			// for both min and max, for example 120 and 120.
			Size maximumInvestigateControlSpringSize = new Size(0, 0);
			Size minimumInvestigateControlSpringSize = _DestinationMinimumSpringSize;
			if ( !DestinationControlResizable && DestinationControl != null ) {
				maximumInvestigateControlSpringSize.Height = DestinationControl.Height;
				minimumInvestigateControlSpringSize.Height = DestinationControl.Height;
			}
			SetMaximumSpringSize(_DestinationStripControl, maximumInvestigateControlSpringSize);
			SetMinimumSpringSize(_DestinationStripControl, minimumInvestigateControlSpringSize);
			
			Size maximumSourceControlSpringSize = new Size(0, 0);
			if ( !sourceControlVisible ) {
				// When hidden, the source panel is capped to the tool strip height so only the
				// buttons show.
				maximumSourceControlSpringSize.Height = _ToolStripControl.Height;
			}
			SetMaximumSpringSize(_SourceStripControl, maximumSourceControlSpringSize);
			
		}
		
		protected override void OnEnter(EventArgs e) {
			base.OnEnter(e);
			// By default, focus always goes to the edit control because there is no
			// reason for focus to be anywhere else in this control.
			if ( DestinationControl != null ) {
				DestinationControl.Focus();
			}
		}
		
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			// By default, focus always goes to the edit control because there is no
			// reason for focus to be anywhere else in this control.
			if ( DestinationControl != null ) {
				DestinationControl.Focus();
			}
		}
		
		/// <summary>
		/// The browser owns and disposes the strategy, the destination and source controls, and all
		/// of its inner panels and buttons.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if ( !IsDisposed ) {
				if ( disposing ) {
					if ( DataTransferStrategy != null ) {
						DataTransferStrategy.Dispose();
					}
					if ( _DestinationControl != null ) {
						// Removing each control from its panel before disposing it keeps the panel
						// from holding a disposed child.
						UninstallDestinationControl();
						_DestinationControl.Dispose();
						_DestinationControl = null;
					}
					if ( _SourceControl			 != null ) {
						UninstallSourceControl();
						_SourceControl.Dispose();
						_SourceControl = null;
					}
					_SplitterControl.Dispose();
					_DestinationStripControl.Dispose();
					_SourceStripControl.Dispose();
					_ToolStripControl.Dispose();
					_ShowSourceDataButton.Dispose();
					_TransferSourceDataButton.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region IDataTransferStrategy interface.
		
		public interface IDataTransferStrategy : IDisposeNotifier, IDisposable {
			
			/// <summary>
			/// Gets or sets the data browser control for this data transfer strategy.
			/// </summary>
			DataBrowserControl DataBrowserControl {
				get;
				set;
			}
			
			bool CanTransferData {
				get;
			}
			
			event EventHandler CanTransferDataChanged;
			
			void TransferData();
			
		}
		
		#endregion
		
		#region ISourceControlFactory interface.
		
		public interface ISourceControlFactory {
			
			/// <summary>
			/// Create method to build the source control.
			/// </summary>
			/// <returns></returns>
			Control Create();
			
		}
		
		#endregion
		
		#region Shown Source Data Button Routed Event Handlers
		
		private void ShowSourceDataButton_Click(object sender, EventArgs e) {
			UpdateSourceControlLayout();
		}
		
		#endregion
		
		#region Transfer Source Data Button Routed Event Handlers
		
		private void TransferSourceDataButton_Click(object sender, EventArgs e) {
			// Transfers are blocked when the destination is read only, even if the strategy allows
			// them.
			if ( ReadOnly ) {
				return;
			}
			if ( DataTransferStrategy == null || !DataTransferStrategy.CanTransferData ) {
				return;
			}
			DataTransferStrategy.TransferData();
		}
		
		#endregion
		
		private void DataTransferStrategy_CanTransferDataChanged(object sender, EventArgs e) {
			// Uses the current property, not the sender, so only the strategy now installed
			// controls the button.
			TransferSourceDataButton.Enabled = DataTransferStrategy.CanTransferData;
		}
	}
}
