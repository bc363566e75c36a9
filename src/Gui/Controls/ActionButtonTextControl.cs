/*
 * Builds a single-line text field with a small square button beside the text. The button can show
 * a drop-down arrow, an ellipsis or a caller-supplied image. The button is a ButtonControl held as
 * a virtual control of the base text control. Private handlers catch its mouse, click, visibility
 * and enabled events and raise them again as ActionButton* events, with the text control as
 * sender. Most ActionButton* properties pass straight through to the button. The image type is
 * kept here and decides which shared image the button shows, and layout keeps the button as wide
 * as it is tall.
 */
namespace Cytera.Mesa.Gui.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    
    using Cytera.Mesa.Gui.Util;
    using static Cytera.Mesa.Gui.Util.Win32;

    [DefaultEvent("TextChanged")]
    public class ActionButtonTextControl : TextControl
    {
        // constants
        public new enum ImageType
        {
            /// <summary>
            /// DropDown and Ellipsis map to the two shared images that the static constructor
            /// loads. The enum is declared new, so within this class hierarchy ImageType means this
            /// enum and not the inherited member of that name.
            /// </summary>
            DropDown,
            Ellipsis,
            /// <summary>
            /// Custom has no built-in image, so the button keeps whatever image
            /// ActionButtonCustomImage gave it.
            /// </summary>
            Custom
        }

        // static vars
        private static readonly Image DropDownButtonImage;
        /// <summary>
        /// Both images are shared by every instance and assigned only in the static constructor.
        /// The image-type setter hands these same objects to each button.
        /// </summary>
        private static readonly Image EllipsisButtonImage;

        // member vars
        private ButtonControl _ActionButtonControl = null;
        /// <summary>
        /// Starts as DropDown, but the button has no image until the constructor assigns
        /// ActionButtonImageType, because only that setter looks the image up.
        /// </summary>
        private ImageType _ActionButtonImageType = ImageType.DropDown;


        /// <summary>
        /// Runs once, before the type is first used. The SystemColors values passed to the helper
        /// are read at that moment, and this class does not reload the images if system colours
        /// change later.
        /// </summary>
        static ActionButtonTextControl()
        {
            DropDownButtonImage = ImageUtils.LoadImageResourceWithColorReplacement(typeof(ActionButtonTextControl), "Resources.Images.ActionButtonTextControl.ArrowDown.png"
                                                                                    , SystemColors.ControlDark, SystemColors.Window);

            EllipsisButtonImage = ImageUtils.LoadImageResourceWithColorReplacement(typeof(ActionButtonTextControl), "Resources.Images.ActionButtonTextControl.Ellipsis.png"
                                                                                    , SystemColors.ControlDark, SystemColors.Window);
        }

        /// <summary>
        /// The button is created before any ActionButton* property is touched, since every one of
        /// them dereferences _ActionButtonControl. Until this assignment the field is null, which
        /// is why OnLayout checks it.
        /// </summary>
        public ActionButtonTextControl()
        {
            _ActionButtonControl = new ButtonControl();
            // The active border is read, changed and written back. The button's active border thus
            // takes this field's Border colour, whether the property returns a copy or the stored
            // value.
            Border border = _ActionButtonControl.ActiveBorder;
            border.Color = Border.Color;
            _ActionButtonControl.ActiveBorder = border;
            _ActionButtonControl.DrawImageShadowWhenActive = false;
            
            // Layout is suspended while the button is added and configured. ResumeLayout(false)
            // lifts the suspension without forcing a layout pass right away.
            SuspendLayout();

            VirtualControls.Add(_ActionButtonControl);
            // Each button event is relayed through a private handler to the matching protected
            // On... method. Subscribers to the ActionButton* events therefore receive this text
            // control as sender instead of the button.
            _ActionButtonControl.Click += new EventHandler(ActionButtonControl_Click);
            _ActionButtonControl.VisibleChanged += new EventHandler(ActionButtonControl_VisibleChanged);
            _ActionButtonControl.EnabledChanged += new EventHandler(ActionButtonControl_EnabledChanged);
            _ActionButtonControl.MouseUp += new MouseEventHandler(ActionButtonControl_MouseUp);
            _ActionButtonControl.MouseEnter += new EventHandler(ActionButtonControl_MouseEnter);
            _ActionButtonControl.MouseHover += new EventHandler(ActionButtonControl_MouseHover);
            _ActionButtonControl.DoubleClick += new EventHandler(ActionButtonControl_DoubleClick);
            _ActionButtonControl.MouseMove += new MouseEventHandler(ActionButtonControl_MouseMove);
            _ActionButtonControl.MouseLeave += new EventHandler(ActionButtonControl_MouseLeave);
            _ActionButtonControl.MouseDown += new MouseEventHandler(ActionButtonControl_MouseDown);

            // The height spring lets the button follow the field's height, and OnLayout then
            // copies that height into its width.
            SetHeightSpring(_ActionButtonControl, true);
            _ActionButtonControl.Margin = new Padding(1, -1, -1, -1);

            ActionButtonVisible     = true;
            ActionButtonEnabled     = true;
            // Assigned even though the field already holds DropDown, because only the setter puts
            // the arrow image on the button.
            ActionButtonImageType   = ImageType.DropDown;
            _ActionButtonControl.BackColor = Color.Empty;

            ResumeLayout(false);
        }


        #region Properties

        [Category("ActionButton"), DefaultValue(true)]
        public virtual bool ActionButtonEnabled
        {
            get
            {
                return _ActionButtonControl.Enabled;
            }
            set
            {
                _ActionButtonControl.Enabled = value;
            }
        }

        [Category("ActionButton"), DefaultValue(true)]
        public virtual bool ActionButtonVisible
        {
            get
            {
                return _ActionButtonControl.Visible;
            }
            set
            {
                _ActionButtonControl.Visible = value;
            }
        }

        [Browsable(true)]
        [Category("ActionButton")]
        [Bindable(BindableSupport.Yes)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Color ActionButtonActiveBackColor
        {
            get
            {
                return _ActionButtonControl.ActiveBackColor;
            }
            set
            {
                _ActionButtonControl.ActiveBackColor = value;
            }
        }

        [Browsable(true)]
        [Category("ActionButton")]
        [Bindable(BindableSupport.Yes)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Color ActionButtonInactiveBackColor
        {
            get
            {
                return _ActionButtonControl.InactiveBackColor;
            }
            set
            {
                _ActionButtonControl.InactiveBackColor = value;
            }
        }

        [Browsable(true)]
        [Category("ActionButton")]
        [Bindable(BindableSupport.Yes)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Border ActionButtonActiveBorder
        {
            get
            {
                return _ActionButtonControl.ActiveBorder;
            }
            set
            {
                _ActionButtonControl.ActiveBorder = value;
            }
        }

        [Browsable(true)]
        [Category("ActionButton")]
        [Bindable(BindableSupport.Yes)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Border ActionButtonInactiveBorder
        {
            get
            {
                return _ActionButtonControl.InactiveBorder;
            }
            set
            {
                _ActionButtonControl.InactiveBorder = value;
            }
        }

        [Browsable(true)]
        [Category("ActionButton")]
        [Bindable(BindableSupport.Yes)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual Image ActionButtonCustomImage
        {
            get
            {
                // An image is reported only in Custom mode. In DropDown or Ellipsis mode the
                // button shows a shared built-in image, and null is returned instead of it.
                if(ActionButtonImageType == ImageType.Custom)
                    return _ActionButtonControl.Image;
                else
                    return null;
            }
            set
            {
                // In Custom mode any value, null included, goes to the button. In other modes a
                // null is ignored and the built-in image stays, while a non-null image switches
                // the type to Custom, whose setter leaves the image alone. Example: with the type
                // at Ellipsis, setting image X shows X and makes the type Custom. Setting the type
                // back to Ellipsis later replaces X with the ellipsis image, and the getter then
                // returns null.
                if(ActionButtonImageType == ImageType.Custom)
                    _ActionButtonControl.Image = value;
                else if(value != null)
                {
                    _ActionButtonControl.Image  = value;
                    ActionButtonImageType       = ImageType.Custom;
                }
            }
        }

        [Category("ActionButton"), DefaultValue(ImageType.DropDown)]
        public virtual ImageType ActionButtonImageType
        {
            get
            {
                return _ActionButtonImageType;
            }
            set
            {
                // The field is stored first, then the switch picks the image. Custom has no case,
                // so switching to Custom keeps whatever image the button holds, which may still be
                // a built-in one if no custom image was set.
                _ActionButtonImageType = value;
                switch(_ActionButtonImageType)
                {
                    case ImageType.DropDown:
                        _ActionButtonControl.Image = DropDownButtonImage;
                        break;
                    case ImageType.Ellipsis:
                        _ActionButtonControl.Image = EllipsisButtonImage;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Pinned to single-line: the getter always reports false, and the setter discards its
        /// value. The attributes hide the property from the designer and from serialization.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Multiline
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gives other types in the assembly direct access to the button. DropDownTextControl uses
        /// it to show, hide and activate the button.
        /// </summary>
        internal ButtonControl ActionButtonControl
        {
            get
            {
                return _ActionButtonControl;
            }
        }

        #endregion


        #region Events

        // MouseDown event
        private MouseEventHandler _ActionButtonMouseDown;
        [Category("ActionButton")]
        public event MouseEventHandler ActionButtonMouseDown
        {
            // Synchronized add and remove lock on this instance, so concurrent subscribe and
            // unsubscribe calls cannot interleave on the delegate field. Every ActionButton* event
            // uses the same pattern.
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonMouseDown += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonMouseDown -= value; }
        }
        /// <summary>
        /// Focus moves into the inner text box before the event is raised, so pressing the button
        /// leaves the input in the field. Overrides that call base get this focus change before
        /// their own work.
        /// </summary>
        protected virtual void OnActionButtonMouseDown(MouseEventArgs e)
        {
            InnerTextBox.Focus();

            // The null check skips raising when nobody has subscribed, and each raise method below
            // follows the same pattern.
            if (_ActionButtonMouseDown != null)
                _ActionButtonMouseDown(this, e);
        }
        
        // MouseEnter event
        private EventHandler _ActionButtonMouseEnter;
        [Category("ActionButton")]
        public event EventHandler ActionButtonMouseEnter
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonMouseEnter += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonMouseEnter -= value; }
        }
        protected virtual void OnActionButtonMouseEnter(EventArgs e)
        {
            if(_ActionButtonMouseEnter != null)
                _ActionButtonMouseEnter(this, e);            
        }
        
        // MouseHover event
        private EventHandler _ActionButtonMouseHover;
        [Category("ActionButton")]
        public event EventHandler ActionButtonMouseHover
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonMouseHover += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonMouseHover -= value; }
        }
        protected virtual void OnActionButtonMouseHover(EventArgs e)
        {
            if(_ActionButtonMouseHover != null)
                _ActionButtonMouseHover(this, e);            
        }
        
        // MouseLeave event
        private EventHandler _ActionButtonMouseLeave;
        [Category("ActionButton")]
        public event EventHandler ActionButtonMouseLeave
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonMouseLeave += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonMouseLeave -= value; }
        }
        protected virtual void OnActionButtonMouseLeave(EventArgs e)
        {
            if(_ActionButtonMouseLeave != null)
                _ActionButtonMouseLeave(this, e);            
        }
        
        // MouseMove event
        private MouseEventHandler _ActionButtonMouseMove;
        [Category("ActionButton")]
        public event MouseEventHandler ActionButtonMouseMove
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonMouseMove += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonMouseMove -= value; }
        }
        protected virtual void OnActionButtonMouseMove(MouseEventArgs e)
        {
            if(_ActionButtonMouseMove != null)
                _ActionButtonMouseMove(this, e);            
        }
        
        // MouseUp event
        private MouseEventHandler _ActionButtonMouseUp;
        [Category("ActionButton")]
        public event MouseEventHandler ActionButtonMouseUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonMouseUp += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonMouseUp -= value; }
        }
        protected virtual void OnActionButtonMouseUp(MouseEventArgs e)
        {
            if(_ActionButtonMouseUp != null)
                _ActionButtonMouseUp(this, e);            
        }
        
        // Click event
        private EventHandler _ActionButtonClick;
        [Category("ActionButton")]
        public event EventHandler ActionButtonClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonClick += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonClick -= value; }
        }
        protected virtual void OnActionButtonClick(EventArgs e)
        {
            if(_ActionButtonClick != null)
                _ActionButtonClick(this, e);            
        }
        
        // DoubleClick event
        private EventHandler _ActionButtonDoubleClick;
        [Category("ActionButton")]
        public event EventHandler ActionButtonDoubleClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonDoubleClick += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonDoubleClick -= value; }
        }
        protected virtual void OnActionButtonDoubleClick(EventArgs e)
        {
            if(_ActionButtonDoubleClick != null)
                _ActionButtonDoubleClick(this, e);            
        }
        
        // VisibleChanged event
        private EventHandler _ActionButtonVisibleChanged;
        [Category("ActionButton")]
        public event EventHandler ActionButtonVisibleChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonVisibleChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonVisibleChanged -= value; }
        }
        /// <summary>
        /// By the time this runs, ActionButtonControl_VisibleChanged has already re-run layout, so
        /// handlers see the control laid out for the new button state.
        /// </summary>
        protected virtual void OnActionButtonVisibleChanged(EventArgs e)
        {
            if(_ActionButtonVisibleChanged != null)
                _ActionButtonVisibleChanged(this, e);            
        }
        
        // EnabledChanged event
        private EventHandler _ActionButtonEnabledChanged;
        [Category("ActionButton")]
        public event EventHandler ActionButtonEnabledChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
					add { _ActionButtonEnabledChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
					remove { _ActionButtonEnabledChanged -= value; }
        }
        protected virtual void OnActionButtonEnabledChanged(EventArgs e)
        {
            if(_ActionButtonEnabledChanged != null)
                _ActionButtonEnabledChanged(this, e);            
        }

        #endregion


        #region Overrides

        /// <summary>
        /// The base layout runs first, then the button's height is copied into its width. Example:
        /// a button 22 pixels high becomes 22 wide. The null check matters because the base
        /// constructor can trigger layout before this class's constructor has created the button.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent) 
        {
            base.OnLayout(levent);

            if(_ActionButtonControl != null)
            {
                _ActionButtonControl.Width = _ActionButtonControl.Height;
            }
        }

        #endregion
        

        #region Control event handlers

        private void ActionButtonControl_VisibleChanged(object sender, EventArgs e)
        {
            // The control is laid out again first, since the button's visibility can change the
            // layout, and only then is ActionButtonVisibleChanged raised.
            PerformLayout();
            OnActionButtonVisibleChanged(e);
        }

        private void ActionButtonControl_EnabledChanged(object sender, EventArgs e)
        {
            OnActionButtonEnabledChanged(e);
        }

        private void ActionButtonControl_Click(object sender, EventArgs e)
        {
            OnActionButtonClick(e);
        }

        private void ActionButtonControl_DoubleClick(object sender, EventArgs e)
        {
            OnActionButtonDoubleClick(e);
        }

        private void ActionButtonControl_MouseDown(object sender, MouseEventArgs e)
        {
            OnActionButtonMouseDown(e);
        }

        private void ActionButtonControl_MouseEnter(object sender, EventArgs e)
        {
            OnActionButtonMouseEnter(e);
        }

        private void ActionButtonControl_MouseHover(object sender, EventArgs e)
        {
            OnActionButtonMouseHover(e);
        }

        private void ActionButtonControl_MouseLeave(object sender, EventArgs e)
        {
            OnActionButtonMouseLeave(e);
        }

        private void ActionButtonControl_MouseMove(object sender, MouseEventArgs e)
        {
            OnActionButtonMouseMove(e);
        }

        private void ActionButtonControl_MouseUp(object sender, MouseEventArgs e)
        {
            OnActionButtonMouseUp(e);
        }
        
        #endregion
    }
}
