namespace Cytera.Mesa.Gui.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Windows.Forms;

	using Cytera.Mesa.Gui.Util;

	/// <summary>
	/// Custom MenuItem implementation that allows drawing of an image and renders the selection
	/// in the pre-XP style.
	/// </summary>
	public class BetterMenuItem : System.Windows.Forms.MenuItem {
		/// <summary>
		/// The image slot follows the system small icon size, read once when the type loads. With
		/// 16x16 small icons the arrow and the image centring both use 16.
		/// </summary>
		private static readonly int ImageWidth = SystemInformation.SmallIconSize.Width;
		private static readonly int ImageHeight = SystemInformation.SmallIconSize.Height;
		/// <summary>
		/// Width of the left column that holds the icon and check box. Popup text starts this far
		/// in, and the column fill is ImageSpace - BorderWidth = 25 - 3 = 22 pixels wide.
		/// </summary>
		private static readonly int ImageSpace    = 25;
		/// <summary>
		/// The selection fill of popup items starts 23 pixels in, so the highlight begins just
		/// right of the icon column.
		/// </summary>
		private static readonly int SelectionBoundsDeltaX = 23;
		private static readonly int ShortcutSpace = 20;

		private static readonly int SeparatorHeight = 8;
		private static readonly int BorderWidth     = 3;
		/// <summary>
		/// Every non-separator item is this much taller than the larger of font and icon height. A
		/// 13 pixel bold font and 16 pixel icons give 16 + 8 = 24.
		/// </summary>
		private static readonly int BorderSpace     = SeparatorHeight;

		/// <summary>
		/// The shortcut text is anchored this far left of the item width and grows leftward from
		/// there.
		/// </summary>
		private static readonly int ShortcutDeltaX = 15;
		private static readonly int ArrowWidth = 15;
		private static readonly int TopLevelMenuLeftMargin = 3;
		
		private static Image CascadeArrowImage = Cytera.Mesa.Gui.Util.ImageUtils.LoadImageResource(typeof(BetterMenuItem), "Resources.Images.BetterMenuItem.ArrowMenuCascade.png");
		/// <summary>
		/// Built once and shared by all items: the arrow recoloured to highlight text so it stays
		/// visible on the highlight fill.
		/// </summary>
		private static Image CascadeArrowImageSelected = Cytera.Mesa.Gui.Util.ImageUtils.CreateColorReplacedBitmap(CascadeArrowImage, SystemColors.HighlightText, Color.Empty); // can't clone palletized + transparency
		private Image _Image;
		private Image _SelectedImage;
		private Color _SelectionBorderColor;
		private Color _SelectionFillColor;
		private Font _DefaultMenuItemFont;
		private KeyChord _ShortcutKeyChord;

		/// <summary>
		/// Initializes a new instance of <code>BetterMenuItem</code> with no menu text defined.
		/// </summary>
		public BetterMenuItem() : this(null) {

		}

		/// <summary>
		/// Initializes a new instance of <code>BetterMenuItem</code> with the given text, but
		/// no image or event handler.
		/// </summary>
		/// <param name="text">Text identifying the menu item.</param>
		public BetterMenuItem(string text) : this(text, null) {

		}
		
		/// <summary>
		/// Initializes a new instance of <code>BetterMenuItem</code> with the given text,
		/// image, and event handler.
		/// </summary>
		/// <param name="text">Text identifying the menu item.</param>
		/// <param name="image">Image associated with the menu item.</param>
		public BetterMenuItem(string text, Image image) : base(text) {
			// OwnerDraw must be set for Windows Forms to raise MeasureItem and DrawItem. Without
			// it none of the measuring or drawing overrides below run.
			OwnerDraw = true;
			// Goes through the property so the selected image is built and ImageChanged is raised,
			// the same as for later changes.
			Image = image;

			// These are computed once per item, so later changes to system colours or the menu
			// font do not reach an existing item.
			_SelectionFillColor   = CreateSelectionFillColor();
			_SelectionBorderColor = CreateSelectionBorderColor();
			_DefaultMenuItemFont  = CreateDefaultMenuItemFont();
		}

		/// <summary>
		/// Gets or sets the image associated with this <code>BetterMenuItem</code>.
		/// </summary>
		public virtual Image Image {
			get { return _Image; }
			set {
				// Assigning the same image again does nothing: no new selected image and no event.
				if (_Image != value) {
					_Image = value;
					// The selected image is rebuilt for every new value, including null.
					_SelectedImage = ImageUtils.CreateActiveImage(value);
					OnImageChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the image visible when this <code>BetterMenuItem</code> is
		/// selected.
		/// </summary>
		public virtual Image SelectedImage {
			get { return _SelectedImage; }
		}

		/// <summary>
		/// Gets or sets the key chord used to shortcut to this
		/// <code>BetterMenuItem</code>.
		/// </summary>
		public virtual KeyChord ShortcutKeyChord {
			get { return _ShortcutKeyChord; }
			set { _ShortcutKeyChord = value; }
		}
		
		/// <summary>
		/// Gets the shortcut text associated with this <code>BetterMenuItem</code> or
		/// <code>null</code> if this menu item has no shortcut associated with it.
		/// </summary>
		public virtual string ShortcutText {
			get { 
				if (HasShortcut) {
					// The result is a tab character followed by the chord's string form. The tab
					// is part of what gets measured and drawn.
					return Convert.ToChar(Keys.Tab) + "" + ShortcutKeyChord;
				} 
				return null;
			}
		}
	
		/// <summary>
		/// Gets a value indicating whether this <code>BetterMenuItem</code> has a shortcut
		/// associated with it.
		/// </summary>
		public virtual bool HasShortcut  {
			// ShowShortcut is the base MenuItem flag. An item with a chord but ShowShortcut false
			// reports no shortcut and draws none.
			get { return ShowShortcut && (ShortcutKeyChord != null); }
		}

		/// <summary>
		/// Gets a value indicating whether this <code>BetterMenuItem</code> is a separator.
		/// This is determined by a simple text compare of "-" against this
		/// <code>BetterMenuItem</code>'s Text property, but could change in the
		/// future (hopefully not.)
		/// </summary>
		public virtual bool IsSeparator {
			// Only the exact text "-" counts. " -" or "--" is drawn as an ordinary item.
			get { return "-".Equals(Text); }
		}

		/// <summary>
		/// Gets a value indicating whether this <code>BetterMenuItem</code> is a top-level
		/// menu.
		/// </summary>
		public virtual bool IsTopLevel {
			// Items under a ContextMenu or under another MenuItem are never top level.
			get { return Parent is MainMenu; }
		}	

		/// <summary>
		/// Raised when the <code>Image</code> property of this <code>BetterMenuItem</code>
		/// changes.
		/// </summary>
		public event EventHandler ImageChanged;

		/// <summary>
		/// Raises the <code>ImageChanged</code> event.
		/// </summary>
		/// <param name="e">
		/// Event data.
		/// </param>
		protected void OnImageChanged(EventArgs e) {
			if (ImageChanged != null) {
				ImageChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the <code>MenuItem.MeasureItem</code> event.
		/// </summary>
		/// <param name="e">
		/// Event data.
		/// </param>
		protected override void OnMeasureItem(MeasureItemEventArgs e) {
			// Height and width are set before calling base, so MeasureItem handlers see these
			// values and can still change them.
			e.ItemHeight = MeasureHeight(e.Graphics);
			e.ItemWidth  = MeasureWidth(e.Graphics);

			base.OnMeasureItem(e);
		}

		/// <summary>
		/// Raises the <code>MenuItem.DrawItem</code> event.
		/// </summary>
		/// <param name="e">
		/// Event data.
		/// </param>
		protected override void OnDrawItem(DrawItemEventArgs e) {		
			Rectangle bounds = e.Bounds;
			// Top-level items are drawn one pixel lower and one pixel shorter than their bounds.
			if (IsTopLevel) {
				bounds.Y += 1;
				bounds.Height -= 1;
			}

			Graphics g = e.Graphics;
			// State is a flag set, so only the Selected bit is tested.
			bool selected = ((int) e.State & (int) DrawItemState.Selected) > 0;

			// The background is painted first so the separator, text, arrow and image land on top
			// of it.
			DrawBackground(g, bounds, selected);
			if (IsSeparator) {
				DrawSeparator(g, bounds);
			} else {
				DrawMenu(g, bounds, selected);
			}

			base.OnDrawItem(e);
		}

		/// <summary>
		/// Measures the height of this <code>BetterMenuItem</code>.
		/// </summary>
		/// <param name="g">
		/// The graphics device to use for measurement.
		/// </param>
		/// <returns>
		/// The height of this <code>BetterMenuItem</code>.
		/// </returns>
		protected virtual int MeasureHeight(Graphics g) {
			if (IsSeparator) {
				return SeparatorHeight;
			} else {
				// Separators stay 8 pixels high whatever the font. Other items are as tall as the
				// larger of the bold font and the small icon, plus 8.
				return Math.Max(_DefaultMenuItemFont.Height, SystemInformation.SmallIconSize.Height) + BorderSpace;
			}
		}

		/// <summary>
		/// Measures the width of this <code>BetterMenuItem</code>.
		/// </summary>
		/// <param name="g">
		/// The graphics device to use for measurement.
		/// </param>
		/// <returns>
		/// The width of this <code>BetterMenuItem</code>.
		/// </returns>
		protected virtual int MeasureWidth(Graphics g) {
			StringFormat format = new StringFormat();
			format.HotkeyPrefix = HotkeyPrefix.Show;

			Font textFont = SystemInformation.MenuFont;
			if (DefaultItem) {
				textFont = _DefaultMenuItemFont;
			}

			// HotkeyPrefix.Show makes the measured width match the drawn text, where '&' is hidden
			// and its letter underlined. Text is wrapped at 1000 pixels.
			SizeF textSizeF = g.MeasureString(Text, textFont, 1000, format);
			int textWidth, shortcutWidth;

			textWidth = (int) textSizeF.Width;
			shortcutWidth = (int) g.MeasureString(ShortcutText, textFont, 1000, format).Width;

			// Top-level items without an image take exactly the text width. Popup items always
			// reserve the image column and the shortcut gap: text 60 and shortcut 40 give 25 + 60
			// + 20 + 40 = 145.
			if (IsTopLevel) {
				if (Image == null) {
					return textWidth;
				}

				return ImageSpace + textWidth;
			} else {
				return ImageSpace + textWidth + ShortcutSpace + shortcutWidth;
			}
		}

		/// <summary>
		/// Draws this <code>BetterMenuItem</code> on the given graphics device.
		/// </summary>
		/// <param name="g">
		/// Graphics device upon which to draw the menu
		/// </param>
		/// <param name="bounds">
		/// The bounds that this menu may occupy.
		/// </param>
		/// <param name="selected">
		/// Indicates whether the menu is selected; that is, whether the mouse
		/// cursor is currently positioned over this large button
		/// </param>
		protected virtual void DrawMenu(Graphics g, Rectangle bounds, bool selected) {
			DrawMenuText(g, bounds, selected);

			// Top-level items never draw a cascade arrow or the selected image.
			if (!IsTopLevel) {
				if (IsParent) {
					DrawArrow(g, bounds, selected);
				}

				if (Image != null) {
					// A selected but disabled item keeps its normal image.
					if (selected && Enabled) {
						DrawImage(g, SelectedImage, bounds, selected);
					} else {
						DrawImage(g, Image, bounds, selected);
					}
				}
			} else {
				if (Image != null) {
					DrawImage(g, Image, bounds, selected);
				}
			}
		}

		/// <summary>
		/// Draws the background of this <code>BetterMenuItem</code> on the given
		/// graphics device.
		/// </summary>
		/// <param name="g">
		/// Graphics device upon which to draw the background.
		/// </param>
		/// <param name="bounds">
		/// The area in which this <code>BetterMenuItem</code>'s background
		/// may be drawn.
		/// </param>
		/// <param name="selected">
		/// Indicates whether this <code>BetterMenuItem</code> is selected; that
		/// is, whether the mouse cursor is currently positioned over this 
		/// <code>BetterMenuItem</code>.
		/// </param>
		protected virtual void DrawBackground(Graphics g, Rectangle bounds, bool selected) {
			Brush fillBrush = null;
			Pen borderPen = null;

			// Selected top-level items get a light fill with a dark border; selected popup items
			// get the highlight fill.
			if (IsTopLevel) {
				if (selected) {
					borderPen = new Pen(SystemColors.ControlDark, 1);
					fillBrush = new SolidBrush(SystemColors.ControlLight);
				} else {
					fillBrush = new SolidBrush(SystemColors.Control);
				}
			} else {
				if (selected) {
					fillBrush = new SolidBrush(SystemColors.Highlight);
					borderPen = new Pen(SystemColors.HighlightText, 1);
				} else {
					fillBrush = new SolidBrush(SystemColors.Menu);
				}	
			}	

			Rectangle selectionBounds = bounds;
			if (!IsTopLevel) {
				selectionBounds = new Rectangle(bounds.X + SelectionBoundsDeltaX,
					bounds.Y, bounds.Width - SelectionBoundsDeltaX, bounds.Height);
			}

			g.FillRectangle(fillBrush, selectionBounds);

			// Only selected items have a border pen.
			if (borderPen != null) {
				Rectangle selectionBorderBounds = selectionBounds;
				// DrawRectangle covers width + 1 pixels, so the rectangle is shrunk by one to stay
				// inside the fill.
				selectionBorderBounds.Width  -= 1;
				selectionBorderBounds.Height -= 1;
				if (!IsTopLevel) {
					g.DrawRectangle(borderPen, selectionBorderBounds);
				} else {
					// The top-level border draws only the left, top and right sides; the bottom is
					// left open.
					g.DrawLine(borderPen,
						selectionBorderBounds.X,
						selectionBorderBounds.Y,
						selectionBorderBounds.X,
						selectionBorderBounds.Y + selectionBorderBounds.Height);
					g.DrawLine(borderPen,
						selectionBorderBounds.X,
						selectionBorderBounds.Y,
						selectionBorderBounds.X + selectionBorderBounds.Width,
						selectionBorderBounds.Y);
					g.DrawLine(borderPen,
						selectionBorderBounds.X + selectionBorderBounds.Width,
						selectionBorderBounds.Y,
						selectionBorderBounds.X + selectionBorderBounds.Width,
						selectionBorderBounds.Y + selectionBorderBounds.Height);
				}
				borderPen.Dispose();
			}

			// The icon column is painted after the selection fill, so popup items show it whether
			// or not they are selected.
			if (!IsTopLevel) {
				Rectangle imageColumnBounds = new Rectangle(bounds.X, bounds.Y, 
					ImageSpace - BorderWidth, bounds.Height);

				g.FillRectangle(SystemBrushes.ControlLight, imageColumnBounds);
				// Checked items get an inset framed box in the icon column. The image, if any, is
				// drawn over it later.
				if (Checked) {
					Rectangle imageColumnSelectedBounds = Rectangle.Inflate(imageColumnBounds, -1, -1);
					g.FillRectangle(SystemBrushes.ControlLightLight, imageColumnSelectedBounds);
					g.DrawRectangle(SystemPens.ControlDark, imageColumnSelectedBounds);
				}
			}

			fillBrush.Dispose();
		}
		
		/// <summary>
		/// Draws a separator in the given graphics device.
		/// </summary>
		/// <param name="g">
		/// Graphics device used to draw the item.
		/// </param>
		/// <param name="bounds">
		/// The bounds of this <code>BetterMenuItem</code>.
		/// </param> 
		protected virtual void DrawSeparator(Graphics g, Rectangle bounds) {
			Pen separatorPen = new Pen(SystemColors.ControlDark);

			int leftOffset = bounds.Left + ImageSpace;		
			int startX = leftOffset, endX = leftOffset + bounds.Width;  
			int y = bounds.Top + bounds.Height / 2;
			g.DrawLine(separatorPen, startX, y, endX, y);
				
			separatorPen.Dispose();
		}

		/// <summary>
		/// Draws the text of this <code>BetterMenuItem</code> on the given graphics device.
		/// </summary>
		/// <param name="g">
		/// The graphics device on which to draw the menu item.
		/// </param>
		/// <param name="bounds">
		/// The bounds of this <code>BetterMenuItem</code>.
		/// </param>
		/// <param name="selected">
		/// Indicates whether this <code>BetterMenuItem</code> is currently selected
		/// by the user.
		/// </param>
		protected virtual void DrawMenuText(Graphics g, Rectangle bounds, bool selected) {
			Font font = SystemInformation.MenuFont;
			if (DefaultItem) {
				font = _DefaultMenuItemFont;
			}

			SolidBrush brush = null;
			if (!Enabled) {
				brush = new SolidBrush(SystemColors.GrayText);
			} else if (!IsTopLevel && selected == true) { 
				brush = new SolidBrush(SystemColors.HighlightText);				
			} else {
				brush = new SolidBrush(SystemColors.MenuText);	
			}

			StringFormat format = new StringFormat();
			format.HotkeyPrefix = HotkeyPrefix.Show;

			int leftOffset = bounds.Left;
			int textX = leftOffset;
			// Vertically centred: a 24 pixel item with a 13 pixel font puts the text at top + 5.
			int textY = bounds.Top + (bounds.Height - font.Height) / 2;
			if (IsTopLevel) {
				textX += TopLevelMenuLeftMargin;
				if (Image != null) {
					textX += ImageSpace;
				}
			} else {
				textX += ImageSpace;
			}

			g.DrawString(Text, font, brush, textX, textY, format);

			if (!IsTopLevel && HasShortcut)
			{
				font = SystemInformation.MenuFont;

				format = new StringFormat();
				format.HotkeyPrefix = HotkeyPrefix.Show;
				// With right-to-left layout the given x is where the text ends, so every shortcut
				// lines up at width - 15 whatever its length.
				format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

				float shortcutWidth = g.MeasureString(ShortcutText, font, 1000, format).Width;

				g.DrawString(ShortcutText, font, brush, 
					bounds.Width - ShortcutDeltaX,
					bounds.Top + (bounds.Height - font.Height) / 2, 
					format);
			}

			brush.Dispose();
		}

		/// <summary>
		/// Draws the given menu image within the given area.
		/// </summary>
		/// <param name="g">
		/// Graphics device upon which to draw the menu.
		/// </param>
		/// <param name="menuImage">
		/// The menu image.
		/// </param>
		/// <param name="bounds">
		/// The area in which the image is to be rendered.
		/// </param>
		/// <param name="selected">
		/// Indicates whether this menu item is selected.
		/// </param>
		protected virtual void DrawImage(Graphics g, Image menuImage, Rectangle bounds,
			bool selected) {
			int leftOffset = bounds.Left + BorderWidth;

			int imageX = leftOffset; 
			// Centred on the system small icon height, not on the image's own height.
			int imageY = bounds.Top + (bounds.Height - ImageHeight) / 2;
			if (IsTopLevel) {
				imageX += TopLevelMenuLeftMargin;
			}

			ImageUtils.DrawImage(g, menuImage, imageX, imageY, false, Enabled, SystemColors.ControlLight);
		}
		
		/// <summary>
		/// Draws the cascade arrow used to indicate that there are one or more sub-menus
		/// associated with this <code>BetterMenuItem</code>, within the given
		/// bounds.
		/// </summary>
		/// <param name="g">
		/// The graphics device to use to draw the arrow.
		/// </param>
		/// <param name="bounds">
		/// The area within which drawing can be performed.
		/// </param>
		/// <param name="selected">
		/// Indicates whether this menu item is selected.
		/// </param>
		protected virtual void DrawArrow(Graphics g, Rectangle bounds, bool selected) {
			Image image;
			if (selected) {
				image = CascadeArrowImageSelected;
			} else {
				image = CascadeArrowImage;
			}

			// The arrow is scaled to the small icon size and placed against the item's right edge.
			g.DrawImage(image, 
				bounds.Left + bounds.Width - ArrowWidth, 
				bounds.Top + (bounds.Height - ImageHeight) / 2, 
				ImageWidth, ImageHeight);
		}

		/// <summary>
		/// Creates a color in which selected menu items should appear.
		/// </summary>
		/// <returns>
		/// A color for use as a selection for a menu item.
		/// </returns>
		protected virtual Color CreateSelectionFillColor() {
			Color color = SystemColors.Highlight;

			return ColorUtils.AdjustColorLightness(SystemColors.Highlight, 1.5f);
		}

		/// <summary>
		/// Creates the color for the border of selected menu items.
		/// </summary>
		/// <returns>
		/// A color for use as the border of menu items.
		/// </returns>
		protected virtual Color CreateSelectionBorderColor() {
			Color color = SystemColors.Highlight;

			return ColorUtils.AdjustColorLightness(SystemColors.Highlight, 0.5f);
		}

		/// <summary>
		/// Creates the font used to draw default menu items.
		/// </summary>
		/// <returns>
		/// A font for default menu items.
		/// </returns>
		protected virtual Font CreateDefaultMenuItemFont() {
			Font defaultFont = SystemInformation.MenuFont;

			// This new Font belongs to the item and is released in Dispose.
			return new Font(defaultFont, FontStyle.Bold);
		}

		/// <summary>
		/// Releases all resources held by this object.
		/// </summary>
		/// <param name="disposing">
		/// Indicates whether the object is being disposed explicitly (true) or
		/// implicitly (false).
		/// </param>
		protected override void Dispose(bool disposing) {
			// Only the per-item font is disposed. The static arrow images are shared by all items
			// and stay alive.
			if (disposing) {
				if (_DefaultMenuItemFont != null) {
					_DefaultMenuItemFont.Dispose();
					_DefaultMenuItemFont = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
