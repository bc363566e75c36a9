/*
 * Extends controls with Border and BorderEnabled properties through the WinForms ProvideProperty
 * pattern, in which the designer finds the GetX and SetX method pairs named in the attributes.
 * Per-control settings live in an object obtained from the base class, and every accessor casts it
 * back to the nested BoundControlProperties type. Enabling a border calls the base BindControl and
 * disabling calls UnbindControl. The OnBindControl and OnUnbindControl overrides add and remove
 * the Paint and Layout handlers that draw the border.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
    ///<summary>
    ///<para>
    ///The BorderProvider class provides Control Border support.
    ///</para>
    ///</summary>
    [ProvideProperty("Border", typeof(Control))]
    [ProvideProperty("BorderEnabled", typeof(Control))]
    public class BorderProvider : PropertyProvider
    {
        public BorderProvider() : this(null) {}

        public BorderProvider(IContainer container) : base(container) {}

        ///<summary>
        ///<para>
        ///The BorderEnabled property indicates whether or not a border will
        ///be rendered on the specified control.
        ///</para>
        ///</summary>
        [DefaultValue(false)]
        [Description("When enabled, a Border will be applied to the specified Control.")]
        [Category("Appearance")]
        public bool GetBorderEnabled(Control control)
        {
            return ((BoundControlProperties)GetBoundControlProperties(control)).BorderEnabled;
        }

        public void SetBorderEnabled(Control control, bool value)
        {
            ((BoundControlProperties)GetBoundControlProperties(control)).BorderEnabled = value;

            if (value)
                BindControl(control);
            else
                UnbindControl(control);
            
            // Refresh repaints at once, so the border appears or disappears without waiting for
            // the next invalidation.
            control.Refresh();
        }

        ///<summary>
        ///<para>
        ///Returns the Border of the specified control.
        ///</para>
        ///</summary>
        [Category("Appearance")]
        [Description("Border.")]
        [DefaultValue(typeof(Border), "; 0, 0, 0, 0")]
        public Border GetBorder(Control control)
        {
            return ((BoundControlProperties)GetBoundControlProperties(control)).Border;
        }

        ///<summary>
        ///<para>
        ///Sets the Border of the specified control.
        ///</para>
        ///</summary>
        public void SetBorder(Control control, Border value)
        {
            ((BoundControlProperties)GetBoundControlProperties(control)).Border = value;
            // The control is refreshed whether or not the border is enabled, so a changed Border
            // shows immediately when it is.
            control.Refresh();
        }

        protected override void OnBindControl(Control control)
        {
            control.Paint += new PaintEventHandler(OnControlPaint);
            control.Layout += new LayoutEventHandler(OnControlLayout);
        }

        protected override void OnUnbindControl(Control control)
        {
            // A new delegate instance still removes the handler added in OnBindControl, because
            // delegate equality compares target and method.
            control.Paint -= new PaintEventHandler(OnControlPaint);
            control.Layout -= new LayoutEventHandler(OnControlLayout);
        }

        protected override object CreateBoundControlProperties(Control control)
        {
            // Fresh per-control state starts with BorderEnabled false and Border null, the field
            // defaults.
            return new BoundControlProperties();
        }

        private void OnControlPaint(object sender, PaintEventArgs e)
        {
            PaintBorder((Control)sender, e.Graphics);
        }

        private void OnControlLayout(object sender, LayoutEventArgs e)
        {
            Control control = (Control)sender;
            BoundControlProperties boundControlProperties = (BoundControlProperties)GetBoundControlProperties(control);

            // Layout triggers a full refresh only for controls whose border is enabled, so the
            // border is redrawn after the control is laid out again.
            if (boundControlProperties.BorderEnabled)
                control.Refresh();
        }

        private void PaintBorder(Control control, Graphics g)
        {
            BoundControlProperties boundControlProperties = (BoundControlProperties)GetBoundControlProperties(control);
            if (boundControlProperties.BorderEnabled)
            {
                Border border = boundControlProperties.Border;
                // The pen is disposed by the using block right after Border.Paint draws with it;
                // nothing is drawn when BorderEnabled is false.
                using (Pen pen = new Pen(border.Color))
                    border.Paint(g, pen, control);
            }
        }

        /// <summary>
        /// Holds one control's border settings; its members are internal, so code outside this
        /// assembly reaches them only through the provider's Get and Set methods.
        /// </summary>
        public class BoundControlProperties
        {
            private bool _BorderEnabled;
            private Border _Border;

            internal bool BorderEnabled
            {
                get { return _BorderEnabled; }
                set { _BorderEnabled = value; }
            }

            internal Border Border
            {
                get { return _Border; }
                set { _Border = value; }
            }
        }
    }
}
