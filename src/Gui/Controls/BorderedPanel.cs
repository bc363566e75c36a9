/*
 * Draws a one-pixel-pen border around a panel's edges and raises BorderChanged whenever that
 * border actually changes. The constructor turns on double-buffered user painting, so OnPaint can
 * draw the border first and leave ordinary painting to run on top. PaddingBorder keeps Padding in
 * step with the border so that child controls are laid out inside it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

using Cytera.Mesa.Gui.Controls;

namespace Cytera.Mesa.Gui.Controls {

	public class BorderedPanel : System.Windows.Forms.Panel {
		private Border _Border;

		/// <summary>
		/// Layout is suspended while the defaults are set, so that the Padding and Margin changes
		/// do not each trigger a layout pass; ResumeLayout(false) then skips the immediate layout.
		/// </summary>
		public BorderedPanel() {
			SuspendLayout();

			ResizeRedraw = true;

			DoubleBuffered = true;
			
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);

			this.CanFocus = true;
			this.TabStop = false;

            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
			this.Border = Border.Empty;
			this.BorderStyle = BorderStyle.None;

			ResumeLayout(false);
		}

        /// <summary>
        /// Hides the base CanFocus and only toggles the Selectable style; the getter still reports
        /// base.CanFocus, which also depends on the control being visible and enabled.
        /// </summary>
        public virtual bool CanFocus {
			get {
				return base.CanFocus;
			}
			set {
				SetStyle(ControlStyles.Selectable, value);
			}
		}

		[DefaultValue(typeof(Border), "; 0, 0, 0, 0")]
		[Category("Appearance")]
		[Browsable(true),EditorBrowsable(EditorBrowsableState.Always)]
		[Description("Border.")]
		public virtual Border Border {
			get {
				return _Border;
			}
			set {
				// Compares the color and all four sides, so assigning an identical border neither
				// repaints nor raises BorderChanged.
				if (_Border.Color != value.Color 
                    || _Border.Left != value.Left 
                    || _Border.Right != value.Right 
                    || _Border.Top != value.Top 
                    || _Border.Bottom != value.Bottom) {
					_Border = value;
					// Refresh repaints right away rather than waiting, so the new border is
					// already on screen when BorderChanged listeners run.
					Refresh();
					OnBorderChanged(EventArgs.Empty);
				}
			}
		}

		[DefaultValue(typeof(Border), "; 0, 0, 0, 0")]
		[Category("Appearance")]
		[Browsable(true),EditorBrowsable(EditorBrowsableState.Always)]
		[Description("Border with Padding.")]
		public virtual Border PaddingBorder {
			get {
				return Border;
			}
			set {
				// Padding is set before Border so that the layout already reserves the border's
				// space by the time the repaint happens.
				Padding = new Padding(value.Left, value.Top, value.Right, value.Bottom);
				Border = value;
			}
		}

		public event EventHandler BorderChanged;

		#region Event Handlers
		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;
			Border border = Border;

			// An empty color means no border is painted, even if its sides are non-zero.
			if (!border.Color.Equals(Color.Empty)) {
				using (Pen pen = new Pen(border.Color)) {
					border.Paint(g, pen, this);
				}
			}
		
			// The base call comes last, so Paint event handlers draw over the border.
			base.OnPaint(e);
		}

		protected virtual void OnBorderChanged(EventArgs e) {
			if (BorderChanged != null) BorderChanged(this, e);
		}
		#endregion
    }
}
