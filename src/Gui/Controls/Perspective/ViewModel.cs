using System;
namespace Cytera.Mesa.Gui.Controls.Perspective
{
	/// <summary>
	/// Model for an object derived from <see cref="View"/>. Used internally by the <see cref="Perspective"/> class.
	/// </summary>
	public class ViewModel : DisposeNotifier
	{
		private View _View;
		private ViewControl _ViewControl;
		private string _Title;
		private string _ShortTitle;
		private System.Drawing.Image _TitleImage;
		private bool _Active;
		private bool _Modified;
		private bool _ReadOnly;
		private string _Name;
		private string _DisplayName;
		private PaneModel _PaneModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewModel"/> class.
		/// </summary>
		/// <param name="view">The view corresponding to this model.</param>
		public ViewModel( View view )
		{
			// The view must not be null here, since its display name is read immediately to seed
			// the title.
			_View = view;
			// Only the title is seeded; ShortTitle, Name and DisplayName stay null until set, so
			// ShortTitleWithStatusIndicators starts out null.
			_Title = view.DisplayName;
			_Active = false;
		}

		/// <summary>
		/// Gets the corresponding view.
		/// </summary>
		/// <value>The view.</value>
		public View View
		{
			get
			{
				return _View;
			}
		}

		/// <summary>
		/// Gets the view control associated with this model.
		/// </summary>
		/// <value>The associated view control, or null if none has been created.</value>
		public ViewControl ViewControl
		{
			get
			{
				return _ViewControl;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PaneModel"/> that owns this object.
		/// </summary>
		/// <value>The <see cref="PaneModel"/> that owns this object.</value>
		public PaneModel PaneModel
		{
			get
			{
				return _PaneModel;
			}
			set
			{
				// Reassigning the same pane raises nothing, so PaneModelChanged fires only on a
				// real change, including a change to or from null.
				if ( _PaneModel != value )
				{
					_PaneModel = value;
					OnPaneModelChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="PaneControl"/> that owns this object.
		/// </summary>
		/// <value>The <see cref="PaneControl"/> that owns this object.</value>
		public PaneControl PaneControl
		{
			get
			{
				if ( this.PaneModel == null )
				{
					return null;
				}
				else
				{
					return this.PaneModel.PaneControl;
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="PerspectiveWindow"/> that owns this object.
		/// </summary>
		/// <value>The <see cref="PerspectiveWindow"/> that owns this object.</value>
		public PerspectiveWindow PerspectiveWindow
		{
			get
			{
				// Null until the model is placed in a pane; the window is found through the pane
				// control's top-level control, so it is also null when that top level is not a
				// PerspectiveWindow.
				if ( this.PaneControl == null )
				{
					return null;
				}
				else
				{
					return this.PaneControl.TopLevelControl as PerspectiveWindow;
				}
			}
		}

		/// <summary>
		/// Gets/sets the title displayed at the top of the view container.
		/// </summary>
		/// <value>The title displayed at the top of the view container.</value>
		public string Title
		{
			get
			{
				return _Title;
			}
			set
			{
				// Both title events are raised because the decorated title is derived from this
				// one; listeners of either stay in step.
				if ( _Title != value )
				{
					_Title = value;
					OnTitleChanged( EventArgs.Empty );
					OnTitleWithStatusIndicatorsChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets the title with status indicators appended.
		/// </summary>
		/// <value>The title with status indicators appended.</value>
		public string TitleWithStatusIndicators
		{
			get
			{
				return this.AddStatusIndicatorsToTitle( this.Title );
			}
		}

		/// <summary>
		/// Gets/sets the title displayed at the top of an inactive container.
		/// </summary>
		/// <value>The title displayed a the top of an inactive container.</value>
		public string ShortTitle
		{
			get
			{
				return _ShortTitle;
			}
			set
			{
				// The short title gets the same pair of events as Title, for the same reason.
				if ( _ShortTitle != value )
				{
					_ShortTitle = value;
					OnShortTitleChanged( EventArgs.Empty );
					OnShortTitleWithStatusIndicatorsChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets the short title with status indicators appended.
		/// </summary>
		/// <value>The short title with status indicators appended.</value>
		public string ShortTitleWithStatusIndicators
		{
			get
			{
				return this.AddStatusIndicatorsToTitle( this.ShortTitle );
			}
		}

		/// <summary>
		/// Gets/sets the title image.
		/// </summary>
		/// <value>The title image.</value>
		/// <remarks>If <see cref="TitleImage"/> is set to a non-null value, it overrides the small icon of the associated view.</remarks>
		/// <seealso cref="View.UseFileIcon"/>
		public System.Drawing.Image TitleImage
		{
			get
			{
				// A null stored image falls back to the view's small icon, so setting null
				// restores the default rather than clearing the icon.
				if ( _TitleImage != null )
				{
					return _TitleImage;
				}
				else
				{
					return this.View.SmallIcon;
				}
			}
			set
			{
				// No event fires when the fallback icon itself changes, only when the stored
				// override changes.
				if ( _TitleImage != value )
				{
					_TitleImage = value;
					OnTitleImageChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets/sets a value that determines whether the view should be active.
		/// </summary>
		/// <value>True if this view is active, false otherwise.</value>
		/// <remarks>Only one view in a <see cref="PerspectiveWindow"/> can be active at one time.</remarks>
		public bool Active
		{
			get
			{
				return _Active;
			}
			set
			{
				// Setting Active does not deactivate other views; keeping one active view per
				// window is left to the caller.
				if ( _Active != value )
				{
					_Active = value;
					OnActiveChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets/sets a value indicating whether this view is in the modified state.
		/// </summary>
		/// <value>True if modified, false otherwise.</value>
		public bool Modified
		{
			get
			{
				return _Modified;
			}
			set
			{
				if ( _Modified != value )
				{
					// Both decorated titles get an event too, since the modified marker appears
					// in each.
					_Modified = value;
					OnModifiedChanged( EventArgs.Empty );
					OnTitleWithStatusIndicatorsChanged( EventArgs.Empty );
					OnShortTitleWithStatusIndicatorsChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets/sets a value indicating whether this view is in the read-only state.
		/// </summary>
		/// <value>True if read-only, false otherwise.</value>
		public bool ReadOnly
		{
			get
			{
				return _ReadOnly;
			}
			set
			{
				if ( _ReadOnly != value )
				{
					// As with Modified, both decorated titles are announced as changed.
					_ReadOnly = value;
					OnReadOnlyChanged( EventArgs.Empty );
					OnTitleWithStatusIndicatorsChanged( EventArgs.Empty );
					OnShortTitleWithStatusIndicatorsChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets/sets the name of this view.
		/// </summary>
		/// <value>The name of this view.</value>
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if ( _Name != value )
				{
					_Name = value;
					OnNameChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets/sets the display name of this view.
		/// </summary>
		/// <value>The display name of this view.</value>
		public string DisplayName
		{
			get
			{
				return _DisplayName;
			}
			set
			{
				if ( _DisplayName != value )
				{
					_DisplayName = value;
					OnDisplayNameChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Occurs when the title (<see cref="Title"/>) has changed.
		/// </summary>
		public event EventHandler TitleChanged;

		/// <summary>
		/// Occurs when the title (<see cref="TitleWithStatusIndicators"/>) has changed.
		/// </summary>
		public event EventHandler TitleWithStatusIndicatorsChanged;

		/// <summary>
		/// Occurs when the short title (<see cref="ShortTitle"/>) has changed.
		/// </summary>
		public event EventHandler ShortTitleChanged;

		/// <summary>
		/// Occurs when the short title (<see cref="ShortTitleWithStatusIndicators"/>) has changed.
		/// </summary>
		public event EventHandler ShortTitleWithStatusIndicatorsChanged;

		/// <summary>
		/// Occurs when the title image (<see cref="TitleImage"/>) has changed.
		/// </summary>
		public event EventHandler TitleImageChanged;

		/// <summary>
		/// Occurs when the active state (<see cref="Active"/>) of this view has changed.
		/// </summary>
		public event EventHandler ActiveChanged;

		/// <summary>
		/// Occurs when the modified state (<see cref="Modified"/>) of this view has changed.
		/// </summary>
		public event EventHandler ModifiedChanged;

		/// <summary>
		/// Occurs when the read-only state (<see cref="ReadOnly"/>) of this view has changed.
		/// </summary>
		public event EventHandler ReadOnlyChanged;

		/// <summary>
		/// Occurs when the name (<see cref="Name"/>) of this view has changed.
		/// </summary>
		public event EventHandler NameChanged;

		/// <summary>
		/// Occurs when the display name (<see cref="DisplayName"/>) of this view has changed.
		/// </summary>
		public event EventHandler DisplayNameChanged;

		/// <summary>
		/// Occurs when the pane that owns this view model (<see cref="PaneModel"/>) has changed.
		/// </summary>
		public event EventHandler PaneModelChanged;

		/// <summary>
		/// Occurs when the view control is created.
		/// </summary>
		public event EventHandler ViewControlCreated;

		/// <summary>
		/// Occurs when the view is about to be closed.
		/// </summary>
		/// <remarks>Add an event handler to this event to warn the user that the view is about to be closed. The event handler can request that the view not be closed by canceling the event.</remarks>
		public event System.ComponentModel.CancelEventHandler Closing;

		#region Methods

		/// <summary>
		/// Closes the view.
		/// </summary>
		public void Close()
		{
			// A fresh args object starts uncancelled, so with no Closing handlers the close always
			// goes ahead.
			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
			this.OnClosing( e );
			// A cancel is reported by throwing rather than by a return value, so callers must
			// catch AbortedException to respect a handler's veto.
			if ( e.Cancel )
			{
				throw new AbortedException();
			}
		}

		/// <summary>
		/// Called when the window displaying this view is closed.
		/// </summary>
		/// <remarks>Override this method to perform any operations when the window displaying this view is closed.</remarks>
		public virtual void WindowClosed()
		{
		}

		/// <summary>
		/// Called to activate a view and bring it forward. This method activates the view and the perspective owner window (restoring it if necessary) and makes this view active.
		/// </summary>
		public virtual void FullyActivate()
		{
			// The view is marked active before its pane, so ActiveChanged handlers run while the
			// pane may still be inactive.
			this.Active = true;

			if ( this.PaneModel != null )
			{
				this.PaneModel.Active = true;
			}

			if ( this.PerspectiveWindow != null )
			{
				// A minimized window is restored first, since activating it alone would leave it
				// minimized.
				if ( this.PerspectiveWindow.WindowState == System.Windows.Forms.FormWindowState.Minimized )
				{
					this.PerspectiveWindow.WindowState = System.Windows.Forms.FormWindowState.Normal;
				}
				this.PerspectiveWindow.Activate();
			}
		}

		/// <summary>
		/// Called when the view control is created. Override this to perform operations when the view control is created.
		/// </summary>
		protected virtual void UpdateViewControl()
		{
		}

		/// <summary>
		/// Raises the <see cref="TitleChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnTitleChanged( EventArgs e )
		{
			if ( TitleChanged != null )
			{
				TitleChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="TitleWithStatusIndicatorsChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnTitleWithStatusIndicatorsChanged( EventArgs e )
		{
			if ( TitleWithStatusIndicatorsChanged != null )
			{
				TitleWithStatusIndicatorsChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="ShortTitleChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnShortTitleChanged( EventArgs e )
		{
			if ( ShortTitleChanged != null )
			{
				ShortTitleChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="ShortTitleWithStatusIndicatorsChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnShortTitleWithStatusIndicatorsChanged( EventArgs e )
		{
			if ( ShortTitleWithStatusIndicatorsChanged != null )
			{
				ShortTitleWithStatusIndicatorsChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="TitleImageChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnTitleImageChanged( EventArgs e )
		{
			if ( TitleImageChanged != null )
			{
				TitleImageChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="ActiveChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnActiveChanged( EventArgs e )
		{
			if ( ActiveChanged != null )
			{
				ActiveChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="ModifiedChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnModifiedChanged( EventArgs e )
		{
			if ( ModifiedChanged != null )
			{
				ModifiedChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="ReadOnlyChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnReadOnlyChanged( EventArgs e )
		{
			if ( ReadOnlyChanged != null )
			{
				ReadOnlyChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="NameChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnNameChanged( EventArgs e )
		{
			if ( NameChanged != null )
			{
				NameChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="DisplayNameChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnDisplayNameChanged( EventArgs e )
		{
			if ( DisplayNameChanged != null )
			{
				DisplayNameChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="PaneModelChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnPaneModelChanged( EventArgs e )
		{
			if ( PaneModelChanged != null )
			{
				PaneModelChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="ViewControlCreated"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnViewControlCreated( EventArgs e )
		{
			if ( ViewControlCreated != null )
			{
				ViewControlCreated( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="Closing"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnClosing( System.ComponentModel.CancelEventArgs e )
		{
			if ( Closing != null )
			{
				Closing( this, e );
			}
		}

		/// <summary>
		/// The control is stored before the event is raised so that handlers and UpdateViewControl
		/// see it through ViewControl.
		/// </summary>
		internal void SetCreatedViewControl( ViewControl viewControl )
		{
			_ViewControl = viewControl;
			this.OnViewControlCreated( EventArgs.Empty );
			this.UpdateViewControl();
		}

		private string AddStatusIndicatorsToTitle( string titleText )
		{
			// A null title stays null instead of becoming just the markers.
			if ( titleText != null )
			{
				// Markers are appended in a fixed order: a title "Report" that is modified and
				// read-only becomes "Report * (Read Only)".
				if ( this.Modified )
				{
					titleText += " *";
				}
				if ( this.ReadOnly )
				{
					titleText += " (Read Only)";
				}
			}
			return titleText;
		}

		#endregion
	}
}
