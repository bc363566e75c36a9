using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>A <see cref="System.Windows.Forms.ListBox"/> with extra convenience features.</summary>
	public class BetterListBox : ListBox, TextInputItemMatchFinder.IItemSource
	{
		/// <summary>
		/// Default row height in pixels, also used as the designer default for ItemHeight.
		/// </summary>
		public const int DEFAULT_ITEM_HEIGHT = 18;

		private Image _ItemImage;
		private Padding _ItemImageMargin;
		private Padding _ItemTextMargin;
		private string _ItemTextNullFormat;
		private Color _DisabledForeColor;
		private bool _FindMatchingItemOnTextInput;
		private TextInputItemMatchFinder _TextInputItemMatchFinder;
		private bool _HotTracking;

		public BetterListBox()
			: base()
		{
			// Created before the defaults below are applied; it reads items back through this
			// control as its item source.
			_TextInputItemMatchFinder = new TextInputItemMatchFinder(this);

			// change defaults
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.SelectionMode = SelectionMode.One;
			// ItemHeight only governs rows because of the fixed owner-draw mode set just above,
			// which also routes all painting through OnDrawItem.
			this.ItemHeight = DEFAULT_ITEM_HEIGHT;
			this.ItemImageMargin = new Padding(2, 0, 4, 0);
			this.ItemTextMargin = Padding.Empty;
			this.ItemTextNullFormat = "";
			this.DisabledForeColor = SystemColors.ControlDark;
			this.FindMatchingItemOnTextInput = true;

			this.Margin = Padding.Empty;
			this.BorderStyle = BorderStyle.None;
			this.Sorted = false;
			this.HotTracking = false;
		}

		// Overridden Properties

		[
		DefaultValue(DEFAULT_ITEM_HEIGHT)
		]
		public override int ItemHeight
		{
			get
			{
				return base.ItemHeight;
			}
			set
			{
				base.ItemHeight = value;
			}
		}

		// New Properties

		[
		Category("Appearance")
		]
		public virtual Image ItemImage
		{
			get
			{
				return _ItemImage;
			}
			set
			{
				_ItemImage = value;
				Refresh();
			}
		}

		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Description("Image Margin."),
		DefaultValue(typeof(Padding), "0, 0, 0, 0"),
		Category("Appearance")
		]
		public virtual Padding ItemImageMargin
		{
			get
			{
				return _ItemImageMargin;
			}
			set
			{
				_ItemImageMargin = value;
				Refresh();
			}
		}

		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Description("Text Margin."),
		DefaultValue(typeof(Padding), "0, 0, 0, 0"),
		Category("Appearance")
		]
		public virtual Padding ItemTextMargin
		{
			get
			{
				return _ItemTextMargin;
			}
			set
			{
				_ItemTextMargin = value;
				Refresh();
			}
		}

		[
		Category("Appearance"),
		DefaultValue("")
		]
		public virtual string ItemTextNullFormat
		{
			get
			{
				return _ItemTextNullFormat;
			}
			set
			{
				_ItemTextNullFormat = value;
				Refresh();
			}
		}

		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Description("The color of disabled text."),
		DefaultValue(typeof(Color), "ControlDark"),
		Category("Appearance")
		]
		public virtual Color DisabledForeColor
		{
			get
			{
				return _DisabledForeColor;
			}
			set
			{
				_DisabledForeColor = value;
				Refresh();
			}
		}

		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		DefaultValue(true),
		Category("Behavior")
		]
		public virtual bool FindMatchingItemOnTextInput
		{
			get
			{
				return _FindMatchingItemOnTextInput;
			}
			set
			{
				_FindMatchingItemOnTextInput = value;
			}
		}

		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		DefaultValue(false),
		Category("Behavior")
		]
		public virtual bool HotTracking
		{
			get
			{
				return _HotTracking;
			}
			set
			{
				_HotTracking = value;
			}
		}

		// New Methods

		/// <summary>Use this method presumably instead of Items.Count.</summary>
		/// <returns>The result of Items.Count.</returns>
		public virtual int GetItemCount()
		{
			return Items.Count;
		}

		/// <summary>Use this method presumably instead of base.GetItemText(Items[index]).</summary>
		/// <param name="index">The index of the item to get the text for.</param>
		/// <returns>The result of the call to base.GetItemText(Items[index]).</returns>
		public virtual string GetItemText(int index)
		{
			// Both painting and type-ahead go through this overload, so a subclass that overrides
			// it changes both together.
			return base.GetItemText(Items[index]);
		}

		/// <summary>Allow subclasses to override on an item-by-item basis.  This implementation just returns ItemImage.</summary>
		/// <param name="index">The index of the list item.</param>
		/// <returns>The item image.</returns>
		public virtual Image GetItemImage(int index)
		{
			return ItemImage;
		}

		/// <summary>
		/// Case-insensitive prefix test: true when textA starts with textB. A null on either side
		/// never matches.
		/// </summary>
		public virtual bool IsTextMatch(string textA, string textB)
		{
			if (textA == null || textB == null)
			{
				return false;
			}
			return textA.ToLower().StartsWith(textB.ToLower());
		}

		// Overridden Methods

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);

			// Note that e.Index can be -1
			// Such as when the mouse cursor overlaps a portion of the list box below its last item
			int index = e.Index;
			if (index < 0)
			{
				return;
			}

			Graphics graphics = e.Graphics;
			Rectangle bounds = e.Bounds;

			// Reset the background color for the index that is changing.
			e.DrawBackground();

			Image image = GetItemImage(e.Index);
			string text = GetItemText(e.Index);
			Color foreColor = ForeColor; // Prepare for drawing selected item with default colors.
			Color backColor = BackColor; // Prepare for drawing selected item with default colors.

			// If the item state is Selected, then highlight option.
			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				// Selected rows use the system highlight pair regardless of ForeColor and
				// BackColor.
				foreColor = SystemColors.HighlightText;
				backColor = SystemColors.Highlight;
			}

			// Note that ItemHeight is taken into account when painting the image.
			LabelControl.PaintLabel(graphics, HorizontalAlignment.Left, VerticalAlignment.Center,
				bounds, text, ItemTextMargin, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, Font,
				foreColor, backColor, Color.Empty, image, ItemImageMargin, Enabled, false, false);

			// Drawn last so the focus rectangle sits on top of the painted label.
			e.DrawFocusRectangle();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (HotTracking)
			{
				int index = IndexFromPoint(e.X, e.Y);
				// IndexFromPoint yields a negative value off the items; with HotTracking on, the
				// selection follows the pointer without a click.
				if (index >= 0 && index < Items.Count)
				{
					SelectedIndex = index;
				}
			}

			base.OnMouseMove(e);
		}

		/// <summary>
		/// Type-ahead search. Only WM_CHAR (258) is intercepted, and only when enabled and the list
		/// has items. A handled WM_CHAR never reaches the base list box, so its own character
		/// search does not run.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// Early exits

			if (!FindMatchingItemOnTextInput || Items.Count == 0)
			{
				base.WndProc(ref m);
				return;
			}

			if (m.Msg != 258) // WM_CHAR Message
			{
				base.WndProc(ref m);
				return;
			}

			// Identify which character was typed
			char c = (char)(int)m.WParam;

			// Get currently selected index
			int selectedIndex = 0;
			if (SelectedIndices.Count > 0)
			{
				// With several items selected the last one counts; with none, the search is based
				// on item 0.
				selectedIndex = SelectedIndices[SelectedIndices.Count - 1];
			}

			// Update input string based on typed char
			_TextInputItemMatchFinder.UpdateTextInputString(c);

			// Exit early if we just added a char and the currently selected item will match the new string
			string newString = _TextInputItemMatchFinder.TextInputString;
			// When the typed string just grew and the current item still matches, the selection
			// stays put. For example, typing "b" then "e" stays on "Beta" instead of jumping
			// ahead.
			if (newString.Length > 1 && _TextInputItemMatchFinder.IsMatch(GetItemText(selectedIndex)))
			{
				return;
			}

			// Increment the selected index before finding a match
			if (SelectedIndices.Count > 0)
			{
				// Otherwise the search starts one past the current item and wraps to 0 at the end,
				// so the current item is checked last.
				selectedIndex = SelectedIndices[SelectedIndices.Count - 1] + 1;
				if (selectedIndex == Items.Count)
				{
					// loop back to first item
					selectedIndex = 0;
				}
			}

			// Find first matching string
			int match = _TextInputItemMatchFinder.FindFirstMatchingItem(selectedIndex);
			// With no match the selection is left unchanged.
			if (match >= 0)
			{
				SelectedIndex = match;
			}
		}
	}
}
