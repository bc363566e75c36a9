/*
 * Extends the action-button field with an IDropDown that it can open and close. The field
 * subscribes to the drop-down's events only while it is trying to show it or owns it: ShowDropDown
 * registers, and a failed show or the drop-down turning invisible unregisters. The relayed events
 * become this field's own show and hide events and drive virtual hooks that subclasses override to
 * veto a show or accept a value. ReadOnly and TextEditable together decide whether the inner text
 * box accepts typing, and the button is shown only while the field is not read-only.
 */
namespace Cytera.Mesa.Gui.Controls
{
    using System.Runtime.CompilerServices;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using static Cytera.Mesa.Gui.Util.Win32;


    [DefaultProperty("Text"), DefaultEvent("TextChanged")]    
    public abstract class DropDownTextControl : ActionButtonTextControl
    {
        // constants
        public const Keys ShowDropDownKeys = Keys.Down;

        // member vars
        private IDropDown _DropDown = null;
        /// <summary>
        /// _ReadOnly holds only the value set through ReadOnly. The inner box's base.ReadOnly is
        /// true whenever _ReadOnly is true or _TextEditable is false.
        /// </summary>
        private bool _TextEditable = false;
        private bool _ReadOnly     = false;
        private bool _Clearable    = false;

        public DropDownTextControl(IDropDown dropDown)
        {
            // TextEditable is assigned even though the field already holds false, because only the
            // setter makes the inner box read-only. ReadOnly is still false at this point, so the
            // setter does apply it.
            _DropDown                   = dropDown;
            ActionButtonImageType       = ImageType.DropDown;
            TextEditable                = false;
        }

        // Overrides

        public override bool ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                _ReadOnly = value;
                // Example: with TextEditable false, setting ReadOnly to false keeps the base
                // read-only, so typing stays blocked, but the button is shown. Setting ReadOnly to
                // true locks the box and hides the button either way.
                if(value == true)
                    base.ReadOnly = true;
                else
                    base.ReadOnly = !TextEditable;
                // The inner text box of a field that is not TextEditable is read-only already and
                // raises no ReadOnlyChanged, so the button follows ReadOnly here as well.
                ActionButtonControl.Visible = (value == false);
            }
        }

        // Properties

        [Category("Behavior"), DefaultValue(false)]
        public virtual bool TextEditable
        {
            get
            {
                return _TextEditable;
            }
            set
            {
                _TextEditable = value;
                
                // While the field is read-only, the box stays locked whatever the value is.
                // Clearing ReadOnly later re-applies !TextEditable through the ReadOnly setter.
                if(ReadOnly == false)
                    base.ReadOnly = !value;
            }
        }

        [Category("Behavior"), DefaultValue(false)]
        public bool Clearable
        {
            get
            {
                return _Clearable;
            }
            set
            {
                _Clearable = value;
            }
        }
        
        [Category("Drop Down")]
        protected IDropDown DropDown
        {
            get
            {
                return _DropDown;
            }
        }

        [Category("Drop Down")]
        protected Control DropDownContent
        {
            get
            {
                if(DropDown != null)
                    return DropDown.Content;
                else
                    return null;
            }
        }

        [Category("Drop Down")]
        protected virtual Size DropDownContentPreferredSize
        {
            get
            {
                // Reads DropDown.Content without a null check. Its caller here, the preferred-size
                // callback, checks Content first. By default the content's current size is
                // reported unchanged.
                Size size = DropDown.Content.Size;
                return size;
            }
        }

        // Events

        // BeforeShowDropDown event
        private CancelEventHandler _BeforeShowDropDown;
        public event CancelEventHandler BeforeShowDropDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _BeforeShowDropDown += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _BeforeShowDropDown -= value; }
        }
        protected virtual void OnBeforeShowDropDown(CancelEventArgs e)
        {
            if(_BeforeShowDropDown != null)
                _BeforeShowDropDown(this, e);            
        }

        // AfterShowDropDown event
        private EventHandler _AfterShowDropDown;
        public event EventHandler AfterShowDropDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _AfterShowDropDown += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _AfterShowDropDown -= value; }
        }
        protected virtual void OnAfterShowDropDown(EventArgs e)
        {
            if(_AfterShowDropDown != null)
                _AfterShowDropDown(this, e);            
        }

        // BeforeHideDropDown event
        private CancelEventHandler _BeforeHideDropDown;
        public event CancelEventHandler BeforeHideDropDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _BeforeHideDropDown += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _BeforeHideDropDown -= value; }
        }
        protected virtual void OnBeforeHideDropDown(CancelEventArgs e)
        {
            if(_BeforeHideDropDown != null)
                _BeforeHideDropDown(this, e);            
        }

        // AfterHideDropDown event
        private EventHandler _AfterHideDropDown;
        public event EventHandler AfterHideDropDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _AfterHideDropDown += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _AfterHideDropDown -= value; }
        }
        protected virtual void OnAfterHideDropDown(EventArgs e)
        {
            if(_AfterHideDropDown != null)
                _AfterHideDropDown(this, e);            
        }

        // Methods

        public virtual bool ShowDropDown()
        {
            if(DropDown == null)
                return false;

            // Already open for this control (Down pressed while open): its handlers stay
            // registered once.
            if(IsVisibleDropDownOwner())
                return true;

            // Handlers are attached before the show call, so the drop-down's BeforeShowDropDown
            // and AfterShowDropDown reach this field during that call. If the show fails they are
            // removed again, so a later attempt does not register them twice.
            RegisterWithDropDown();
            
            bool result = DropDown.ShowDropDown(this);
            if(result == false)
            {
                UnregisterFromDropDown();
            }
            
            return result; 
        }

        public virtual bool HideDropDown()
        {
            // Only the current owner hides the drop-down. When another field owns it or it is
            // closed, nothing is done and true is reported. The handlers are removed in
            // DropDown_VisibleChanged once the drop-down turns invisible, not here.
            if(IsVisibleDropDownOwner() == false)
                return true;

            return DropDown.HideDropDown();
        }

        public virtual bool IsVisibleDropDownOwner()
        {
            return (DropDown != null && DropDown.IsVisibleOwner(this));
        }


        protected virtual void RegisterWithDropDown()
        {
            DropDown.BeforeShowDropDown += new CancelEventHandler(DropDown_BeforeShowDropDown);
            DropDown.AfterShowDropDown  += new EventHandler(DropDown_AfterShowDropDown);
            DropDown.BeforeHideDropDown += new CancelEventHandler(DropDown_BeforeHideDropDown);
            DropDown.AfterHideDropDown  += new EventHandler(DropDown_AfterHideDropDown);
            DropDown.ContentPreferredSizeCallback += new SizeEventHandler(DropDown_ContentPreferredSizeCallback);
            DropDown.EscapeKeyDown      += new EventHandler(DropDown_EscapeKeyDown);
            DropDown.EnterKeyDown       += new EventHandler(DropDown_EnterKeyDown);
            DropDown.TabKeyDown         += new EventHandler(DropDown_TabKeyDown);
            DropDown.VisibleChanged     += new EventHandler(DropDown_VisibleChanged);
        }

        protected virtual void UnregisterFromDropDown()
        {
            // Removal works with fresh delegate instances because delegates compare equal when
            // their target and method match.
            DropDown.BeforeShowDropDown -= new CancelEventHandler(DropDown_BeforeShowDropDown);
            DropDown.AfterShowDropDown  -= new EventHandler(DropDown_AfterShowDropDown);
            DropDown.BeforeHideDropDown -= new CancelEventHandler(DropDown_BeforeHideDropDown);
            DropDown.AfterHideDropDown  -= new EventHandler(DropDown_AfterHideDropDown);
            DropDown.ContentPreferredSizeCallback -= new SizeEventHandler(DropDown_ContentPreferredSizeCallback);
            DropDown.EscapeKeyDown      -= new EventHandler(DropDown_EscapeKeyDown);
            DropDown.EnterKeyDown       -= new EventHandler(DropDown_EnterKeyDown);
            DropDown.TabKeyDown         -= new EventHandler(DropDown_TabKeyDown);
            DropDown.VisibleChanged     -= new EventHandler(DropDown_VisibleChanged);
        }

        protected override void OnReadOnlyChanged(EventArgs e) 
        {
            base.OnReadOnlyChanged(e);
            // Runs when the base reports a ReadOnly change. The button follows this field's
            // ReadOnly rather than the inner box's, so a field that is only non-editable keeps its
            // button.
            ActionButtonControl.Visible = (ReadOnly==false);
        }

        protected virtual bool HandleBeforeShowDropDown()
        {
            // By default every show proceeds. An override that returns false cancels the show,
            // because DropDown_BeforeShowDropDown turns that result into e.Cancel.
            return true;
        }

        protected virtual void HandleAfterHideDropDown()
        {
        }

        protected void AcceptDropDownValue()
        {
            // The drop-down is asked to hide first. The hook then runs only for an enabled,
            // writable field, so Enter on a read-only field closes the drop-down without taking
            // its value.
            HideDropDown();

            if(Enabled && ReadOnly == false)
                AcceptDropDownValueHook();
        }

        protected virtual void AcceptDropDownValueHook()
        {
        }

        protected virtual void DropDownTabKey()
        {
        }

        protected virtual void HandleDropDownVisibilityToggleKeys(KeyEventArgs e)
        {
            // KeyData includes modifier keys, so only a bare Down opens the drop-down; Alt+Down or
            // Shift+Down do not match.
            if(e.KeyData == Keys.Down)
                ShowDropDown();
        }

        protected override bool TextBoxWndProc(ref Message m)
        {
            // In a field that cannot be typed into but may be cleared, Backspace on WM_KEYDOWN
            // empties both Data and Text. It then returns true without passing the message to the
            // base handler. All other messages, and all other fields, use the base handling.
            if(TextEditable == false && Clearable == true)
            {
                switch((WM)m.Msg)
                {
                    case WM.WM_KEYDOWN:
                        Keys keyCode = (Keys)m.WParam.ToInt32();
                        if(keyCode == Keys.Back)
                        {
                            Data = null;
                            Text = null;
                            return true;
                        }
                        break;
                }
            }

            return base.TextBoxWndProc(ref m);
        }

        protected override void OnTextKeyDown(KeyEventArgs e)
        {
            HandleDropDownVisibilityToggleKeys(e);
            base.OnTextKeyDown(e);
        }

        protected override void OnIconDrag(EventArgs e)
        {
            // Any drop-down this field owns is closed before the base handles the drag; the same
            // order is used for data changes below.
            HideDropDown();
            base.OnIconDrag(e);
        }

        protected override void OnDataChanged(EventArgs e)
        {
            HideDropDown();
            base.OnDataChanged(e);
        }

        private void DropDown_ContentPreferredSizeCallback(object sender, SizeEventArgs e)
        {
            if(DropDown.Content != null)
            {
                e.Size = DropDownContentPreferredSize;
            }
        }

        private void DropDown_BeforeShowDropDown(object sender, CancelEventArgs e)
        {
            // Public subscribers see the request first. The subclass hook is consulted only if
            // none of them cancelled, and a false from the hook cancels the show.
            OnBeforeShowDropDown(e);
            if(e.Cancel == false)
            {
                e.Cancel = !HandleBeforeShowDropDown();
            }
        }

        private void DropDown_AfterShowDropDown(object sender, EventArgs e)
        {
            OnAfterShowDropDown(e);
        }

        private void DropDown_BeforeHideDropDown(object sender, CancelEventArgs e)
        {
            OnBeforeHideDropDown(e);
        }

        private void DropDown_AfterHideDropDown(object sender, EventArgs e)
        {
            OnAfterHideDropDown(e);
        }

        private void DropDown_EnterKeyDown(object sender, EventArgs e)
        {
            AcceptDropDownValue();
        }

        private void DropDown_EscapeKeyDown(object sender, EventArgs e)
        {
            // Escape closes the drop-down without calling AcceptDropDownValueHook, unlike Enter.
            HideDropDown();
        }

        private void DropDown_TabKeyDown(object sender, EventArgs e)
        {
            // Tab only calls the DropDownTabKey hook, which does nothing by default, so the
            // drop-down stays open unless an override closes it.
            DropDownTabKey();
        }

        private void DropDown_VisibleChanged(object sender, EventArgs e)
        {
            // The button's active state follows ownership, both when the drop-down appears and
            // when it goes away.
            ActionButtonControl.Active = IsVisibleDropDownOwner();
            if(DropDown.Visible == false)
            {
                // The drop-down's AfterHideDropDown follows this and no longer reaches the field,
                // so the field raises its own here, once per hide.
                UnregisterFromDropDown();
                // HandleAfterHideDropDown runs before the public AfterHideDropDown, so subclass
                // cleanup is done before subscribers are told.
                HandleAfterHideDropDown();
                OnAfterHideDropDown(EventArgs.Empty);
            }
        }
    }
}
