/*
 * Panel shown as a separate top-level, topmost tool window that floats as a drop-down for an owner
 * control. Showing, hiding, sizing and placing are delegated to DropDownSupport, which calls back
 * through the ISupportedDropDown hooks and raises the before/after events through them. While
 * shown, an application message filter hides the window on any mouse button press outside its
 * bounds and remembers where that press was. The filter also turns Escape, Enter and Tab key-down
 * messages into events and consumes those messages. Deactivating the owner's form also hides it,
 * and both hiding and disposing remove the filter and the Deactivate handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Controls
{
	public class DropDownWindow : BorderedPanel, IDropDown, DropDownSupport.ISupportedDropDown
	{
		
		//The following two constants were based primarily on the discussion at this webpage:
		//http://support.microsoft.com/?scid=kb%3Ben-us%3B141751&x=14&y=15
		private const int WS_EX_TOOLWINDOW = 128;
		private const int WS_EX_TOPMOST = 8;				

		private const int SW_SHOWNORMAL = 1;

		private DropDownSupport _DropDownSupport;
		private Form _OwnerForm;
		private MessageFilter _MessageFilter;
		/// <summary>
		/// Reset to Point.Empty on every show and set to the cursor position when an outside click
		/// hides the window, so handlers can see where that click was.
		/// </summary>
		private Point _HideCauseMousePosition;
		
		public DropDownWindow()
		{
			_DropDownSupport = new DropDownSupport(this);		
			SetStyle(ControlStyles.Selectable, true);
			// One-pixel border in the system's dark control colour around the content.
			PaddingBorder = new Border(1, SystemColors.ControlDark);
			_MessageFilter = new MessageFilter(this);
		}

		#region Public Properties

		public virtual Control Content
		{
			get
			{
				return _DropDownSupport.Content;
			}
			set
			{
				_DropDownSupport.Content = value;
			}
		}

		public virtual HorizontalAlignment Alignment
		{
			get
			{
				return _DropDownSupport.Alignment;
			}
			set
			{
				_DropDownSupport.Alignment = value;
			}
		}

		public Control OwnerControl
		{
			get
			{
				return _DropDownSupport.OwnerControl;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Point HideCauseMousePosition 
		{
			get
			{
				return _HideCauseMousePosition;
			}
			set
			{
				_HideCauseMousePosition = value;
			}
		}

		#endregion

		#region Protected Properties

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				
				// The tool-window and topmost extended styles plus a zero parent make the control
				// its own top-level window, so it can extend past the owner form and stays above
				// other windows.
				createParams.ExStyle |= (WS_EX_TOOLWINDOW | WS_EX_TOPMOST);
							
				createParams.Parent = System.IntPtr.Zero;
				return createParams;
			}
		}

		#endregion

		#region Public events

		public event CancelEventHandler BeforeShowDropDown;
		public event EventHandler AfterShowDropDown;

		public event CancelEventHandler BeforeHideDropDown;
		public event EventHandler AfterHideDropDown;

		public event EventHandler EscapeKeyDown;
		public event EventHandler EnterKeyDown;
		public event EventHandler TabKeyDown;

		public event SizeEventHandler ContentPreferredSizeCallback;

		#endregion

		#region Public Methods

		public virtual bool ShowDropDown(Control ownerControl)
		{
			return _DropDownSupport.ShowDropDown(ownerControl);
		}

		public virtual bool HideDropDown()
		{
			return _DropDownSupport.HideDropDown();
		}

		public virtual void UpdateSize(Control ownerControl)
		{
			_DropDownSupport.UpdateSize(ownerControl);
		}

		public virtual void UpdateLocation(Control ownerControl)
		{
			_DropDownSupport.UpdateLocation(ownerControl);
		}

		public bool IsVisibleOwner(Control control)
		{
			// True only while the window is visible and the given non-null control is its current
			// owner.
			if(Visible && control != null && OwnerControl == control)
				return true;
			return false;
		}

		#endregion

		#region ISupportedDropDown Members

		void DropDownSupport.ISupportedDropDown.ShowDropDownHook(Control ownerControl)
		{
			// Re-detaches the window from any parent before showing it, so it stays top-level.
			Win32.SetParent(Handle, IntPtr.Zero);
			Win32.ShowWindow(Handle, SW_SHOWNORMAL);
			HideCauseMousePosition = Point.Empty;

			// Removing before adding keeps a single registration of the filter if the window is
			// shown twice without a hide in between.
			Application.RemoveMessageFilter(_MessageFilter);			
			Application.AddMessageFilter(_MessageFilter);			
			
			// Hiding on deactivation works only when the owner's top-level control is a Form;
			// otherwise no Deactivate handler is attached.
			_OwnerForm = ownerControl.TopLevelControl as Form;
			
			if(_OwnerForm != null)
				_OwnerForm.Deactivate += new EventHandler(OwnerForm_Deactivate);
		}

		void DropDownSupport.ISupportedDropDown.HideDropDownHook()
		{
			Visible = false;
			CleanUpAfterHide();
		}

		void DropDownSupport.ISupportedDropDown.UpdateSizeHook(Size size)
		{
			Size = size;
		}

		void DropDownSupport.ISupportedDropDown.UpdateLocationHook(Point location)
		{
			Location = location;
		}

		Size DropDownSupport.ISupportedDropDown.GetContentPreferredSize(Size size)
		{
			// Starts from the proposed size; ContentPreferredSizeCallback handlers may change
			// e.Size, and with no handler the size comes back unchanged.
			SizeEventArgs e = new SizeEventArgs(size);
			OnGetContentPreferredSize(e);
			
			return e.Size;
		}

		void DropDownSupport.ISupportedDropDown.OnBeforeShowDropDown(CancelEventArgs e)
		{
			if(BeforeShowDropDown != null)
				BeforeShowDropDown(this, e);
		}

		void DropDownSupport.ISupportedDropDown.OnAfterShowDropDown(EventArgs e)
		{
			if(AfterShowDropDown != null)
				AfterShowDropDown(this, e);
		}

		void DropDownSupport.ISupportedDropDown.OnBeforeHideDropDown(CancelEventArgs e)
		{
			if(BeforeHideDropDown != null)
				BeforeHideDropDown(this, e);
		}

		void DropDownSupport.ISupportedDropDown.OnAfterHideDropDown(EventArgs e)
		{
			if(AfterHideDropDown != null)
				AfterHideDropDown(this, e);
		}

		System.Windows.Forms.Control.ControlCollection DropDownSupport.ISupportedDropDown.Controls
		{
			get
			{
				return this.Controls;
			}
		}

		System.Drawing.Size DropDownSupport.ISupportedDropDown.Size
		{
			get
			{
				return this.Size;
			}
		}

		#endregion

		#region IDropDown Members


		bool IDropDown.Visible
		{
			get{
				return Visible;
			}
		}

		event EventHandler IDropDown.VisibleChanged
		{
			add {
				VisibleChanged += value;
			}
			remove {
				VisibleChanged -= value;
			}
		}

		#endregion

		#region Protected Methods

		protected virtual void OnGetContentPreferredSize(SizeEventArgs e)
		{
			if(ContentPreferredSizeCallback != null)
			{
				ContentPreferredSizeCallback(this, e);
			}
		}

		protected virtual void OnEscapeKeyDown(EventArgs e)
		{
			if(EscapeKeyDown != null)
				EscapeKeyDown(this, e);
		}

		protected virtual void OnEnterKeyDown(EventArgs e)
		{
			if(EnterKeyDown != null)
				EnterKeyDown(this, e);
		}

		protected virtual void OnTabKeyDown(EventArgs e)
		{
			if(TabKeyDown != null)
				TabKeyDown(this, e);
		}
		
		#endregion

		#region Protected Methods
		
		protected override void Dispose(bool disposing)
		{
			// Beyond the base disposal, this removes the filter and handler and disposes the
			// content control.
			if ( !IsDisposed )
			{
				if ( disposing ) 
				{
					CleanUpAfterHide();
					if(Content != null)
					{
						Content.Dispose();
						Content = null;
					}
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		private class MessageFilter : IMessageFilter
		{
			private DropDownWindow _DropDownWindow;

			public MessageFilter(DropDownWindow owner)
			{
				_DropDownWindow = owner;
			}

			/// <summary>
			/// Watches every message of the application's loop while registered and returns true
			/// only for the three handled keys, which stops their further dispatch.
			/// </summary>
			public bool PreFilterMessage(ref Message m)
			{
				// Filter without a window ignores all messages.
				if(_DropDownWindow == null)
					return false;

				Win32.WM wm = (Win32.WM) m.Msg;
				
				switch(wm)
				{
					case Win32.WM.WM_NCLBUTTONDOWN:
					case Win32.WM.WM_NCRBUTTONDOWN:
					case Win32.WM.WM_NCMBUTTONDOWN:
					case Win32.WM.WM_LBUTTONDOWN:
					case Win32.WM.WM_RBUTTONDOWN:
					case Win32.WM.WM_MBUTTONDOWN:
						
						Point mousePosition = Cursor.Position;
						// Both values are in screen coordinates, because the window has no parent
						// and Cursor.Position is given on the screen.
						if(!_DropDownWindow.Bounds.Contains(mousePosition))
						{
							_DropDownWindow.HideCauseMousePosition = mousePosition;
							_DropDownWindow.HideDropDown();
						}
						break;

					case Win32.WM.WM_KEYFIRST:
						// WM_KEYFIRST has the same value as WM_KEYDOWN, and the low 16 bits of
						// wParam hold the virtual key code.
						Keys key = (Keys) (m.WParam.ToInt32() & 0xFFFF);
						if(key == Keys.Escape)
						{
							_DropDownWindow.OnEscapeKeyDown(EventArgs.Empty);
							return true;
						}
						else if(key == Keys.Return)
						{
							_DropDownWindow.OnEnterKeyDown(EventArgs.Empty);
							return true;
						}
						else if(key == Keys.Tab)
						{
							_DropDownWindow.OnTabKeyDown(EventArgs.Empty);
							return true;
						}
						break;
				}

				return false;
			}
		}

		private void CleanUpAfterHide()
		{
			Application.RemoveMessageFilter(_MessageFilter);	

			// A new delegate for the same method and target removes the handler added on show.
			if(_OwnerForm != null)			
				_OwnerForm.Deactivate -= new EventHandler(OwnerForm_Deactivate);
		}

		private void OwnerForm_Deactivate(object sender, EventArgs e)
		{	
			HideDropDown();
		}		
	}
}
