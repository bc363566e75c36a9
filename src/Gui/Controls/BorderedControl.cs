/*
 * A Windows Forms control that draws its own border. The Border value is stored, a repaint follows
 * whenever it is set, and OnPaint draws it with a pen of the border's color. PaddingBorder also
 * copies the border's four widths into Padding, so the border and the inner spacing match.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Cytera.Mesa.Gui.Controls;

namespace Cytera.Mesa.Gui.Controls
{
    public class BorderedControl : Control
    {
        #region Fields

        Border _Border;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// These style flags give double-buffered user painting with a repaint on every resize, so
        /// the border is drawn whole after a size change; margin and padding start at zero.
        /// </summary>
        public BorderedControl()
        {
            SuspendLayout();
            this.ResizeRedraw = true;
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.TabStop = false;
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            this.Border = Cytera.Mesa.Gui.Controls.Border.Empty;
            ResumeLayout(false);
        }

        #endregion Constructors
        #region Properties

        [DefaultValue(typeof(Border), "; 0, 0, 0, 0")]
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Border.")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public virtual Border Border
        {
            get
            {
                return _Border;
            }
            set
            {
                // Setting Border on its own leaves Padding unchanged, and Refresh repaints the
                // control at once.
                _Border = value;
                Refresh();
            }
        }

        [DefaultValue(typeof(Border), "; 0, 0, 0, 0")]
        [Description("Border with Padding.")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Appearance")]
        [Browsable(true)]
        public virtual Border PaddingBorder
        {
            get
            {
                return this.Border;
            }
            // Padding takes the border widths first, and then Border is set, whose setter
            // repaints; a border with Left 2 and Top 1 gives Padding Left 2 and Top 1.
            set
            {
                this.Padding =
                    new Padding
                    (
                        value.Left,
                        value.Top,
                        value.Right,
                        value.Bottom
                    );
                this.Border = value;
            }
        }

        #endregion Properties
        #region Methods

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;

            Border part = this.Border;
            // A border whose Color is Color.Empty is not drawn, and the pen is disposed after
            // Border.Paint returns.
            if (!part.Color.Equals(Color.Empty))
            {
                using (Pen pen = new Pen(part.Color))
                {
                    part.Paint(graphics, pen, this);
                }
            }
            base.OnPaint(e);
        }

        #endregion Methods
    }
}
