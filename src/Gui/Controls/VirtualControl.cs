/*
 * A lightweight element with no window handle of its own. It keeps bounds, appearance, tooltip and
 * enabled/visible state, and it draws and takes mouse input through a host WinForms Control
 * assigned as Parent. Setters that change appearance call Invalidate, which repaints only this
 * element's Bounds on the parent. Setters that change geometry or visibility also ask the parent
 * to lay out again. An unset font or color falls back to the parent's value. The Paint* methods
 * and internal Do* methods are entry points for the owner, and mouse coordinates are shifted into
 * this element's own space before handlers see them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls {
    public class VirtualControl : DisposeNotifier {
        /// <summary>
        /// The host control. It supplies inherited Font and colors, gates Enabled, and is the
        /// surface that Invalidate repaints.
        /// </summary>
        private Control _Parent;

        private string _Name;
        private string _Text;
        private string _ToolTipText;
        /// <summary>
        /// When this is non-null, ToolTipText reads from it and writes through to it instead of
        /// relying only on _ToolTipText.
        /// </summary>
        private ToolTipData _ToolTipData;
        private object _Tag;
        /// <summary>
        /// Tag and Id are only stored; nothing in this class reads them.
        /// </summary>
        private object _Id;

        /// <summary>
        /// Location is in the parent's client coordinates: Invalidate passes Bounds straight to the
        /// parent, and CreateMouseEventArgs subtracts Location from parent-relative mouse
        /// positions.
        /// </summary>
        private Point _Location;
        private Size _Size;

        private Border _Border;
        private Padding _Padding;
        private Padding _Margin;

        private bool _Visible;
        private bool _Enabled;

        private Font _Font;
        /// <summary>
        /// Color.Empty here means "not set" and makes the getters fall back to the parent or a
        /// system color.
        /// </summary>
        private Color _ForeColor, _BackColor;

        /// <summary>
        /// These flags are only stored; the Do* and On* methods below raise their events without
        /// reading them.
        /// </summary>
        private bool _AcceptMouseDown;
        private bool _AcceptMouseEnter;
        private bool _AcceptMouseHover;
        private bool _AcceptMouseLeave;
        private bool _AcceptMouseMove;
        private bool _AcceptMouseUp;
        private bool _AcceptMouseWheel;
        private bool _AcceptClick;
        private bool _AcceptDoubleClick;

        /// <summary>
        /// While true, Invalidate does nothing, but setters still update their fields and raise
        /// their change events.
        /// </summary>
        private bool _InvalidateSuspended;

        public VirtualControl() : this(null) {
        }

        public VirtualControl(string name) {
            this.Name = name;
            _Visible = true;
            _Enabled = true;

            // Starts at 20 by 20 at location (0,0), with no parent.
            _Size = new Size(20, 20);

            _ForeColor = Color.Empty;
            _BackColor = Color.Empty;

            _AcceptMouseDown = true;
            _AcceptMouseEnter = true;
            _AcceptMouseHover = true;
            _AcceptMouseLeave = true;
            _AcceptMouseMove = true;
            _AcceptMouseUp = true;
            _AcceptMouseWheel = true;
            _AcceptClick = true;
            _AcceptDoubleClick = true;
        }

        #region Properties

        /// <summary>
        /// Old-parent handlers are removed before the new parent's are added, so HandleCreated or
        /// EnabledChanged from a former parent no longer trigger repaints here. ParentChanged is
        /// raised for any real change, including to null, but a repaint is only requested when the
        /// new parent is non-null.
        /// </summary>
        public virtual Control Parent {
            get {
                return _Parent;
            }
            set {
                if(_Parent != value) {
                    if(_Parent != null) {
                        // Removing via a freshly created delegate works because delegate equality
                        // compares target and method.
                        _Parent.HandleCreated -= new EventHandler(Parent_HandleCreated);
                        _Parent.EnabledChanged -= new EventHandler(Parent_EnabledChanged);
                    }

                    _Parent = value;

                    if(_Parent != null) {
                        _Parent.HandleCreated += new EventHandler(Parent_HandleCreated);
                        _Parent.EnabledChanged += new EventHandler(Parent_EnabledChanged);
                        this.Invalidate();
                    }

                    this.OnParentChanged(EventArgs.Empty);
                }
            }
        }

        public virtual string Name {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }

        public virtual string Text {
            get {
                return _Text;
            }
            set {
                // TextChanged fires only on a real change, and no repaint is requested.
                if(_Text != value) {
                    _Text = value;
                    this.OnTextChanged(EventArgs.Empty);
                }
            }
        }

        public virtual string ToolTipText {
            get {
                // With ToolTipData present, the getter ignores _ToolTipText entirely.
                if(this.ToolTipData != null) {
                    return this.ToolTipData.Text;
                }
                return _ToolTipText;
            }
            set {
                if(this.ToolTipData != null) {
                    // The value is written through to ToolTipData and also kept in _ToolTipText.
                    // ToolTipTextChanged is decided by comparing against _ToolTipText, not against
                    // ToolTipData.Text.
                    this.ToolTipData.Text = value;
                }
                if(_ToolTipText != value) {
                    _ToolTipText = value;
                    this.OnToolTipTextChanged(EventArgs.Empty);
                }
            }
        }

        public virtual ToolTipData ToolTipData {
            get {
                return _ToolTipData;
            }
            set {
                _ToolTipData = value;
            }
        }

        public virtual object Tag {
            get {
                return _Tag;
            }
            set {
                _Tag = value;
            }
        }

        public object Id {
            get {
                return _Id;
            }
            set {
                _Id = value;
            }
        }

        public virtual Point Location {
            get {
                return _Location;
            }
            set {
                // The field is set first, then the parent lays out, then LocationChanged fires, so
                // handlers see the parent already laid out. No repaint is requested here directly.
                if(_Location != value) {
                    this.SetLocation(value);
                    this.ForceParentLayout();
                    this.OnLocationChanged(EventArgs.Empty);
                }
            }
        }

        public virtual Size Size {
            get {
                return _Size;
            }
            set {
                if(_Size != value) {
                    this.SetSize(value);
                    this.ForceParentLayout();
                    this.OnSizeChanged(EventArgs.Empty);
                }
            }
        }

        public virtual Rectangle Bounds {
            get {
                // Built from the Location and Size properties, so overrides of those are honored.
                return new Rectangle(this.Location, this.Size);
            }
            set {
                // Location and Size are assigned separately, so one Bounds change can cause two
                // layouts and two events. For example, going from (0,0,20,20) to (10,10,30,30)
                // raises LocationChanged and then SizeChanged.
                this.Location = value.Location;
                this.Size = value.Size;
            }
        }

        [DefaultValue(true)]
        public virtual bool Visible {
            get {
                return _Visible;
            }
            set {
                if(_Visible != value) {
                    _Visible = value;
                    // Hiding still invalidates the same bounds, which lets the parent repaint the
                    // area the element vacated.
                    this.ForceParentLayout();
                    this.Invalidate();
                    this.OnVisibleChanged(EventArgs.Empty);
                }
            }
        }

        [DefaultValue(true)]
        public virtual bool Enabled {
            get {
                // The getter returns the effective state: a disabled parent forces false even when
                // _Enabled is true. The setter compares against the raw field, so setting true
                // under a disabled parent still stores and reports the change.
                if(this.Parent != null && !this.Parent.Enabled) {
                    return false;
                }
                return _Enabled;
            }
            set {
                if(_Enabled != value) {
                    _Enabled = value;
                    this.Invalidate();
                    this.OnEnabledChanged(EventArgs.Empty);
                }
            }
        }

        public virtual int Width {
            get {
                return this.Size.Width;
            }
            set {
                // Width, Height, X and Y route through Size or Location, so change detection,
                // layout and events all apply to them.
                this.Size = new Size(value, this.Height);
            }
        }

        [DefaultValue(21)]
        public virtual int Height {
            get {
                return this.Size.Height;
            }
            set {
                this.Size = new Size(this.Width, value);
            }
        }

        public virtual int X {
            get {
                return this.Location.X;
            }
            set {
                this.Location = new Point(value, this.Y);
            }
        }

        public virtual int Y {
            get {
                return this.Location.Y;
            }
            set {
                this.Location = new Point(this.X, value);
            }
        }

        public virtual Border Border {
            get {
                return _Border;
            }
            set {
                // There is no equality check here, so every assignment requests a repaint. The
                // same is true of Margin and Padding.
                _Border = value;
                this.Invalidate();
            }
        }

        public virtual Padding Margin {
            get {
                return _Margin;
            }
            set {
                _Margin = value;
                this.Invalidate();
            }
        }

        public virtual Padding Padding {
            get {
                return _Padding;
            }
            set {
                _Padding = value;
                this.Invalidate();
            }
        }

        public virtual Font Font {
            get {
                // Resolution order is the element's own font, then the parent's font, then null
                // when there is no parent.
                if(_Font != null) {
                    return _Font;
                }
                if(this.Parent != null) {
                    return this.Parent.Font;
                }
                return null;
            }
            set {
                if(_Font != value) {
                    _Font = value;
                    this.Invalidate();
                }
            }
        }

        public virtual Color ForeColor {
            get {
                // Assigning Color.Empty restores inheritance. With no parent,
                // SystemColors.ControlText is used.
                if(_ForeColor != Color.Empty) {
                    return _ForeColor;
                }
                if(this.Parent != null) {
                    return this.Parent.ForeColor;
                }
                return SystemColors.ControlText;
            }
            set {
                if(_ForeColor != value) {
                    _ForeColor = value;
                    this.Invalidate();
                }
            }
        }

        public virtual Color BackColor {
            get {
                // Same resolution as ForeColor, with SystemColors.Control as the final fallback.
                if(_BackColor != Color.Empty) {
                    return _BackColor;
                }
                if(this.Parent != null) {
                    return this.Parent.BackColor;
                }
                return SystemColors.Control;
            }
            set {
                if(_BackColor != value) {
                    _BackColor = value;
                    this.Invalidate();
                }
            }
        }

        public bool AcceptMouseDown {
            get {
                return _AcceptMouseDown;
            }
            set {
                _AcceptMouseDown = value;
            }
        }

        public bool AcceptMouseEnter {
            get {
                return _AcceptMouseEnter;
            }
            set {
                _AcceptMouseEnter = value;
            }
        }

        public bool AcceptMouseHover {
            get {
                return _AcceptMouseHover;
            }
            set {
                _AcceptMouseHover = value;
            }
        }

        public bool AcceptMouseLeave {
            get {
                return _AcceptMouseLeave;
            }
            set {
                _AcceptMouseLeave = value;
            }
        }

        public bool AcceptMouseMove {
            get {
                return _AcceptMouseMove;
            }
            set {
                _AcceptMouseMove = value;
            }
        }

        public bool AcceptMouseUp {
            get {
                return _AcceptMouseUp;
            }
            set {
                _AcceptMouseUp = value;
            }
        }

        public bool AcceptMouseWheel {
            get {
                return _AcceptMouseWheel;
            }
            set {
                _AcceptMouseWheel = value;
            }
        }

        public bool AcceptClick {
            get {
                return _AcceptClick;
            }
            set {
                _AcceptClick = value;
            }
        }

        public bool AcceptDoubleClick {
            get {
                return _AcceptDoubleClick;
            }
            set {
                _AcceptDoubleClick = value;
            }
        }

        /// <summary>
        /// Read-only. Only SuspendInvalidate and ResumeInvalidate change it.
        /// </summary>
        public bool InvalidateSuspended {
            get {
                return _InvalidateSuspended;
            }
        }

        #endregion

        #region Events

        public event EventHandler ParentChanged;
        public event EventHandler TextChanged;
        public event EventHandler ToolTipTextChanged;
        public event EventHandler LocationChanged;
        public event EventHandler SizeChanged;
        public event EventHandler VisibleChanged;
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Raised from PaintForeground, not by any window message.
        /// </summary>
        public event PaintEventHandler Paint;

        public event MouseEventHandler MouseDown;
        public event EventHandler MouseEnter;
        public event EventHandler MouseHover;
        public event EventHandler MouseLeave;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseWheel;
        public event EventHandler Click;
        public event EventHandler DoubleClick;

        #endregion

        #region Manager methods

        /// <summary>
        /// This is a flag, not a counter: one ResumeInvalidate clears it however many times
        /// SuspendInvalidate was called.
        /// </summary>
        public void SuspendInvalidate() {
            _InvalidateSuspended = true;
        }

        public void ResumeInvalidate() {
            this.ResumeInvalidate(true);
        }

        /// <summary>
        /// Passing false lets a caller end suspension without a repaint, for example when it will
        /// repaint the parent itself.
        /// </summary>
        public void ResumeInvalidate(bool invalidate) {
            _InvalidateSuspended = false;
            if(invalidate) {
                this.Invalidate();
            }
        }

        public virtual void Invalidate() {
            // Nothing happens before the parent's handle exists. Parent_HandleCreated repaints
            // once the handle appears, so changes made earlier are not lost visually.
            if(this.Parent != null && this.Parent.IsHandleCreated && !_InvalidateSuspended) {
                this.Parent.Invalidate(this.Bounds);
            }
        }

        public virtual void ForceParentLayout() {
            if(this.Parent != null) {
                // Runs even while invalidation is suspended; suspension affects only repaints.
                this.Parent.PerformLayout();
            }
        }

        #endregion

        #region Paint methods

        public virtual void PaintBackground(Graphics g, SolidBrush backgroundBrush, Rectangle bounds) {
            // Only fills the given rectangle; the caller chooses the brush and bounds.
            g.FillRectangle(backgroundBrush, bounds);
        }

        public virtual void PaintForeground(Graphics g, Rectangle bounds) {
            // The Paint event receives the caller's Graphics and the given bounds as its clip
            // rectangle.
            this.OnPaint(new PaintEventArgs(g, bounds));
        }

        public virtual void PaintBorder(Graphics g, Pen pen, Rectangle bounds) {
            // Nothing is drawn when the border color is Empty. Otherwise the caller's pen is
            // recolored and stays that color after the call.
            if(this.Border.Color != Color.Empty) {
                pen.Color = this.Border.Color;
                this.Border.Paint(g, pen, bounds);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The Do* methods let code in the same assembly trigger the protected On* methods, so
        /// subclass overrides still run.
        /// </summary>
        internal void DoMouseDown(MouseEventArgs e) {
            this.OnMouseDown(e);
        }

        internal void DoMouseEnter(EventArgs e) {
            this.OnMouseEnter(e);
        }

        internal void DoMouseHover(EventArgs e) {
            this.OnMouseHover(e);
        }

        internal void DoMouseLeave(EventArgs e) {
            this.OnMouseLeave(e);
        }

        internal void DoMouseMove(MouseEventArgs e) {
            this.OnMouseMove(e);
        }

        internal void DoMouseUp(MouseEventArgs e) {
            this.OnMouseUp(e);
        }

        internal void DoMouseWheel(MouseEventArgs e) {
            this.OnMouseWheel(e);
        }

        internal void DoClick(EventArgs e) {
            this.OnClick(e);
        }

        internal void DoDoubleClick(EventArgs e) {
            this.OnDoubleClick(e);
        }

        /// <summary>
        /// SetSize and SetLocation change the fields with no layout, repaint or events. Code in
        /// this assembly can therefore place the element without recursing into PerformLayout.
        /// </summary>
        internal void SetSize(Size size) {
            _Size = size;
        }

        internal void SetLocation(Point location) {
            _Location = location;
        }

        protected virtual void OnParentChanged(EventArgs e) {
            if(ParentChanged != null) {
                ParentChanged(this, e);
            }
        }

        protected virtual void OnTextChanged(EventArgs e) {
            if(TextChanged != null) {
                TextChanged(this, e);
            }
        }

        protected virtual void OnToolTipTextChanged(EventArgs e) {
            if(ToolTipTextChanged != null) {
                ToolTipTextChanged(this, e);
            }
        }

        protected virtual void OnLocationChanged(EventArgs e) {
            if(LocationChanged != null) {
                LocationChanged(this, e);
            }
        }

        protected virtual void OnSizeChanged(EventArgs e) {
            if(SizeChanged != null) {
                SizeChanged(this, e);
            }
        }

        protected virtual void OnVisibleChanged(EventArgs e) {
            if(VisibleChanged != null) {
                VisibleChanged(this, e);
            }
        }

        protected virtual void OnEnabledChanged(EventArgs e) {
            if(EnabledChanged != null) {
                EnabledChanged(this, e);
            }
        }

        protected virtual void OnPaint(PaintEventArgs e) {
            if(Paint != null) {
                Paint(this, e);
            }
        }

        protected virtual void OnMouseDown(MouseEventArgs e) {
            if(MouseDown != null) {
                // Handlers receive coordinates relative to this element, not to the parent.
                MouseDown(this, this.CreateMouseEventArgs(e));
            }
        }

        protected virtual void OnMouseEnter(EventArgs e) {
            // Enter, hover, leave, click and double-click pass their arguments through unchanged.
            if(MouseEnter != null) {
                MouseEnter(this, e);
            }
        }

        protected virtual void OnMouseHover(EventArgs e) {
            if(MouseHover != null) {
                MouseHover(this, e);
            }
        }

        protected virtual void OnMouseLeave(EventArgs e) {
            if(MouseLeave != null) {
                MouseLeave(this, e);
            }
        }

        protected virtual void OnMouseMove(MouseEventArgs e) {
            if(MouseMove != null) {
                MouseMove(this, this.CreateMouseEventArgs(e));
            }
        }

        protected virtual void OnMouseUp(MouseEventArgs e) {
            if(MouseUp != null) {
                MouseUp(this, this.CreateMouseEventArgs(e));
            }
        }

        protected virtual void OnMouseWheel(MouseEventArgs e) {
            if(MouseWheel != null) {
                MouseWheel(this, this.CreateMouseEventArgs(e));
            }
        }

        protected virtual void OnClick(EventArgs e) {
            if(Click != null) {
                Click(this, e);
            }
        }

        protected virtual void OnDoubleClick(EventArgs e) {
            if(DoubleClick != null) {
                DoubleClick(this, e);
            }
        }

        protected MouseEventArgs CreateMouseEventArgs(MouseEventArgs e) {
            // For example, a parent-relative point of (50,40) with Location (30,10) becomes
            // (20,30). Button, click count and wheel delta are copied unchanged.
            return new MouseEventArgs(e.Button, e.Clicks, e.X - this.Location.X, e.Y - this.Location.Y, e.Delta);
        }

        /// <summary>
        /// Repaints once the parent can accept invalidation, covering changes made before its
        /// handle existed.
        /// </summary>
        private void Parent_HandleCreated(object sender, EventArgs e) {
            this.Invalidate();
        }

        /// <summary>
        /// The Enabled getter depends on the parent's state, so a change there can alter how this
        /// element looks.
        /// </summary>
        private void Parent_EnabledChanged(object sender, EventArgs e) {
            this.Invalidate();
        }

        #endregion
    }
}
