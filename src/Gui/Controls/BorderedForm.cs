/*
 * Provides a form without a system frame that draws its own Border outline in OnPaint. Double
 * buffering and full repaints on resize keep redraws smooth. Setting Border repaints at once, and
 * setting PaddingBorder also copies the border's four sides into Padding so child controls are
 * laid out inside it.
 */
namespace Cytera.Mesa.Gui.Controls
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;

    public class BorderedForm : Form
    {
        // member vars
        private Border _Border;

        public BorderedForm()
        {
            SuspendLayout();
            //
            // Form
            //
            ResizeRedraw    = true;
            DoubleBuffered  = true;
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);

            // Starts with Border.Empty and no system frame, so any visible edge comes from
            // OnPaint.
            Border          = Mesa.Gui.Controls.Border.Empty;
            FormBorderStyle = FormBorderStyle.None;
            AutoScaleBaseSize = new Size(5, 14);
            ResumeLayout(false);
        }

        #region Properties

        [Category("Appearance")]
        [Description("Border.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(typeof(Border), "; 0, 0, 0, 0")]
        public virtual Border Border
        {
            get
            {
                return _Border;
            }
            set
            {
                _Border = value;
                Refresh();
            }
        }

        [Category("Appearance")]
        [Description("Border with Padding.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(typeof(Border), "; 0, 0, 0, 0")]
        public virtual Border PaddingBorder
        {
            get
            {
                return Border;
            }
            set
            {
                // Padding is set before Border, so Border's Refresh comes after the padding
                // change. The getter returns Border alone and does not reflect later changes made
                // to Padding.
                Padding = new Padding(value.Left, value.Top, value.Right, value.Bottom);
                Border  = value;
            }
        }

    // Handle the WM_PAINT message 
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Border border = Border;
            // An empty colour means no border is drawn. The pen is disposed in finally even if
            // painting throws. The border is painted before base.OnPaint, so Paint handlers draw
            // over it.
            if(border.Color.Equals(Color.Empty) == false)
            {
                Pen pen = new Pen(border.Color);
                try
                {
                    border.Paint(graphics, pen, this);
                }
                finally
                {
                    pen.Dispose();
                }
            }
            base.OnPaint(e);
        }
        #endregion
    }
}
