using System;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;
using Cytera.Mesa.Gui.DataContainer;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// A base class for windows to be derived from. This is an abstract class.
	/// </summary>
	public abstract class BaseForm : Form
	{
		private Control _ContentControl;
		private string _BaseTitleText = null;
		private DataContainer.DataContainer _FocusedDataContainer = null;

		/// <summary>
		/// Occurs when the base title (<see cref="BaseTitleText"/>) of the form has changed.
		/// </summary>
		/// <remarks>The base title is the portion of the title that's common to all forms. It's appended to the form-specific title that's calculated.</remarks>
		public event EventHandler BaseTitleTextChanged;

		/// <summary>
		/// Occurs when the focused data container (<see cref="FocusedDataContainer"/>) of the form has changed.
		/// </summary>
		public event EventHandler FocusedDataContainerChanged;

		/// <summary>
		/// Occurs when the <see cref="DataContainer.DataContainer.DataChanged"/> event has occurred on the current <see cref="FocusedDataContainer"/>.
		/// </summary>
		/// <remarks>This event fires every time the <see cref="DataContainer.DataContainer.DataChanged"/> event occurs on the <see cref="DataContainer.DataContainer"/> returned by the <see cref="FocusedDataContainer"/> property. This event should be handled only in order to track the <see cref="DataContainer.DataContainer.DataChanged"/> event of the current <see cref="FocusedDataContainer"/>, and not in order to track the <see cref="DataContainer.DataContainer.DataChanged"/> event associated with all instances of <see cref="DataContainer.DataContainer"/>.</remarks>
		/// <see cref="FocusedDataContainer"/>
		/// <see cref="DataContainer.DataContainer"/>
		/// <see cref="DataContainer.DataContainer.DataChanged"/>
		public event EventHandler FocusedDataContainerDataChanged;

		/// <summary>
		/// Occurs when the <see cref="DataContainer.DataContainer.SelectedDataChanged"/> event has occurred on the current <see cref="FocusedDataContainer"/>.
		/// </summary>
		/// <remarks>This event fires every time the <see cref="DataContainer.DataContainer.SelectedDataChanged"/> event occurs on the <see cref="DataContainer.DataContainer"/> returned by the <see cref="FocusedDataContainer"/> property. This event should be handled only in order to track the <see cref="DataContainer.DataContainer.SelectedDataChanged"/> event of the current <see cref="FocusedDataContainer"/>, and not in order to track the <see cref="DataContainer.DataContainer.SelectedDataChanged"/> event associated with all instances of <see cref="DataContainer.DataContainer"/>.</remarks>
		/// <see cref="FocusedDataContainer"/>
		/// <see cref="DataContainer.DataContainer"/>
		/// <see cref="DataContainer.DataContainer.SelectedDataChanged"/>
		public event EventHandler FocusedDataContainerSelectedDataChanged;

		/// <summary>
		/// Occurs when the <see cref="DataContainer.DataContainer.DelayedSelectedDataChanged"/> event has occurred on the current <see cref="FocusedDataContainer"/>.
		/// </summary>
		/// <remarks>This event fires every time the <see cref="DataContainer.DataContainer.DelayedSelectedDataChanged"/> event occurs on the <see cref="DataContainer.DataContainer"/> returned by the <see cref="FocusedDataContainer"/> property. This event should be handled only in order to track the <see cref="DataContainer.DataContainer.DelayedSelectedDataChanged"/> event of the current <see cref="FocusedDataContainer"/>, and not in order to track the <see cref="DataContainer.DataContainer.DelayedSelectedDataChanged"/> event associated with all instances of <see cref="DataContainer.DataContainer"/>.</remarks>
		/// <see cref="FocusedDataContainer"/>
		/// <see cref="DataContainer.DataContainer"/>
		/// <see cref="DataContainer.DataContainer.DelayedSelectedDataChanged"/>
		public event EventHandler FocusedDataContainerDelayedSelectedDataChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseForm"/> class.
		/// </summary>
		/// <param name="contentControl">The control containing the content of the window.</param>
		public BaseForm( Control contentControl )
		{
			// Stored for disposal; this class does not add it to Controls, which is left to
			// derived forms.
			_ContentControl = contentControl;

			// Layout is suspended while the painting styles are set, and resumed without a layout
			// pass.
			this.SuspendLayout();
			this.ResizeRedraw = true;
			this.DoubleBuffered = true;
			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
			this.ResumeLayout( false );

			// BaseTitleText is still null here, so this call returns without changing Text; it
			// only takes effect later through the setter.
			UpdateTitleText();

			// The form subscribes to a process-wide notifier, so it stays referenced from there
			// until Dispose unregisters it.
			RegisterWithFocusChangeNotifier();
		}

		/// <summary>
		/// Gets the control containing the contents of this window.
		/// </summary>
		/// <value>The control containing the window contents.</value>
		public Control ContentControl
		{
			get
			{
				return _ContentControl;
			}
		}

		/// <summary>
		/// Gets/sets the base title of this window.
		/// </summary>
		/// <value>The base title of this window.</value>
		/// <remarks>The base title is the portion of the title that's common to all forms. It's appended to the form-specific title that's calculated.</remarks>
		public string BaseTitleText
		{
			get
			{
				return _BaseTitleText;
			}
			set
			{
				// Assigning the same value skips both the title rebuild and the event.
				if ( _BaseTitleText == value )
				{
					return;
				}

				_BaseTitleText = value;
				UpdateTitleText();
				OnBaseTitleTextChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Gets/sets the most recently focused DataContainer.
		/// </summary>
		/// <value>The most recently focused DataContainer.</value>
		public DataContainer.DataContainer FocusedDataContainer
		{
			get
			{
				return _FocusedDataContainer;
			}
			set
			{
				if ( _FocusedDataContainer != value )
				{
					// Handlers are taken off the old container before the field changes, since the
					// unregister step reads the field.
					if ( _FocusedDataContainer != null )
					{
						UnregisterFromFocusedDataContainer();
					}

					_FocusedDataContainer = value;

					if ( _FocusedDataContainer != null )
					{
						RegisterWithFocusedDataContainer();
					}

					// All three data events are raised on a switch, so listeners refresh from the
					// new container, or from none, without waiting for it to fire.
					OnFocusedDataContainerChanged( EventArgs.Empty );
					OnFocusedDataContainerDataChanged( EventArgs.Empty );
					OnFocusedDataContainerSelectedDataChanged( EventArgs.Empty );
					OnFocusedDataContainerDelayedSelectedDataChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets the subtitle text for this form. It is blank by default.
		/// </summary>
		/// <value>The subtitle text for this form.</value>
		/// <remarks>This property is prepended to the <see cref="BaseTitleText"/> value of the form to make up the resulting title. It's typically used to specify the window type, for example "Gallery" or "Logs." This property is a read-only property that returns a value that should be implemented by derived classes. By default, this property returns a null reference.</remarks>
		public virtual string SubTitleText
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Flashes the window title and taskbar icon.
		/// </summary>
		/// <param name="flashCount">The number of times to flash.</param>
		/// <returns>true if the window was not drawn as active before the call; otherwise, false.</returns>
		public bool FlashWindow( ushort flashCount )
		{
			Win32.FLASHWINFO flashInfo = new Win32.FLASHWINFO();
			flashInfo.cbSize = (ushort)System.Runtime.InteropServices.Marshal.SizeOf( flashInfo );
			flashInfo.hwnd = this.Handle;
			// Flags value 15 is passed unchanged to FlashWindowEx; a timeout of 0 lets the system
			// choose the flash rate.
			flashInfo.dwFlags = 15;
			flashInfo.uCount = flashCount;
			flashInfo.dwTimeout = 0;
			// The result is compared to zero, so true means the native call returned 0.
			return Win32.FlashWindowEx( ref flashInfo ) == 0;
		}

		/// <summary>
		/// Updates the title text of the form. The final text of the form is a combination of <see cref="BaseTitleText"/> and <see cref="SubTitleText"/>.
		/// </summary>
		protected void UpdateTitleText()
		{
			// Until a base title is set, the form's Text is left as it is.
			if ( this.BaseTitleText == null )
			{
				return;
			}

			string subTitle = this.SubTitleText;
			// With no subtitle no separator is added; subtitle "Logs" and base "Mesa" give "Logs -
			// Mesa", and no subtitle gives just "Mesa".
			if ( subTitle == null )
			{
				subTitle = "";
			}
			else
			{
				subTitle += " - ";
			}

			this.Text = subTitle + this.BaseTitleText;
		}

		/// <summary>
		/// Registers this object with the focus change notifier.
		/// </summary>
		protected virtual void RegisterWithFocusChangeNotifier()
		{
			// Each call adds a new subscription, so calling it twice means the handler runs twice
			// per focus change.
			FocusChangeNotifier.Instance.FocusChanged += new EventHandler( FocusChangeNotifier_FocusChanged );
		}

		/// <summary>
		/// Unregisters this object from the focus change notifier.
		/// </summary>
		protected virtual void UnregisterFromFocusChangeNotifier()
		{
			FocusChangeNotifier.Instance.FocusChanged -= new EventHandler( FocusChangeNotifier_FocusChanged );
		}

		/// <summary>
		/// Registers this object with the focused data container.
		/// </summary>
		protected virtual void RegisterWithFocusedDataContainer()
		{
			// Nothing is done for a null container, so the setter can call this without its own
			// check.
			if ( this.FocusedDataContainer == null )
			{
				return;
			}

			this.FocusedDataContainer.DataChanged += new EventHandler( FocusedDataContainer_DataChanged );
			this.FocusedDataContainer.SelectedDataChanged += new EventHandler( FocusedDataContainer_SelectedDataChanged );
			this.FocusedDataContainer.DelayedSelectedDataChanged += new EventHandler( FocusedDataContainer_DelayedSelectedDataChanged );
			// The container's control is assumed to be non-null; its disposal clears the focused
			// container so events from a dead control are dropped.
			this.FocusedDataContainer.Control.Disposed += new EventHandler( FocusedDataContainerControl_Disposed );
		}

		/// <summary>
		/// Unregisters this object from the focused data container.
		/// </summary>
		protected virtual void UnregisterFromFocusedDataContainer()
		{
			if ( this.FocusedDataContainer == null )
			{
				return;
			}

			this.FocusedDataContainer.DataChanged -= new EventHandler( FocusedDataContainer_DataChanged );
			this.FocusedDataContainer.SelectedDataChanged -= new EventHandler( FocusedDataContainer_SelectedDataChanged );
			this.FocusedDataContainer.DelayedSelectedDataChanged -= new EventHandler( FocusedDataContainer_DelayedSelectedDataChanged );
			this.FocusedDataContainer.Control.Disposed -= new EventHandler( FocusedDataContainerControl_Disposed );
		}

		/// <summary>
		/// Called when the <see cref="FocusChangeNotifier.FocusChanged"/> event of the <see cref="FocusChangeNotifier"/> occurs.
		/// </summary>
		/// <remarks>This function handles the <see cref="FocusChangeNotifier.FocusChanged"/> event, and updates the property value of <see cref="FocusedDataContainer"/> accordingly.</remarks>
		protected virtual void FocusChangeNotifierFocusChanged()
		{
			// Focus changes in other windows are ignored, so this form keeps its last focused
			// container while inactive.
			if ( this.ContainsFocus )
			{
				DataContainer.DataContainer dataContainer = null;
				Control focusedControl = FocusChangeNotifier.Instance.FocusedControl;
				if ( focusedControl != null )
				{
					// A focused control that the manager does not map gives a null container, as
					// when nothing is focused.
					dataContainer = DataContainerManager.Instance[focusedControl];
				}
				this.FocusedDataContainer = dataContainer;
			}
		}

		/// <summary>
		/// Raises the <see cref="BaseTitleTextChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnBaseTitleTextChanged( EventArgs e )
		{
			if ( BaseTitleTextChanged != null )
			{
				BaseTitleTextChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="FocusedDataContainerChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnFocusedDataContainerChanged( EventArgs e )
		{
			if ( FocusedDataContainerChanged != null )
			{
				FocusedDataContainerChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="FocusedDataContainerDataChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnFocusedDataContainerDataChanged( EventArgs e )
		{
			if ( FocusedDataContainerDataChanged != null )
			{
				FocusedDataContainerDataChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="FocusedDataContainerSelectedDataChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnFocusedDataContainerSelectedDataChanged( EventArgs e )
		{
			if ( FocusedDataContainerSelectedDataChanged != null )
			{
				FocusedDataContainerSelectedDataChanged( this, e );
			}
		}

		/// <summary>
		/// Raises the <see cref="FocusedDataContainerDelayedSelectedDataChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object representing the event parameters.</param>
		protected virtual void OnFocusedDataContainerDelayedSelectedDataChanged( EventArgs e )
		{
			if ( FocusedDataContainerDelayedSelectedDataChanged != null )
			{
				FocusedDataContainerDelayedSelectedDataChanged( this, e );
			}
		}

		/// <summary>
		/// Releases all resources used by the <see cref="BaseForm"/>.
		/// </summary>
		/// <param name="disposing">true if called from <see cref="IDisposable.Dispose"/>, false otherwise.</param>
		protected override void Dispose( bool disposing )
		{
			// Cleanup runs only once even if Dispose is called again.
			if ( !this.IsDisposed )
			{
				if ( disposing )
				{
					if ( this.ContentControl != null )
					{
						// The form owns the content control and disposes it together with itself.
						this.ContentControl.Dispose();
					}
					UnregisterFromFocusChangeNotifier();
					// Going through the setter removes the container handlers and raises the
					// change events one last time.
					FocusedDataContainer = null;
				}
			}
			base.Dispose( disposing );
		}

		private void FocusChangeNotifier_FocusChanged( object sender, EventArgs e )
		{
			FocusChangeNotifierFocusChanged();
		}

		private void FocusedDataContainer_DataChanged( object sender, EventArgs e )
		{
			OnFocusedDataContainerDataChanged( e );
		}

		private void FocusedDataContainer_SelectedDataChanged( object sender, EventArgs e )
		{
			OnFocusedDataContainerSelectedDataChanged( e );
		}

		private void FocusedDataContainer_DelayedSelectedDataChanged( object sender, EventArgs e )
		{
			OnFocusedDataContainerDelayedSelectedDataChanged( e );
		}

		private void FocusedDataContainerControl_Disposed( object sender, EventArgs e )
		{
			// Clearing through the setter unhooks every handler from the disposed control's
			// container.
			FocusedDataContainer = null;
		}
	}
}
