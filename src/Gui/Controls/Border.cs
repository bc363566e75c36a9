namespace Cytera.Mesa.Gui.Controls
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// Controls the Border styling for use in paints.
	/// </summary>
	[TypeConverter(typeof(Border.BorderConverter))]
	public struct Border
	{
		public static readonly Border Empty = new Border(0, Color.Empty);
		private int _Left;
		private int _Top;
		private int _Right;
		private int _Bottom;
		private Color _Color;

		/// <summary>
		/// Paints a border.  Specifying an all thickness will make a border around the bounds
		/// outside of any other border specified.   Specifying left, top, right, and bottom
		/// thickness will cause those borders to be drawn around the bounds inside of any
		/// border specified by all.
		/// </summary>
		public static void PaintBorder(int allThickness,
			int leftThickness, int topThickness, int rightThickness, int bottomThickness,
			Graphics g, Pen pen, int x, int y, int width, int height)
		{
			if (allThickness != 0)
			{
				int t = allThickness;

				// A one-pixel pen needs no adjustment beyond shrinking by one, since DrawRectangle
				// covers width + 1 pixels.
				if (allThickness == 1)
				{
					g.DrawRectangle(pen, x, y, width - 1, height - 1);
				}
				else
				{
					// The .NET rect drawing api seems half pixel off.  What you 'expect' is
					// for it to draw a square around the select bounds.  But I am certain it actually
					// draws a square around 1/2 of the bounds, extending by 1/2 on the lower right corner
					// and outside the bounds at the top/left corner.   This doesn't really effect the high
					// resolutions these days.    But is at all noticable at low res.  To fix for
					// low res users, we move the topleft corner right and down 1/2 of the thickness.  And make each dimension width/height
					// smaller by that same amount.   This will make the squares drawn sit entirely inside of the
					// select bounds, which is our goal in this whole song and dance.
					//
					// No need to fix -1 pen widths since that is by definition 'thin' anyway.
					pen.Width = t;
					int fixo = (t / 2);
					// Example: thickness 4 at x 0, width 100 gives a rectangle from 2 to 98, so
					// the pen's stroke of 0 to 100 stays inside the bounds.
					int xo = x + fixo;
					int yo = y + fixo;
					int wo = width - t;
					int ho = height - t;

					g.DrawRectangle(pen, xo, yo, wo, ho);
				}
			}
			else
			{
				if (leftThickness != 0)
				{
					// The pen passed in has its width changed for each side and keeps the last
					// width set.
					pen.Width = leftThickness;

					int lg = x + (leftThickness / 2);
					// The line runs to y + height; the bottom and right sides add x and y the same
					// way.
					g.DrawLine(pen, lg, y, lg, y + height);
				}

				if (bottomThickness != 0)
				{
					pen.Width = bottomThickness;

					int bg = height - 1;

					if (bottomThickness > 1)
					{
						// Example: bottom 3, height 50 gives 50 - 1 - 1 = 48, so the line covers
						// rows 47 to 49.
						bg = height - (bottomThickness / 2);

						// lower right pixel expansion.
						// odd number thickness needs adjustment of -1 to
						// move the larger pixel expansion from inside to outside.
						if (bottomThickness % 2 != 0)
						{
							bg--;
						}
					}

					bg = y + bg;

					g.DrawLine(pen, x, bg, x + width, bg);
				}

				if (rightThickness != 0)
				{
					pen.Width = rightThickness;

					int rg = width - 1;

					if (rightThickness > 1)
					{
						rg = width - (rightThickness / 2);

						// lower right pixel expansion.
						// odd number thickness needs adjustment of -1 to
						// move the larger pixel expansion from inside to outside.
						if (rightThickness % 2 != 0)
						{
							rg--;
						}
					}

					rg = x + rg;

					g.DrawLine(pen, rg, y, rg, y + height);
				}

				if (topThickness != 0)
				{
					pen.Width = topThickness;

					int tg = y + (topThickness / 2);
					g.DrawLine(pen, x, tg, x + width, tg);
				}
			}
		}

		public Border(int all) : this(all, Color.Empty)
		{
		}

		public Border(int left, int top, int right, int bottom)
			: this(left, top, right, bottom, Color.Empty)
		{
		}

		public Border(int all, Color color) : this(all, all, all, all, color)
		{
		}

		public Border(Border border, Color color) : this(border.Left, border.Top, border.Right, border.Bottom, color)
		{
		}

		public Border(int left, int top, int right, int bottom, Color color)
		{
			this._Left = left;
			this._Top = top;
			this._Right = right;
			this._Bottom = bottom;
			this._Color = color;
		}

		public Color Color
		{
			get
			{
				return _Color;
			}
			set
			{
				_Color = value;
			}
		}

		[DefaultValue(typeof(int), "0")]
		public int Left
		{
			get
			{
				return this._Left;
			}
			set
			{
				this._Left = value;
			}
		}

		[DefaultValue(typeof(int), "0")]
		public int Top
		{
			get
			{
				return this._Top;
			}
			set
			{
				this._Top = value;
			}
		}

		[DefaultValue(typeof(int), "0")]
		public int Right
		{
			get
			{
				return this._Right;
			}
			set
			{
				this._Right = value;
			}
		}

		[DefaultValue(typeof(int), "0")]
		public int Bottom
		{
			get
			{
				return this._Bottom;
			}
			set
			{
				this._Bottom = value;
			}
		}

		/// <summary>
		/// Paints the border for the specified control.  The border inset is outside of the
		/// bounds of the control.
		/// </summary>
		public void Paint(Graphics g, Pen pen, Control c)
		{
			this.Paint(g, pen, 0, 0, c.Width, c.Height);
		}

		/// <summary>
		/// Paints the border for the specified rectangle.  The border inset is inside the
		/// rectangle bounds.
		/// </summary>
		public void Paint(Graphics g, Pen pen, Rectangle bounds)
		{
			this.Paint(g, pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}

		/// <summary>
		/// Paints the border for the specified x, y, width, height.  The border inset is
		/// inside the x, y, width, height bounds.
		/// </summary>
		public void Paint(Graphics g, Pen pen, int x, int y, int width, int height)
		{
			// A single thickness is used only when all four sides match; otherwise each nonzero
			// side is drawn separately with its own pen width.
			int all = 0;
			if (Left == Top &&
				Left == Right &&
				Left == Bottom)
			{
				all = Left;
			}

			PaintBorder(all, Left, Top, Right, Bottom, g, pen, x, y, width, height);
		}

		public class BorderConverter : ExpandableObjectConverter
		{
			private const char COLOR_SEPARATOR = ';';
			private const char NUMBER_SEPARATOR = ',';

			private static readonly string COLOR_SEPARATOR_STRING = COLOR_SEPARATOR + " ";
			private static readonly string NUMBER_SEPARATOR_STRING = NUMBER_SEPARATOR + " ";

			private static readonly string[] PROPERTY_SORT_ORDER = new string[] { "Color", "Left", "Top", "Right", "Bottom" };

			public override bool CanConvertTo(ITypeDescriptorContext
				context, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					return true;
				}
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (value is Border)
				{
					Border border = (Border)value;

					if (destinationType == typeof(string))
					{
						ColorConverter cc = new ColorConverter();
						string color = (string)cc.ConvertTo(context, culture, border.Color, destinationType);

						// String form is "color; left, top, right, bottom", which ConvertFrom
						// reads back.
						return color + COLOR_SEPARATOR_STRING + border.Left + NUMBER_SEPARATOR_STRING + border.Top + NUMBER_SEPARATOR_STRING + border.Right + NUMBER_SEPARATOR_STRING + border.Bottom;
					}
					else if (destinationType == typeof(InstanceDescriptor))
					{
						// Parameter types must match the five-argument constructor exactly, or
						// GetConstructor returns null and designer code generation fails.
						object[] parameters = new object[] { border.Left, border.Top, border.Right, border.Bottom, border.Color };
						Type[] parameterTypes = new Type[] { typeof(int), typeof(int), typeof(int), typeof(int), typeof(Color) };
						ConstructorInfo cInfo = typeof(Border).GetConstructor(parameterTypes);
						return new InstanceDescriptor(cInfo, parameters);
					}
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					Color color = Color.Empty;

					// separate out the pieces into a color and the left, top, right, bottom borders
					string[] pieces = ((string)value).Split(COLOR_SEPARATOR);

					string[] numbers = null;
					// With no ';' the whole text is read as the four numbers and the color stays
					// Empty; fewer than four numbers throws, as does a non-integer.
					if (pieces.Length == 2)
					{
						// convert color
						ColorConverter cc = new ColorConverter();
						color = (Color)cc.ConvertFrom(context, culture, pieces[0].Trim());

						numbers = pieces[1].Split(NUMBER_SEPARATOR);
					}
					else
					{
						numbers = pieces[0].Split(NUMBER_SEPARATOR);
					}

					// convert border
					return new Border(int.Parse(numbers[0].Trim()), int.Parse(numbers[1].Trim()), int.Parse(numbers[2].Trim()), int.Parse(numbers[3].Trim()), color);
				}
				return base.ConvertFrom(context, culture, value);
			}

			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
			{
				// Rebuilds the struct from the edited properties, since changing a field of a
				// boxed copy would not reach the owning control.
				return new Border((int)propertyValues["Left"], (int)propertyValues["Top"], (int)propertyValues["Right"], (int)propertyValues["Bottom"], (Color)propertyValues["Color"]);
			}
			
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
				// Sorting puts Color first, then the sides in constructor order, in the property
				// grid.
				return props.Sort(PROPERTY_SORT_ORDER);
			}
		}
	}
}
