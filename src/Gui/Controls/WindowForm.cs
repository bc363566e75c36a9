using System;
using System.Windows.Forms;
using System.Drawing;
using Cytera.Mesa.Gui.Util;
using Cytera.Mesa.Gui.DataContainer;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// A basic window containing a <see cref="StatusBarControl">status bar</see> and up to two <see cref="ToolStripControl">toolstrips</see>. This form is usually used to display documents.
	/// </summary>
	/// <seealso cref="PerspectiveWindow"/>
	public class WindowForm : BaseForm
	{
		private StripControl _MainStripControl;
		private ToolStripControl[] _TopStripControls;
		private StatusBarControl _StatusBarControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="WindowForm"/> class.
		/// </summary>
		/// <param name="contentControl">The control containing the window contents.</param>
		/// <param name="topStripControls">The toolstrip controls at the top of the window.</param>
		/// <param name="statusBarControl">The status bar control displayed at the bottom of the window.</param>
		public WindowForm( Control contentControl, ToolStripControl[] topStripControls, StatusBarControl statusBarControl ) : base( contentControl )
		{
			this.SuspendLayout();

			// A vertical strip fills the form and stacks the toolstrips, the content and the
			// status bar in the order they are added.
			_MainStripControl = new StripControl();
			this._MainStripControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._MainStripControl.Location = new System.Drawing.Point( 0, 0 );
			this._MainStripControl.Orientation = System.Windows.Forms.Orientation.Vertical;
			this._MainStripControl.TabIndex = 0;
			// The strip's layout stays suspended until all children are added, and is resumed near
			// the end of the constructor.
			this._MainStripControl.SuspendLayout();

			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 14 );
			this.ClientSize = new System.Drawing.Size( 640, 520 );
			this.Controls.Add( this._MainStripControl );

			_TopStripControls = topStripControls;
			_StatusBarControl = statusBarControl;

			System.Windows.Forms.Padding newPadding = new System.Windows.Forms.Padding( 5, 5, 5, 5 );

			if ( _TopStripControls != null && _TopStripControls.Length > 0 )
			{
				int toolStripIndex = 0;
				// The last toolstrip gets no bottom border because the content sits directly under
				// it.
				int toolStripLast = _TopStripControls.Length - 1;
				foreach ( ToolStripControl toolStripControl in _TopStripControls )
				{
					_MainStripControl.Controls.Add( toolStripControl );
					_MainStripControl.SetWidthSpring( toolStripControl, true );
					toolStripControl.Margin = System.Windows.Forms.Padding.Empty;
					
					Border border = new Border( 0, System.Drawing.SystemColors.ControlDark );
					if ( toolStripIndex != toolStripLast )
					{
						border.Bottom = 1;
					}
					toolStripControl.Border = border;

					toolStripIndex++;
				}

				// The content keeps a 5-pixel margin on each side, except the top when toolstrips
				// are above it and the bottom when a status bar is below it.
				newPadding.Top = 0;
			}
			// The content control is the only child that springs in height, so it takes all the
			// space the strips leave.
			_MainStripControl.Controls.Add( contentControl );
			_MainStripControl.SetHeightSpring( contentControl, true );
			_MainStripControl.SetWidthSpring( contentControl, true );

			if ( statusBarControl != null )
			{
				statusBarControl.Margin = System.Windows.Forms.Padding.Empty;
				_MainStripControl.Controls.Add( statusBarControl );
				_MainStripControl.SetWidthSpring( statusBarControl, true );
				newPadding.Bottom = 0;
			}

			this.ContentControl.Margin = newPadding;
			this._MainStripControl.ResumeLayout( false );
			this.ResumeLayout( false );

			this.StartPosition = FormStartPosition.Manual;
			// The window is placed at the working area shrunk by 50 pixels on every side, which
			// overrides the 640x520 client size set above.
			Rectangle bounds = SystemInformation.WorkingArea;
			bounds.Inflate( -50, -50 );
			this.Bounds = bounds;
			this.SizeGripStyle = SizeGripStyle.Show;
		}

		/// <summary>
		/// Gets the toolstrip controls at the top of the window.
		/// </summary>
		/// <value>The toolstrip controls at the top of the window.</value>
		public ToolStripControl[] TopStripControls
		{
			get
			{
				return _TopStripControls;
			}
		}

		/// <summary>
		/// Gets the status bar displayed at the bottom of the window.
		/// </summary>
		/// <value>The status bar displayed at the bottom of the window.</value>
		public StatusBarControl StatusBarControl
		{
			get
			{
				return _StatusBarControl;
			}
		}

		/// <summary>
		/// Gets the default status bar label, if any are specified.
		/// </summary>
		/// <value>The default status bar label if any is specified, or null otherwise.</value>
		/// <remarks>The default status bar label is the <see cref="LabelControl">label</see> named "StatusLabelControl" on the <see cref="ToolStripControl">toolstrip</see> named "StatusBar".</remarks>
		public LabelControl StatusLabelControl
		{
			get
			{
				return GetStatusBarLabelControl( "StatusLabelControl" );
			}
		}

		/// <summary>
		/// Gets a status bar toolstrip by name.
		/// </summary>
		/// <param name="name">The name of the toolstrip to retrieve.</param>
		/// <returns>A toolstrip with the specified name if found, or null otherwise.</returns>
		public ToolStripControl GetStatusBarToolStrip( string name )
		{
			if ( this.StatusBarControl == null || this.StatusBarControl.ToolStripControlContainer == null )
			{
				return null;
			}

			// Lookup by name in the container's controls; a missing name or a control of another
			// type gives null.
			return this.StatusBarControl.ToolStripControlContainer.Controls[name] as ToolStripControl;
		}

		/// <summary>
		/// Gets a label on a status bar toolstrip.
		/// </summary>
		/// <param name="labelName">The name of the label to retrieve.</param>
		/// <returns>A label with the specified name if found, or null otherwise.</returns>
		/// <remarks>The default toolstrip used for the "status bar" toolstrip is named "StatusBar."</remarks>
		public LabelControl GetStatusBarLabelControl( string labelName )
		{
			return GetStatusBarLabelControl( "StatusBar", labelName );
		}

		/// <summary>
		/// Gets a label on a status bar toolstrip.
		/// </summary>
		/// <param name="statusBarName">The name of the status bar toolstrip containing the label specified by <paramref name="labelName"/>.</param>
		/// <param name="labelName">The name of the label to retrieve.</param>
		/// <returns>A label with the specified name if found, or null otherwise.</returns>
		public LabelControl GetStatusBarLabelControl( string statusBarName, string labelName )
		{
			ToolStripControl statusBarToolStrip = GetStatusBarToolStrip( statusBarName );
			if ( statusBarToolStrip == null )
			{
				return null;
			}

			return statusBarToolStrip.VirtualControls[labelName] as LabelControl;
		}

		/// <summary>
		/// Updates the status label with the new status of the application.
		/// </summary>
		protected virtual void UpdateDataContainerStatus()
		{
			// Only the form that is currently active updates its label, so inactive windows keep
			// their last status.
			if ( this.StatusLabelControl == null || this.TopLevelControl != Form.ActiveForm )
			{
				return;
			}

			string newText = null;
			Image newImage = null;
			// With no focused container, or a type not handled below, the label is cleared to null
			// text and image.
			if ( this.FocusedDataContainer != null )
			{
				DataListContainer dataListContainer = this.FocusedDataContainer as DataListContainer;
				if ( dataListContainer != null )
				{
					newText = dataListContainer.GetItemCountsString();
					newImage = dataListContainer.DataType.SmallIcon;
				}
				else if ( this.FocusedDataContainer.Control is TreeView )
				{
					TreeView treeView = (TreeView)this.FocusedDataContainer.Control;
					TreeNode selectedNode = treeView.SelectedNode;
					if ( selectedNode != null )
					{
						newText = selectedNode.FullPath;
						int imageIndex = selectedNode.ImageIndex;
						ImageList imageList = treeView.ImageList;
						// The index is range-checked because a node with no image reports a
						// negative index.
						if ( imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count )
						{
							newImage = imageList.Images[imageIndex];
						}
					}
				}
			}
			this.StatusLabelControl.Text = newText;
			this.StatusLabelControl.Image = newImage;

		}

		/// <summary>
		/// Raises the <see cref="BaseForm.FocusedDataContainerDataChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected override void OnFocusedDataContainerDataChanged( EventArgs e )
		{
			// The label is refreshed before listeners run, so they see the updated status.
			UpdateDataContainerStatus();
			base.OnFocusedDataContainerDataChanged( e );
		}

		/// <summary>
		/// Raises the <see cref="BaseForm.FocusedDataContainerSelectedDataChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected override void OnFocusedDataContainerSelectedDataChanged( EventArgs e )
		{
			UpdateDataContainerStatus();
			base.OnFocusedDataContainerSelectedDataChanged( e );
		}

		/// <summary>
		/// Raises the <see cref="Form.Shown"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected override void OnShown( EventArgs e )
		{
			// A layout pass on first show makes up for resuming the strip's layout without one in
			// the constructor.
			this._MainStripControl.PerformLayout();

			base.OnShown( e );
		}

		/// <summary>
		/// Releases all resources used by the <see cref="WindowForm"/>.
		/// </summary>
		/// <param name="disposing">true if called from <see cref="IDisposable.Dispose"/>, false otherwise.</param>
		protected override void Dispose( bool disposing )
		{
			if ( !this.IsDisposed )
			{
				if ( disposing )
				{
					if ( _TopStripControls != null )
					{
						// The toolstrips, status bar and strip are disposed here and set to null,
						// so a later call does not dispose them again.
						foreach ( ToolStripControl toolStrip in this.TopStripControls )
						{
							toolStrip.Dispose();
						}
						_TopStripControls = null;
					}
					if ( _StatusBarControl != null )
					{
						_StatusBarControl.Dispose();
						_StatusBarControl = null;
					}
					if ( _MainStripControl != null )
					{
						_MainStripControl.Dispose();
						_MainStripControl = null;
					}
				}
			}
			base.Dispose( disposing );
		}
	}
}
