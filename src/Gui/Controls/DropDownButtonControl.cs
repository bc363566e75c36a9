/*
 * Splits a ButtonControl into an image/text part and a DropDownImageSpace-wide arrow strip on the
 * right. When Separated, mouse down, up and click are routed by position: on the image/text part
 * with ButtonEnabled set they take the base button behavior, anywhere else they raise the
 * DropDownArrow events. When not Separated, the whole button raises both. A flag recorded on mouse
 * down sends the matching mouse up to the same part. Painting fills the two parts separately,
 * draws a divider and the cached arrow, and mouse moves that cross into or out of the arrow strip
 * trigger a repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Util;


namespace Cytera.Mesa.Gui.Controls
{
	public class DropDownButtonControl : ButtonControl
	{
		/// <summary>
		/// Width in pixels of the arrow strip, used for preferred size, painting and hit areas.
		/// </summary>
		private const int DropDownImageSpace = 13;

		// Cached drop down image
		private static Image DropDownArrowImage = ImageUtils.LoadImageResource(typeof(DropDownButtonControl), "Resources.Images.DropDownButtonControl.ArrowDropDownButton.png");

		// Properties
		private bool _Separated;
		/// <summary>
		/// Starts false and the constructor leaves it so; until set, clicks anywhere on a separated
		/// button go to the drop-down events.
		/// </summary>
		private bool _ButtonEnabled;

		// State
		private Point _MouseMovePoint = Point.Empty;		
		/// <summary>
		/// Records whether the last press went to the arrow part, so OnMouseUp routes the release
		/// the same way.
		/// </summary>
		private bool _DropDownArrowMouseDown = false;


		public DropDownButtonControl() : this(null, null)
		{
		}
		public DropDownButtonControl(string text) : this(text, null)
		{
		}
		public DropDownButtonControl(Image image) : this(null, image)
		{
		}
		public DropDownButtonControl(string text, Image image) : base(text, image)
		{
			Separated = true;
			HorizontalAlignment = HorizontalAlignment.Left;
		}
		
		public bool Separated
		{
			get { return _Separated; }
			set
			{
				if (_Separated != value)
				{
					_Separated = value;
					Invalidate();
					OnSeparatedChanged(EventArgs.Empty);
				}
			}
		}

		public bool ButtonEnabled
		{
			get { return _ButtonEnabled; }
			set
			{
				if (_ButtonEnabled != value)
				{
					_ButtonEnabled = value;
					Invalidate();
					OnButtonEnabledChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Example: a base preferred size 60 pixels wide becomes 73 to make room for the arrow
		/// strip.
		/// </summary>
		public override Size PreferredSize
		{
			get
			{
				Size s = base.PreferredSize;
				s.Width += DropDownImageSpace;
				return s;
			}
		}

		/// <summary>
		/// The base shadow is shown only while the mouse, converted to the parent's coordinates
		/// like Bounds, is over the image/text part, so hovering the arrow drops it.
		/// </summary>
		public override bool DrawImageShadow
		{
			get
			{
				bool baseDrawImageShadow = base.DrawImageShadow;
				if (! baseDrawImageShadow)
				{
					return false;
				}
				
				// Check whether mouse over text portion of button or not
				Point mousePoint = this.Parent.PointToClient(Control.MousePosition);
				bool mouseOverTextPart;
				if (baseDrawImageShadow)
				{
					mouseOverTextPart = this.GetImageTextBounds().Contains(mousePoint);
				}
				else
				{
					mouseOverTextPart = false;
				}

				return mouseOverTextPart;
			}
		}

		/// <summary>
		/// The enabled look painted for the main part follows ButtonEnabled, not the control's
		/// Enabled.
		/// </summary>
		protected override bool PaintedEnabledState
		{
			get { return ButtonEnabled; }
		}

		/// <summary>
		/// The brush's color is changed in place for the second part. While active, the part under
		/// the mouse keeps the incoming color and the other gets InactiveBackColor, or
		/// CheckedBackColor for a checked image/text part; with the mouse outside, or neither
		/// active nor checked, nothing is filled. Example: bounds X 10, width 80 give image/text 10
		/// to 77 and an arrow strip at 77, 13 wide.
		/// </summary>
		public override void PaintBackground(Graphics g, SolidBrush backgroundBrush, Rectangle bounds)
		{
			if (! this.Enabled)
			{
				base.PaintBackground(g, backgroundBrush, bounds);
				return;
			}

			if (! this.Separated)
			{
				base.PaintBackground(g, backgroundBrush, bounds);
				return;
			}
			Rectangle imageTextBounds = bounds;
			Rectangle imageTextBounds2 = new Rectangle(bounds.X, bounds.Y, bounds.Width - DropDownImageSpace, bounds.Height);
			Rectangle dropDownArrowBounds = new Rectangle(bounds.X + bounds.Width - DropDownImageSpace, bounds.Y, DropDownImageSpace, bounds.Height);
			
			if ((this.Active) || (this.IsMouseActive))
			{
				Point mousePoint = this.Parent.PointToClient(Control.MousePosition);
				bool imageTextHover = imageTextBounds.Contains(mousePoint);
				if (imageTextHover == true)
				{
					if (dropDownArrowBounds.Contains(mousePoint))
					{
						g.FillRectangle(backgroundBrush, dropDownArrowBounds);

						// Draw background for image and text part of the button
						if (this.Checked)
						{
							backgroundBrush.Color = this.CheckedBackColor;
						}
						else
						{
							backgroundBrush.Color = this.InactiveBackColor;
						}
						g.FillRectangle(backgroundBrush, imageTextBounds2);
					}
					else
					{
						g.FillRectangle(backgroundBrush, imageTextBounds2);

						// Draw background for drop down arrow part of the button
						backgroundBrush.Color = this.InactiveBackColor;
						g.FillRectangle(backgroundBrush, dropDownArrowBounds);
					}
				}
			}
			else if (this.Checked)
			{
				// Draw background for image and text part of the button
				g.FillRectangle(backgroundBrush, imageTextBounds2);

				// Draw background for drop down arrow part of the button
				backgroundBrush.Color = this.InactiveBackColor;
				g.FillRectangle(backgroundBrush, dropDownArrowBounds);
			}
		}

		public override void PaintBorder(Graphics g, Pen pen, Rectangle bounds)
		{
			base.PaintBorder(g, pen, bounds);
		}

		/// <summary>
		/// The divider and arrow are placed from Location, the same parent-relative frame as
		/// Bounds. The arrow is centered near 6 pixels into the strip, so an arrow image 7 wide
		/// starts 3 pixels past the divider, and it is centered vertically.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Get button bounds
			int buttonX = this.Location.X;
			int buttonY = this.Location.Y;
			int buttonX2 = buttonX + Width;
			int dropDownX = buttonX2 - DropDownImageSpace;

			// Get the graphics used for painting
			Graphics g = e.Graphics;

			// Draw a dividing line between text and drop down
			if (this.Separated)
			{
				Pen p = new Pen(this.Border.Color);
				g.DrawLine(p, dropDownX, this.Location.Y, dropDownX, this.Height + this.Border.Top);
				p.Dispose();
			}

			// Draw the arrow
			int ax = dropDownX + 6 - (DropDownArrowImage.Width / 2);
			int ay = Location.Y + (Height / 2) - (DropDownArrowImage.Height / 2);
			ImageUtils.DrawImage(g, DropDownArrowImage, ax, ay, false, this.Enabled, this.BackColor);
		}

		/// <summary>
		/// Only moves that cross the arrow strip edge, compared with the previous point,
		/// invalidate, so the split highlight swaps without repainting on every move.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (! this.Separated)
			{
				base.OnMouseMove(e);
				return;
			}

			Rectangle bounds = this.Bounds;
			Rectangle dropDownArrowBounds = GetDropDownArrowBounds();
			
			// Repaint the mouse move region
			Point mousePoint = new Point(e.X, e.Y);
			bool mouseInDropDownArrow = dropDownArrowBounds.Contains(mousePoint);
			bool mouseMovePointInDropDownArrow = dropDownArrowBounds.Contains(_MouseMovePoint);
			if (mouseInDropDownArrow == true && mouseMovePointInDropDownArrow == false ||
				mouseInDropDownArrow == false && mouseMovePointInDropDownArrow != false)
			{
				this.Invalidate();
			}
			
			// Save the mouse move point for next time	
			_MouseMovePoint = mousePoint;

			base.OnMouseMove(e);
		}

		/// <summary>
		/// The flag is reset on every press; when not Separated, one press raises both the base
		/// mouse down and the arrow mouse down.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this._DropDownArrowMouseDown = false;
			if (this.Separated)
			{
				Rectangle imageTextBounds = GetImageTextBounds();
				Point point = new Point(e.X, e.Y);
				if (imageTextBounds.Contains(point) && this.ButtonEnabled)
					base.OnMouseDown(e);
				else
				{
					this._DropDownArrowMouseDown = true;
					this.OnDropDownArrowMouseDown(e);
				}
			}
			else
			{
				base.OnMouseDown(e);
				this._DropDownArrowMouseDown = true;
				this.OnDropDownArrowMouseDown(e);
			}
		}
		/// <summary>
		/// A release after an arrow press raises only DropDownArrowMouseUp, not the base mouse up.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this._DropDownArrowMouseDown)
			{
				OnDropDownArrowMouseUp(e);
			}
			else
			{
				if (Separated && ButtonEnabled)
					base.OnMouseUp(e);
				else
					base.OnMouseUp(e);
			}
		}

		/// <summary>
		/// The point is taken from the current mouse position in parent coordinates; when not
		/// Separated the arrow click is raised before the base click.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if (this.Separated)
			{
				Rectangle imageTextBounds = this.GetImageTextBounds();
				Point point = this.Parent.PointToClient(Control.MousePosition);
				if (imageTextBounds.Contains(point) && this.ButtonEnabled)
					base.OnClick(e);
				else
					this.OnDropDownArrowClick(e);
			}
			else
			{
				this.OnDropDownArrowClick(e);
				base.OnClick(e);
			}
		}

		public event EventHandler SeparatedChanged;

		protected virtual void OnSeparatedChanged(EventArgs e)
		{
			if (SeparatedChanged != null)
			{
				SeparatedChanged(this, e);
			}
		}

		public event EventHandler ButtonEnabledChanged;
		protected virtual void OnButtonEnabledChanged(EventArgs e)
		{
			if (ButtonEnabledChanged != null)
			{
				ButtonEnabledChanged(this, e);
			}
		}

		// Mouse Events
		public event MouseEventHandler DropDownArrowMouseDown;
		protected virtual void OnDropDownArrowMouseDown(MouseEventArgs e)
		{
			if (DropDownArrowMouseDown != null)
				DropDownArrowMouseDown(this, e);
		}

		public event MouseEventHandler DropDownArrowMouseUp;
		protected virtual void OnDropDownArrowMouseUp(MouseEventArgs e)
		{
			if (DropDownArrowMouseUp != null)
				DropDownArrowMouseUp(this, e);
		}

		public event EventHandler DropDownArrowClick;
		protected virtual void OnDropDownArrowClick(EventArgs e)
		{
			if (DropDownArrowClick != null)
				DropDownArrowClick(this, e);
		}

		/// <summary>
		/// Both rectangles are in parent coordinates and together cover Bounds: the first spans all
		/// but the last DropDownImageSpace pixels, the second only those pixels.
		/// </summary>
		protected Rectangle GetImageTextBounds()
		{
			Rectangle b = Bounds;
			return new Rectangle(b.X, b.Y, b.Width - DropDownImageSpace, b.Height);
		}

		protected Rectangle GetDropDownArrowBounds()
		{
			int dropDownX = this.Location.X + this.Width - DropDownImageSpace;
			return new Rectangle(dropDownX, this.Location.Y, DropDownImageSpace, this.Height);
		}
	}
}
