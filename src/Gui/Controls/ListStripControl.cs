namespace Cytera.Mesa.Gui.Controls {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Windows.Forms.Layout;
	using Cytera.Mesa.Gui.Util;
	
	/// <summary>
	/// Control that displays a horizontal strip of selectable items.
	/// </summary>
	[DefaultProperty("ImageList")]
	public class ListStripControl : VirtualControlPanel, TextInputItemMatchFinder.IItemSource {
		#region Static Fields
		
		private static Image LeftScrollButtonEnabledImage;
		private static Image LeftScrollButtonDisabledImage;
		private static Image RightScrollButtonEnabledImage;
		private static Image RightScrollButtonDisabledImage;
		
		#endregion
		
		#region Instance Fields
		
		private ListStripLayout _LayoutEngine;
		private ListStripItemCollection _Items;
		private SelectedListStripItemCollection _SelectedItems;
		private ImageList _ImageList;
		private bool _Scrollable;
		private bool _MultiSelect;
		private bool _AllowDeselect;
		private bool _DragSelect;
		private bool _DragScroll;
		private bool _HideSelection;
		private bool _DrawFocus;
		private ListStripItemWidthStyle _ItemWidthStyle;
		private int _ItemWidth;
		private int _ItemWidthStyleCompactMinimumItemWidth;
		private int _SpaceBetweenItems;
		private bool _DrawItemSeparators;
		private ListStripItemSeparatorStyle _ItemSeparatorStyle;
		private bool _ReadOnly;
		private bool _LabelEdit;
		private Color _ItemSeparatorColor;
		private Color _SelectedItemSeparatorColor;
		private Color _SelectedItemForeColor;
		private Color _SelectedItemBackColor;
		private Font _SelectedItemFont;
		private bool _PaintingSuspended;
		internal int _ViewPortX;
		private ListStripItem _FocusedItem;
		private ListStripItem _SelectionRangeStartItem;
		private ListStripItem _DraggingItem;
		private Rectangle _ItemDragStartRectangle;
		private MouseButtons _ItemDragButton;
		private bool _ItemDragStarted;
		private ListStripItem _OnMouseUpSelectedItem;
		private ListStripItem _LabelEditingItem;
		private TextBox _LabelEditTextBox;
		private bool _OnMouseUpStartLabelEditTimer;
		private Timer _LabelEditTimer;
		private ListStripItem _LabelEditTimerTickItem;
		private ButtonControl _LeftScrollButton;
		private ButtonControl _RightScrollButton;
		private Border _ScrollButtonEnabledActiveBorder;
		private Color _ScrollButtonEnabledActiveBackColor;
		private Timer _ScrollTimer;
		private bool _ScrollingLeft;
		private bool _ScrollingRight;
		private int _ScrollTicks;
		private TextInputItemMatchFinder _TextInputItemMatchFinder;
		
		#endregion
		
		#region Static Constructor
		
		/// <summary>
		/// The arrow images are loaded once and shared by every instance. Each image is loaded with
		/// ControlDark and Window passed to the color replacement loader.
		/// </summary>
		static ListStripControl() {
			LeftScrollButtonEnabledImage = Cytera.Mesa.Gui.Util.ImageUtils.LoadImageResourceWithColorReplacement(typeof(ListStripControl), "Resources.Images.ListStripControl.ArrowLeftFilled.png", SystemColors.ControlDark, SystemColors.Window);
			LeftScrollButtonDisabledImage = Cytera.Mesa.Gui.Util.ImageUtils.LoadImageResourceWithColorReplacement(typeof(ListStripControl), "Resources.Images.ListStripControl.ArrowLeftOutlined.png", SystemColors.ControlDark, SystemColors.Window);
			RightScrollButtonEnabledImage = Cytera.Mesa.Gui.Util.ImageUtils.LoadImageResourceWithColorReplacement(typeof(ListStripControl), "Resources.Images.ListStripControl.ArrowRightFilled.png", SystemColors.ControlDark, SystemColors.Window);
			RightScrollButtonDisabledImage = Cytera.Mesa.Gui.Util.ImageUtils.LoadImageResourceWithColorReplacement(typeof(ListStripControl), "Resources.Images.ListStripControl.ArrowRightOutlined.png", SystemColors.ControlDark, SystemColors.Window);
		}
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Creates a new instance of ListStripControl.
		/// </summary>
		public ListStripControl() {
			// The property setters below call PerformLayout. Suspending layout keeps them from
			// laying out a half-built control.
			this.SuspendLayout();
			
			_LayoutEngine = new ListStripLayout(this);
			
			_Items = new ListStripItemCollection(this);
			_Items.ListStripItemInserted += new ListStripItemEventHandler(Items_ListStripItemInserted);
			_Items.ListStripItemRemoved += new ListStripItemEventHandler(Items_ListStripItemRemoved);
			_Items.ListStripItemsClearing += new EventHandler(Items_ListStripItemsClearing);
			
			_SelectedItems = new SelectedListStripItemCollection(this);
			
			_TextInputItemMatchFinder = new TextInputItemMatchFinder(this);
			
			_LeftScrollButton = new ButtonControl();
			_LeftScrollButton.DrawImageShadowWhenActive = false;
			_LeftScrollButton.Visible = true;
			_LeftScrollButton.BackColor = Color.Empty;
			_LeftScrollButton.MouseDown += new MouseEventHandler(LeftScrollButton_MouseDown);
			_LeftScrollButton.MouseUp += new MouseEventHandler(LeftScrollButton_MouseUp);
			_LeftScrollButton.MouseEnter += new EventHandler(LeftScrollButton_MouseEnter);
			_LeftScrollButton.MouseLeave += new EventHandler(LeftScrollButton_MouseLeave);
			this.VirtualControls.Add(_LeftScrollButton);
			
			_RightScrollButton = new ButtonControl();
			_RightScrollButton.Visible = true;
			_RightScrollButton.DrawImageShadowWhenActive = false;
			_RightScrollButton.BackColor = Color.Empty;
			_RightScrollButton.MouseDown += new MouseEventHandler(RightScrollButton_MouseDown);
			_RightScrollButton.MouseUp += new MouseEventHandler(RightScrollButton_MouseUp);
			_RightScrollButton.MouseEnter += new EventHandler(RightScrollButton_MouseEnter);
			_RightScrollButton.MouseLeave += new EventHandler(RightScrollButton_MouseLeave);
			this.VirtualControls.Add(_RightScrollButton);
			
			_LeftScrollButton.Image = LeftScrollButtonDisabledImage;
			_RightScrollButton.Image = RightScrollButtonDisabledImage;
			
			// The button's default hover look is kept here so that UpdateScrollButtonsDisplay can
			// restore it whenever scrolling becomes possible again.
			_ScrollButtonEnabledActiveBorder = _RightScrollButton.ActiveBorder;
			_ScrollButtonEnabledActiveBackColor = _RightScrollButton.ActiveBackColor;
			
			_LabelEditTextBox = new System.Windows.Forms.TextBox();
			_LabelEditTextBox.BorderStyle = BorderStyle.None;
			_LabelEditTextBox.Margin = new System.Windows.Forms.Padding(0);
			_LabelEditTextBox.Visible = false;
			_LabelEditTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(LabelEditTextBox_KeyDown);
			_LabelEditTextBox.Leave += new EventHandler(LabelEditTextBox_Leave);
			this.Controls.Add(_LabelEditTextBox);
			
			this.ForeColor = SystemColors.WindowText;
			this.BackColor = SystemColors.Window;
			this.Border = new Border(1, SystemColors.ControlDark);
			this.Padding = new System.Windows.Forms.Padding(4, 2, 4, 2);
			this.Size = new Size(322, 20);
			
			this.ViewPortX = 0;
			this.TabStop = true;
			this.Scrollable = true;
			this.MultiSelect = true;
			this.AllowDeselect = true;
			this.DrawFocus = true;
			this.DragScroll = true;
			this.LabelEdit = false;
			
			this.ItemWidthStyle = ListStripItemWidthStyle.ContentBased;
			this.ItemWidth = 100;
			this.ItemWidthStyleCompactMinimumItemWidth = 20;
			this.SpaceBetweenItems = 8;
			this.DrawItemSpeparators = true;
			this.ItemSeparatorStyle = ListStripItemSeparatorStyle.Line;
			this.SelectedItemForeColor = SystemColors.HighlightText;
			this.SelectedItemBackColor = SystemColors.Highlight;
			this.ItemSeparatorColor = SystemColors.ControlDark;
			// This is set after ItemSeparatorColor so that both start with the same color. While
			// they are equal, OnPaint does not look at selection when choosing a separator color.
			this.SelectedItemSeparatorColor = this.ItemSeparatorColor;
			
			this.ResumeLayout(false);
		}
		
		#endregion
		
		#region Public Properties
		
		public enum ListStripItemWidthStyle {
			ContentBased,
			FixedWidth,
			Compact
		}
		
		/// <summary>
		/// Gets the System.Windows.Forms.Layout.LayoutEngine that will be used for
		/// the ListStripControl.
		/// </summary>
		public override LayoutEngine LayoutEngine {
			get {
				return _LayoutEngine;
			}
		}
		
		/// <summary>
		/// Gets the collection of ListStripItems in the ListStripControl.
		/// </summary>
		public virtual ListStripItemCollection Items {
			get {
				return _Items;
			}
		}
		
		/// <summary>
		/// Gets the collection of currently selected ListStripItems in
		/// the ListStripControl.
		/// </summary>
		public virtual SelectedListStripItemCollection SelectedItems {
			get {
				return _SelectedItems;
			}
		}
		
		public virtual ListStripItem LeftItem {
			get {
				return this.GetFirstDisplayedItem();
			}
		}
		
		/// <summary>
		/// Gets or sets the ListStripItem that currently has the focus
		/// </summary>
		public virtual ListStripItem FocusedItem {
			get {
				return _FocusedItem;
			}
			set {
				// The repaint happens before the event, so handlers see the new focus already
				// drawn.
				if (_FocusedItem != value) {
					_FocusedItem = value;
					this.Refresh();
					this.OnFocusedItemChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the ImageList used by the ListStripControl.
		/// </summary>
		public virtual ImageList ImageList {
			get {
				return _ImageList;
			}
			set {
				if (_ImageList != value) {
					_ImageList = value;
					this.OnImageListChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the ListStripControl should scroll
		/// when the items don't all fit within its bounds.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(true)
		]
		public virtual bool Scrollable {
			get {
				return _Scrollable;
			}
			set {
				if (_Scrollable != value) {
					_Scrollable = value;
					
					_RightScrollButton.Visible = _Scrollable;
					_LeftScrollButton.Visible = _Scrollable;
					
					this.PerformLayout();
					
					OnScrollableChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether multiple items in the ListStripControl
		/// may be selected.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(true)
		]
		public virtual bool MultiSelect {
			get {
				return _MultiSelect;
			}
			set {
				if (_MultiSelect != value) {
					_MultiSelect = value;
					OnMultiSelectChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the ListStripControl should allow
		/// all items to be deselected.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(true)
		]
		public virtual bool AllowDeselect {
			get {
				return _AllowDeselect;
			}
			set {
				if (_AllowDeselect != value) {
					_AllowDeselect = value;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the ListStripControl should automatically
		/// select items as they are dragged over them.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(false)
		]
		public virtual bool DragSelect {
			get {
				return _DragSelect;
			}
			set {
				if (_DragSelect != value) {
					_DragSelect = value;
					// Drag events arrive only while AllowDrop is on. Turning this option off
					// leaves AllowDrop as it is.
					if (value) {
						this.AllowDrop = true;
					}
					OnDragSelectChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the ListStripControl should automatically
		/// scroll when an item is dragged to one end of it.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(true)
		]
		public virtual bool DragScroll {
			get {
				return _DragScroll;
			}
			set {
				if (_DragScroll != value) {
					_DragScroll = value;
					if (value) {
						this.AllowDrop = true;
					}
					OnDragScrollChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the ListStripControl should hide the
		/// selection display when the control is not focused.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(false)
		]
		public virtual bool HideSelection {
			get {
				return _HideSelection;
			}
			set {
				if (_HideSelection != value) {
					_HideSelection = value;
					this.Refresh();
					OnHideSelectionChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the ListStripControl should draw the
		/// focus rectangle on the focused item.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(true)
		]
		public virtual bool DrawFocus {
			get {
				return _DrawFocus;
			}
			set {
				if (_DrawFocus != value) {
					_DrawFocus = value;
					this.Refresh();
					OnDrawFocusChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the method by which the ListStripControl
		/// determines the width of its items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(ListStripItemWidthStyle.ContentBased)
		]
		public virtual ListStripItemWidthStyle ItemWidthStyle {
			get {
				return _ItemWidthStyle;
			}
			set {
				if (_ItemWidthStyle != value) {
					_ItemWidthStyle = value;
					OnItemWidthStyleChanged(EventArgs.Empty);
					this.PerformLayout();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the maximum width to be used for all items
		/// when the ItemWidthStyle is set to Compact.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(100)
		]
		public virtual int ItemWidth {
			get {
				return _ItemWidth;
			}
			set {
				if (_ItemWidth != value) {
					_ItemWidth = value;
					OnItemWidthChanged(EventArgs.Empty);
					this.PerformLayout();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the minimum width that will be used for
		/// all items when ItemWidthStyle is set to Compact.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(20)
		]
		public virtual int ItemWidthStyleCompactMinimumItemWidth {
			get {
				return _ItemWidthStyleCompactMinimumItemWidth;
			}
			set {
				if (_ItemWidthStyleCompactMinimumItemWidth != value) {
					_ItemWidthStyleCompactMinimumItemWidth = value;
					OnItemWidthStyleCompactMinimumItemWidthChanged(EventArgs.Empty);
					this.PerformLayout();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the number of pixels between items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(8)
		]
		public virtual int SpaceBetweenItems {
			get {
				return _SpaceBetweenItems;
			}
			set {
				if (_SpaceBetweenItems != value) {
					_SpaceBetweenItems = value;
					this.PerformLayout();
					OnSpaceBetweenItemsChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the ListStripControl should display
		/// separators between items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(true)
		]
		public virtual bool DrawItemSpeparators {
			get {
				return _DrawItemSeparators;
			}
			set {
				if (_DrawItemSeparators != value) {
					_DrawItemSeparators = value;
					this.Refresh();
					OnDrawItemSeparatorsChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the style by which item separators are drawn.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(ListStripItemSeparatorStyle.Line)
		]
		public virtual ListStripItemSeparatorStyle ItemSeparatorStyle {
			get {
				return _ItemSeparatorStyle;
			}
			set {
				if (_ItemSeparatorStyle != value) {
					_ItemSeparatorStyle = value;
					this.Refresh();
					OnItemSeparatorStyleChanged(EventArgs.Empty);
				}
			}
		}
		
		public enum ListStripItemSeparatorStyle {
			Line,
			Comma
		}
		
		/// <summary>
		/// Gets or sets whether editing is allowed in the ListStripControl.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Behavior"),
		DefaultValue(false)
		]
		public bool ReadOnly {
			get {
				return _ReadOnly;
			}
			set {
				if (_ReadOnly != value) {
					_ReadOnly = value;
					OnReadOnlyChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether label editing is allowed in the ListStripControl.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Behavior"),
		DefaultValue(false)
		]
		public virtual bool LabelEdit {
			get {
				return _LabelEdit;
			}
			set {
				_LabelEdit = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the forecolor to use for selected items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(typeof(Color), "HighlightText")
		]
		public virtual Color SelectedItemForeColor {
			get {
				return _SelectedItemForeColor;
			}
			set {
				if (_SelectedItemForeColor != value) {
					_SelectedItemForeColor = value;
					this.Refresh();
					OnSelectedItemForeColorChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the backcolor to use for selected items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(typeof(Color), "Highlight")
		]
		public virtual Color SelectedItemBackColor {
			get {
				return _SelectedItemBackColor;
			}
			set {
				if (_SelectedItemBackColor != value) {
					_SelectedItemBackColor = value;
					this.Refresh();
					OnSelectedItemBackColorChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the font to use for selected items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance")
		]
		public virtual Font SelectedItemFont {
			get {
				return _SelectedItemFont;
			}
			set {
				if (_SelectedItemFont != value) {
					_SelectedItemFont = value;
					this.Refresh();
					OnSelectedItemFontChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the color to use when drawing item separators for unselected items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(typeof(Color), "ControlDark")
		]
		public virtual Color ItemSeparatorColor {
			get {
				return _ItemSeparatorColor;
			}
			set {
				if (_ItemSeparatorColor != value) {
					_ItemSeparatorColor = value;
					this.Refresh();
					OnItemSeparatorColorChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the color to use when drawing item separators for selected items.
		/// </summary>
		[
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Category("Appearance"),
		DefaultValue(typeof(Color), "ControlDark")
		]
		public virtual Color SelectedItemSeparatorColor {
			get {
				return _SelectedItemSeparatorColor;
			}
			set {
				if (_SelectedItemSeparatorColor != value) {
					_SelectedItemSeparatorColor = value;
					this.Refresh();
					OnSelectedItemSeparatorColorChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the horizontal position of the left edge of
		/// the view port relative to the ListStripControl.
		/// </summary>
		protected virtual int ViewPortX {
			get {
				return _ViewPortX;
			}
			set {
				_ViewPortX = value;
				this.PerformLayout();
			}
		}
		
		/// <summary>
		/// Returns a Rectangle that represents the area (in client coordinates)
		/// in which the ListStripItems are rendered.
		/// </summary>
		protected virtual Rectangle ItemAreaBounds {
			get {
                // Bounds is used only for its size, so the rectangle returned is in client
                // coordinates starting at the padding origin.
                Rectangle thisBounds = this.Bounds;
                int w = thisBounds.Width;
                int h = thisBounds.Height;
				int areaWidth = w - (this.Padding.Left + this.Padding.Right);
				int areaHeight = h - (this.Padding.Top + this.Padding.Bottom);
				if (this.Scrollable) {
					// This reserves the square used by the two scroll buttons plus the right
					// border, matching DoLayout. With the default 322 x 20 size, padding 4 on each
					// side and a 1-pixel border, the item area is 322 - 8 - 21 = 293 wide.
					areaWidth -= h + this.Border.Right;
				}
				return new Rectangle(this.Padding.Left, this.Padding.Top, areaWidth, areaHeight);
			}
		}
		
		#endregion
		
		#region Public Events
		
		[Category("Property Changed")]
		public event EventHandler FocusedItemChanged;
		[Category("Property Changed")]
		public event EventHandler ImageListChanged;
		[Category("Property Changed")]
		public event EventHandler ScrollableChanged;
		[Category("Property Changed")]
		public event EventHandler MultiSelectChanged;
		[Category("Property Changed")]
		public event EventHandler DragSelectChanged;
		[Category("Property Changed")]
		public event EventHandler DragScrollChanged;
		[Category("Property Changed")]
		public event EventHandler HideSelectionChanged;
		[Category("Property Changed")]
		public event EventHandler DrawFocusChanged;
		[Category("Property Changed")]
		public event EventHandler ItemWidthStyleChanged;
		[Category("Property Changed")]
		public event EventHandler ItemWidthChanged;
		[Category("Property Changed")]
		public event EventHandler ItemWidthStyleCompactMinimumItemWidthChanged;
		[Category("Property Changed")]
		public event EventHandler SpaceBetweenItemsChanged;
		[Category("Property Changed")]
		public event EventHandler DrawItemSeparatorsChanged;
		[Category("Property Changed")]
		public event EventHandler ItemSeparatorStyleChanged;
		[Category("Property Changed")]
		public event EventHandler SelectedItemForeColorChanged;
		[Category("Property Changed")]
		public event EventHandler SelectedItemBackColorChanged;
		[Category("Property Changed")]
		public event EventHandler SelectedItemFontChanged;
		[Category("Property Changed")]
		public event EventHandler ItemSeparatorColorChanged;
		[Category("Property Changed")]
		public event EventHandler SelectedItemSeparatorColorChanged;
		
		[Category("Behavior")]
		public event EventHandler SelectedIndexChanged;
		[Category("Behavior")]
		public event EventHandler ReadOnlyChanged;
		[Category("Action")]
		public event EventHandler ItemActivate;
		[Category("Action")]
		public event System.Windows.Forms.ItemDragEventHandler ItemDrag;
		[Category("Action")]
		public event LabelEditEventHandler AfterLabelEdit;
		[Category("Action")]
		public event LabelEditEventHandler BeforeLabelEdit;
		[Category("Mouse")]
		public event System.Windows.Forms.MouseEventHandler ItemMouseDown;
		[Category("Mouse")]
		public event System.Windows.Forms.MouseEventHandler ItemMouseUp;
		
		#endregion
		
		#region Public Members
		
		/// <summary>
		/// Ensures that the item at the specified index is visible and scrolls
		/// the ListStripControl so that it is displayed if it is not.
		/// </summary>
		/// <param name="index">
		/// The index of the item to ensure visibility of.
		/// </param>
		public virtual void EnsureVisible(int index) {
			this.EnsureItemVisible(this.Items[index]);
		}
		
		/// <summary>
		/// Gets the ListStripItem at the specified location or
		/// null if there is no item at that location.
		/// </summary>
		/// <param name="x">
		/// The x coordinate of the location (client coordinate).
		/// </param>
		/// <param name="y">
		/// The y coordinate of the location (client coordinate).
		/// </param>
		/// <returns>Returns the item at the specified location.</returns>
		public virtual ListStripItem GetItemAt(int x, int y) {
			return this.GetItemAt(new Point(x, y));
		}
		
		/// <summary>
		/// Gets the ListStripItem at the specified location or
		/// null if there is no item at that location.
		/// </summary>
		/// <param name="mousePosition">
		/// The location (client coordinates).
		/// </param>
		/// <returns>Returns the item at the specified location.</returns>
		public virtual ListStripItem GetItemAt(Point mousePosition) {
			if (this.ItemAreaBounds.Contains(mousePosition)) {
				ListStripItem[] items = this.GetDisplayedItems();
				foreach (ListStripItem item in items) {
					Rectangle itemBounds = this.GetItemDisplayBounds(item);
					if (itemBounds.Contains(mousePosition)) {
						return item;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Gets a Rectangle that describes the bounding
		/// rectangle of an item.
		/// </summary>
		/// <param name="index">
		/// The index of the item within Items.
		/// </param>
		/// <returns>
		/// Returns a Rectangle containing the item's bounds.
		/// </returns>
		public virtual Rectangle GetItemRect(int index) {
			return this.GetItemDisplayBounds(this.Items[index]);
		}
		
		/// <summary>
		/// Selects all items in the ListStripControl.
		/// <remarks>
		/// Note that this has no effect if MultiSelect is not set to true.
		/// </remarks>
		/// </summary>
		public virtual void SelectAll() {
			if (this.MultiSelect) {
				this.SelectedItems.AddRange(this.Items);
			}
		}
		
		/// <summary>
		/// Suspends painting of the control until the EndUpdate method
		/// is called.
		/// </summary>
		public virtual void BeginUpdate() {
			_PaintingSuspended = true;
		}
		
		/// <summary>
		/// Resumes painting of the control after the BeginUpdate method
		/// has been used.
		/// </summary>
		public virtual void EndUpdate() {
			_PaintingSuspended = false;
			this.Refresh();
		}
		
		#endregion
		
		#region TextInputItemMatchFinder.IItemSource Members
		
		int TextInputItemMatchFinder.IItemSource.GetItemCount() {
			return this.Items.Count;
		}
		
		string TextInputItemMatchFinder.IItemSource.GetItemText(int index) {
			return this.Items[index].Text;
		}
		
		/// <summary>
		/// The match is a case-insensitive prefix test where textB is the prefix: "Ab" matches
		/// "abc". Null on either side never matches.
		/// </summary>
		bool TextInputItemMatchFinder.IItemSource.IsTextMatch(string textA, string textB) {
			if (textA == null || textB == null) {
				return false;
			}
			return textA.ToLower().StartsWith(textB.ToLower());
		}
		
		#endregion
		
		#region Internal Members
		
		/// <summary>
		/// This scrolls so that the item and, where they exist, one neighbour on each side are
		/// visible. It reads the first and last entries of GetDisplayedItems, so at least one item
		/// must be displayed when it is called.
		/// </summary>
		internal void EnsureItemVisible(ListStripItem item) {
			ListStripItem[] displayedItems = this.GetDisplayedItems();
			int firstDisplayableIndex = 0;
			int lastDisplayableIndex = 0;
			firstDisplayableIndex = displayedItems[0].Index;
			lastDisplayableIndex = displayedItems[displayedItems.Length - 1].Index;
			
			int wantedIndex = item.Index;
			int totalItems = this.Items.Count;
			int firstEnsureTargetIndex = wantedIndex;
			if (wantedIndex > 0) {
				firstEnsureTargetIndex -= 1;
			}
			int lastEnsureTargetIndex = wantedIndex;
			if (wantedIndex < totalItems - 1) {
				lastEnsureTargetIndex += 1;
			}
			
			// The scroll buttons and the padding are subtracted again here, on top of what
			// ItemAreaBounds already removed. This makes the room counted for neighbours
			// deliberately smaller than the drawn area.
			Rectangle displayableBounds = this.ItemAreaBounds;
			displayableBounds.Width -= this.Padding.Left;
			displayableBounds.Width -= this.Padding.Right;
			if (this.Scrollable) {
				displayableBounds.Width -= this._LeftScrollButton.Width + this._RightScrollButton.Width;
			}
			
			// Painting is suspended while up to two scroll steps happen, so the intermediate
			// position is never drawn.
			this.BeginUpdate();
			if (lastEnsureTargetIndex > lastDisplayableIndex) {
				// The room needed is the item plus its right neighbour, each with one gap. With
				// widths 60 and 40 and a gap of 8 this is 116. For the last item, which has no
				// neighbour, its own share is doubled.
				int extraWidthNeeded = item.Width + this._SpaceBetweenItems;
				if (wantedIndex < this.Items.Count - 1) {
					extraWidthNeeded += this.Items[wantedIndex + 1].Width + this._SpaceBetweenItems;
				}
				else {
					extraWidthNeeded *= 2;
				}
				int availableWidth = displayableBounds.Width - extraWidthNeeded;
				// When even the item and its neighbour do not fit, the item itself is placed at
				// the left edge so that at least its start is visible.
				if (availableWidth < 0) {
					this.ScrollToSetFirstVisibleItem(item);
				}
				else {
					int targetFirstVisibleItemIndex = wantedIndex;
					// This walks left from the wanted item, subtracting each width plus a gap,
					// until the remaining room is used up or the first item is reached. The item
					// where the walk stops becomes the leftmost. Note that it subtracts the wanted
					// item's own width again on the first step.
					for (; availableWidth > 0 && targetFirstVisibleItemIndex > 0; targetFirstVisibleItemIndex--) {
						availableWidth -= this.Items[targetFirstVisibleItemIndex].Width + this._SpaceBetweenItems;
					}
					this.ScrollToSetFirstVisibleItem(this.Items[targetFirstVisibleItemIndex]);
				}
			}
			else if (firstEnsureTargetIndex < firstDisplayableIndex) {
				// For scrolling left, the left neighbour is placed first. If the wanted item then
				// still falls outside the area, it is made the leftmost instead.
				if (wantedIndex > 0) {
					this.ScrollToSetFirstVisibleItem(this.Items[wantedIndex - 1]);
					if (!displayableBounds.Contains(this.GetItemDisplayBounds(item))) {
						this.ScrollToSetFirstVisibleItem(item);
					}
				}
				else {
					this.ScrollToSetFirstVisibleItem(item);
				}
			}
			this.EndUpdate();
		}
		
		/// <summary>
		/// Any edit already running is committed first, so only one item is ever being renamed. The
		/// BeforeLabelEdit handlers can cancel the edit before the box appears.
		/// </summary>
		internal void BeginLabelEdit(ListStripItem item) {
			this.EndLabelEdit(true);
			if (!this.LabelEdit) {
				return;
			}
			if (item == null) {
				return;
			}
			
			// The item is scrolled into view before the box is positioned, because the box is
			// placed from the item's display bounds.
			this.EnsureItemVisible(item);
			LabelEditEventArgs e = new LabelEditEventArgs(item.Index, item.Text);
			OnBeforeLabelEdit(e);
			if (e.CancelEdit) {
				return;
			}
			
			this._LabelEditingItem = item;
			this.SetLabelEditTextBoxBounds();
			this._LabelEditTextBox.Text = item.Text;
			this._LabelEditTextBox.SelectAll();
			this._LabelEditTextBox.Visible = true;
			this._LabelEditTextBox.Focus();
		}
		
		internal void EndLabelEdit(bool commitChanges) {
			this.StopLabelEditTimer();
			this._LabelEditTimerTickItem = null;
			
			ListStripItem item = this._LabelEditingItem;
			if (item == null) {
				return;
			}
			this._LabelEditingItem = null;
			
			// Focus goes back to the strip before the box is hidden, so hiding the box does not
			// send focus elsewhere.
			if (this._LabelEditTextBox.Focused) {
				this.Focus();
			}
			this._LabelEditTextBox.Visible = false;
			
			string newLabel = this._LabelEditTextBox.Text;
			// A cancelled or blank edit reports a null label, for example "   ". A null label is
			// never written back to the item.
			if (!commitChanges || string.IsNullOrEmpty(newLabel.Trim())) {
				newLabel = null;
			}
			
			LabelEditEventArgs e = new LabelEditEventArgs(item.Index, newLabel);
			OnAfterLabelEdit(e);
			
			// An AfterLabelEdit handler can still reject a valid label by setting CancelEdit.
			commitChanges = commitChanges && !e.CancelEdit;
			
			if (commitChanges && newLabel != null) {
				item.Text = newLabel;
				// A new text can change the item's width, so it is brought into view again.
				this.EnsureItemVisible(item);
			}
		}
		
		#endregion
		
		#region Protected Methods
		
		protected override void Dispose(bool disposing) {
			// The timers and the edit box are released only once, even if Dispose is called again.
			if (!this.IsDisposed) {
				if (disposing) {
					this.StopScrolling();
					this.EndLabelEdit(false);
					this._LabelEditTextBox.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Raises the ImageListChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnImageListChanged(EventArgs e) {
			if (this.ImageListChanged != null) {
				this.ImageListChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the FocusedItemChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnFocusedItemChanged(EventArgs e) {
			if (this.FocusedItemChanged != null) {
				this.FocusedItemChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ScrollableChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnScrollableChanged(EventArgs e) {
			if (this.ScrollableChanged != null) {
				this.ScrollableChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the MultiSelectChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnMultiSelectChanged(EventArgs e) {
			if (this.MultiSelectChanged != null) {
				this.MultiSelectChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the DragSelectChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnDragSelectChanged(EventArgs e) {
			if (this.DragSelectChanged != null) {
				this.DragSelectChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the DragScrollChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnDragScrollChanged(EventArgs e) {
			if (this.DragScrollChanged != null) {
				this.DragScrollChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the HideSelectionChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnHideSelectionChanged(EventArgs e) {
			if (this.HideSelectionChanged != null) {
				this.HideSelectionChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the DrawFocusChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnDrawFocusChanged(EventArgs e) {
			if (this.DrawFocusChanged != null) {
				this.DrawFocusChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemWidthStyleChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemWidthStyleChanged(EventArgs e) {
			if (this.ItemWidthStyleChanged != null) {
				this.ItemWidthStyleChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemWidthChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemWidthChanged(EventArgs e) {
			if (this.ItemWidthChanged != null) {
				this.ItemWidthChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemWidthStyleCompactMinimumItemWidthChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemWidthStyleCompactMinimumItemWidthChanged(EventArgs e) {
			if (this.ItemWidthStyleCompactMinimumItemWidthChanged != null) {
				this.ItemWidthStyleCompactMinimumItemWidthChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the SpaceBetweenItemsChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnSpaceBetweenItemsChanged(EventArgs e) {
			if (this.SpaceBetweenItemsChanged != null) {
				this.SpaceBetweenItemsChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the DrawItemSeparatorsChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnDrawItemSeparatorsChanged(EventArgs e) {
			if (this.DrawItemSeparatorsChanged != null) {
				this.DrawItemSeparatorsChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemSeparatorStyleChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemSeparatorStyleChanged(EventArgs e) {
			if (this.ItemSeparatorStyleChanged != null) {
				this.ItemSeparatorStyleChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the SelectedItemForeColorChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnSelectedItemForeColorChanged(EventArgs e) {
			if (this.SelectedItemForeColorChanged != null) {
				this.SelectedItemForeColorChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the SelectedItemBackColorChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnSelectedItemBackColorChanged(EventArgs e) {
			if (this.SelectedItemBackColorChanged != null) {
				this.SelectedItemBackColorChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the SelectedItemFontChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnSelectedItemFontChanged(EventArgs e) {
			if (this.SelectedItemFontChanged != null) {
				this.SelectedItemFontChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemSeparatorColorChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemSeparatorColorChanged(EventArgs e) {
			if (this.ItemSeparatorColorChanged != null) {
				this.ItemSeparatorColorChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the SelectedItemSeparatorColorChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnSelectedItemSeparatorColorChanged(EventArgs e) {
			if (this.SelectedItemSeparatorColorChanged != null) {
				this.SelectedItemSeparatorColorChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ReadOnlyChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnReadOnlyChanged(EventArgs e) {
			if (this.ReadOnlyChanged != null) {
				this.ReadOnlyChanged(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemActivate event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemActivate(EventArgs e) {
			if (this.ItemActivate != null) {
				this.ItemActivate(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemDrag event.
		/// </summary>
		/// <param name="e">
		/// An ItemDragEventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemDrag(ItemDragEventArgs e) {
			if (this.ItemDrag != null) {
				this.ItemDrag(this, e);
			}
		}
		
		/// <summary>
		/// Raises the AfterLabelEdit event.
		/// </summary>
		/// <param name="e">
		/// A LabelEditEventArgs that contains the event data.
		/// </param>
		protected virtual void OnAfterLabelEdit(LabelEditEventArgs e) {
			if (this.AfterLabelEdit != null) {
				this.AfterLabelEdit(this, e);
			}
		}
		
		/// <summary>
		/// Raises the BeforeLabelEdit event.
		/// </summary>
		/// <param name="e">
		/// A LabelEditEventArgs that contains the event data.
		/// </param>
		protected virtual void OnBeforeLabelEdit(LabelEditEventArgs e) {
			if (this.BeforeLabelEdit != null) {
				this.BeforeLabelEdit(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemMouseDown event.
		/// </summary>
		/// <param name="e">
		/// A MouseEventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemMouseDown(MouseEventArgs e) {
			if (this.ItemMouseDown != null) {
				this.ItemMouseDown(this, e);
			}
		}
		
		/// <summary>
		/// Raises the ItemMouseUp event.
		/// </summary>
		/// <param name="e">
		/// A MouseEventArgs that contains the event data.
		/// </param>
		protected virtual void OnItemMouseUp(MouseEventArgs e) {
			if (this.ItemMouseUp != null) {
				this.ItemMouseUp(this, e);
			}
		}
		
		/// <summary>
		/// Raises the SelectedIndexChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnSelectedIndexChanged(EventArgs e) {
			if (this.SelectedIndexChanged != null) {
				this.SelectedIndexChanged(this, e);
			}
		}
		
		protected virtual void DoLayout(LayoutEventArgs layoutEventArgs) {
            Rectangle thisBounds = this.Bounds;
            int w = thisBounds.Width;
            int h = thisBounds.Height;
            Border thisBorder = this.Border;
			
			Padding padding = this.Padding;
			
			if (this.Scrollable) {
				// Each scroll button takes half the control height, so together they fill a square
				// of side h at the right edge, inside the right border. With w = 322, h = 20 and a
				// 1-pixel border, the left button starts at 301 and is 10 wide, and the right
				// button starts at 311 and is 10 wide.
				int leftScrollButtonX = w - (h + thisBorder.Right);
				int scrollButtonX = h / 2;
				// The right button takes the remainder rather than h / 2 so that an odd height
				// loses no pixel. With h = 21 the left button is 10 wide and the right button is
				// 11 wide, and the two still meet at x = 310.
				int scrollButtonWidth = h - scrollButtonX;
				int rightScrollButtonX = w - (scrollButtonWidth + thisBorder.Right);
				int scrollButtonY = thisBorder.Top;
				int scrollButtonHeight = h - (thisBorder.Top + thisBorder.Bottom);
				_LeftScrollButton.Bounds = new Rectangle(leftScrollButtonX, scrollButtonY, scrollButtonX, scrollButtonHeight);
				_RightScrollButton.Bounds = new Rectangle(rightScrollButtonX, scrollButtonY, scrollButtonWidth, scrollButtonHeight);
			}
			
			int itemsCount = this.Items.Count;
			if (itemsCount > 0) {
				int nextItemX = padding.Left;
				int itemY = padding.Top;
				int itemHeight = h - (padding.Top + padding.Bottom);
				int itemAreaContentWidth = this.ItemAreaBounds.Width;
				int totalSpacingWidth = (itemsCount - 1) * this.SpaceBetweenItems;
				int totalDesiredWidth = 0;
				
				// In Compact mode every item gets the same width. The width is the fair share of
				// the area after spacing, capped at ItemWidth and floored at
				// ItemWidthStyleCompactMinimumItemWidth.
				if (this.ItemWidthStyle == ListStripItemWidthStyle.Compact) {
					totalDesiredWidth = itemsCount * this.ItemWidth;
					int itemWidthAvailable = itemAreaContentWidth - totalSpacingWidth;
					// With a 293-pixel area, 5 items and 8 pixels of spacing, the share is (293 -
					// 32) / 5 = 52. That lies between 20 and 100, so each item is 52 wide and the
					// total is 260.
					int itemWidth = itemWidthAvailable / itemsCount;
					itemWidth = Math.Min(itemWidth, this.ItemWidth);
					// The minimum is applied last, so it wins over ItemWidth when the two
					// conflict. With many items the strip can therefore overflow and need
					// scrolling.
					itemWidth = Math.Max(itemWidth, this.ItemWidthStyleCompactMinimumItemWidth);
					// The total is recomputed from the clamped width, so the fit test below sees
					// the width actually used.
					totalDesiredWidth = itemWidth * itemsCount;
					
					foreach (ListStripItem item in this.Items) {
						item.Location = new Point(nextItemX, itemY);
						item.Height = itemHeight;
						item.Width = itemWidth;
						nextItemX += itemWidth + this.SpaceBetweenItems;
					}
				}
				else {
					// In the other width styles an item keeps the width it already has; only its
					// position and height are set here.
					foreach (ListStripItem item in this.Items) {
						item.Location = new Point(nextItemX, itemY);
						item.Height = itemHeight;
						int itemWidth = item.Width;
						nextItemX += itemWidth + this.SpaceBetweenItems;
						totalDesiredWidth += itemWidth;
					}
				}
				
				// When all items and gaps fit, the view is pinned to the start so no item is left
				// scrolled out of sight.
				if ((totalDesiredWidth + totalSpacingWidth) <= itemAreaContentWidth) {
					this.ViewPortX = 0;
				}
				else {
					ListStripItem lastItem = this.Items[itemsCount - 1];
					// After items shrink or are removed, a scroll offset beyond the last item's X
					// would show an empty strip. It is pulled back to the largest allowed offset.
					if (this.ViewPortX > lastItem.X) {
						this.ViewPortX = this.GetMaxViewPortX();
					}
				}
			}
		}
		
		protected override void OnPaint(PaintEventArgs e) {
			// BeginUpdate and EndUpdate drive this flag. Nothing is drawn until EndUpdate
			// refreshes, and nesting is not counted, so the first EndUpdate resumes painting.
			if (_PaintingSuspended) {
				return;
			}
			
			Rectangle itemAreaBounds = this.ItemAreaBounds;
			Graphics g = e.Graphics;
			
			RectangleF saveClipBounds = g.ClipBounds;
			
			SolidBrush bkBrush = new SolidBrush(this.BackColor);
			g.FillRectangle(bkBrush, itemAreaBounds);
			
			ListStripItem[] items = this.GetDisplayedItems();
			if (items.Length > 0) {
				Pen itemBorderPen = new Pen(this.Border.Color);
				Pen separatorPen = new Pen(this.ItemSeparatorColor);
				
				int separatorY = itemAreaBounds.Y + 2;
				int separatorEndY = this.Height - separatorY;
				int separatorCenterOffset = this.SpaceBetweenItems / 2;
				string comma = ",";
				Size commaWidth = TextRenderer.MeasureText(comma, this.Font);
				int commaY = separatorEndY - commaWidth.Height;
				
				Color selectedItemForeColor = this.SelectedItemForeColor;
				Color selectedItemBackColor = this.SelectedItemBackColor;
				bool focusDrawn = this.DrawFocus;
				// Without focus, the focus rectangle is never drawn. The selection is shown either
				// in plain colors or in the control's gray colors. While the edit box is visible,
				// the strip has lost focus to it, so the selection is drawn as plain text.
				if (!this.Focused) {
					focusDrawn = false;
					if (this.HideSelection || this._LabelEditTextBox.Visible) {
						selectedItemForeColor = this.ForeColor;
						selectedItemBackColor = Color.Empty;
					}
					else {
						selectedItemForeColor = SystemColors.ControlText;
						selectedItemBackColor = SystemColors.Control;
					}
				}
				
				// Drawing is clipped to the item area so that partly scrolled items do not paint
				// over the padding or the scroll buttons. The saved clip is restored before the
				// base class paints the buttons.
				g.SetClip(itemAreaBounds);
				int itemsCount = items.Length;
				for (int i = 0; i < itemsCount; i++) {
					ListStripItem item = items[i];
					bool isLastItem = (i == itemsCount - 1);
					Rectangle itemBounds = this.GetItemDisplayBounds(item);
					// The item being renamed is painted as unselected because the edit box covers
					// it.
					if (item.Selected && item != this._LabelEditingItem) {
						item.ForeColor = selectedItemForeColor;
						bkBrush.Color = selectedItemBackColor;
						if (selectedItemBackColor == Color.Empty) {
							selectedItemBackColor = item.BackColor;
						}
					}
					else {
						item.ForeColor = this.ForeColor;
						bkBrush.Color = item.BackColor;
					}
					item.PaintBackground(g, bkBrush, itemBounds);
					item.PaintForeground(g, itemBounds);
					item.PaintBorder(g, itemBorderPen, itemBounds);
					
					if (this.FocusedItem == item) {
						if (focusDrawn && item != this._LabelEditingItem) {
							Color bkColor = bkBrush.Color;
							// The focus rectangle uses the inverse of the item's back color so
							// that it stays visible on any background. A highlight of (0, 120,
							// 215) gives a hatch color of (255, 135, 40).
							Color hatchPenColor = Color.FromArgb(255 - bkColor.R, 255 - bkColor.G, 255 - bkColor.B);
							HatchBrush hatchBrush = new HatchBrush(HatchStyle.Percent50, hatchPenColor, Color.Empty);
							Pen hatchPen = new Pen(hatchBrush, 1f);
							// Width and height are reduced by one because DrawRectangle draws one
							// pixel past the given size.
							g.DrawRectangle(hatchPen, new Rectangle(itemBounds.Location, new Size(itemBounds.Width - 1, itemBounds.Height - 1)));
							hatchBrush.Dispose();
							hatchPen.Dispose();
						}
					}
					
					if (this.DrawItemSpeparators) {
						Color separatorColor = this.ItemSeparatorColor;
						if (this.ItemSeparatorColor != this.SelectedItemSeparatorColor) {
							if (item.Selected) {
								separatorColor = this.SelectedItemSeparatorColor;
							}
						}
						
						// The separator is centered in the gap after each item. With an 8-pixel
						// gap it sits 4 pixels right of the item's edge.
						int separatorX = itemBounds.X + itemBounds.Width + separatorCenterOffset;
						if (this.ItemSeparatorStyle == ListStripItemSeparatorStyle.Line) {
							separatorPen.Color = separatorColor;
							g.DrawLine(separatorPen, new Point(separatorX, separatorY), new Point(separatorX, separatorEndY));
						}
						else if (this.ItemSeparatorStyle == ListStripItemSeparatorStyle.Comma) {
							// A comma follows every item but the last, while a line is drawn after
							// the last item too.
							if (!isLastItem) {
								TextRenderer.DrawText(g, comma, this.Font, new Point(separatorX - (commaWidth.Width / 2), commaY), separatorColor);
							}
						}
					}
				}
				
				itemBorderPen.Dispose();
				separatorPen.Dispose();
			}
			
			bkBrush.Dispose();
			
			g.SetClip(saveClipBounds);
			
			this.UpdateScrollButtonsDisplay(items);
			
			base.OnPaint(e);
		}
		
		/// <summary>
		/// A scroll button uses the filled arrow and the hover look only when there is somewhere to
		/// scroll. Otherwise it gets the outlined arrow and an empty active border and back color,
		/// so hovering shows no highlight.
		/// </summary>
		protected virtual void UpdateScrollButtonsDisplay(ListStripItem[] displayedItems) {
			// Disable update while we are setting properties so we don't redraw
			this._LeftScrollButton.SuspendInvalidate();
			this._RightScrollButton.SuspendInvalidate();
			
			Image leftScrollButtonImage = LeftScrollButtonDisabledImage;
			Image rightScrollButtonImage = RightScrollButtonDisabledImage;
			Border leftActiveBorder = Border.Empty;
			Border rightActiveBorder = Border.Empty;
			Color leftActiveBackColor = Color.Empty;
			Color rightActiveBackColor = Color.Empty;
			
			if (displayedItems.Length > 0) {
				if (displayedItems[0].Index > 0) {
					leftScrollButtonImage = LeftScrollButtonEnabledImage;
					leftActiveBorder = _ScrollButtonEnabledActiveBorder;
					leftActiveBackColor = _ScrollButtonEnabledActiveBackColor;
				}
				// The right button is enabled only when the first displayed item is not the last
				// one and the last item is not fully inside the item area.
				if (displayedItems[0].Index < this.Items.Count - 1) {
					Rectangle lastItemDisplayBounds = this.GetItemDisplayBounds(this.Items[this.Items.Count - 1]);
					if (!this.ItemAreaBounds.Contains(lastItemDisplayBounds)) {
						rightScrollButtonImage = RightScrollButtonEnabledImage;
						rightActiveBorder = _ScrollButtonEnabledActiveBorder;
						rightActiveBackColor = _ScrollButtonEnabledActiveBackColor;
					}
				}
			}
			
			this._LeftScrollButton.Image = leftScrollButtonImage;
			this._RightScrollButton.Image = rightScrollButtonImage;
			this._LeftScrollButton.ActiveBorder = leftActiveBorder;
			this._RightScrollButton.ActiveBorder = rightActiveBorder;
			this._LeftScrollButton.ActiveBackColor = leftActiveBackColor;
			this._RightScrollButton.ActiveBackColor = rightActiveBackColor;
			
			this._LeftScrollButton.ResumeInvalidate(false);
			this._RightScrollButton.ResumeInvalidate(false);
		}
		
		/// <summary>
		/// Clicking an empty area clears the selection when deselecting is allowed. It does not do
		/// so while a drag-scroll is active.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			this._LabelEditTimerTickItem = null;
			this._OnMouseUpStartLabelEditTimer = false;
			
			this.Focus();
			
			Point mousePt = new Point(e.X, e.Y);
			ListStripItem item = this.GetItemAt(mousePt);
			if (item == null) {
				base.OnMouseDown(e);
				
				if (!this._ScrollingLeft && !this._ScrollingRight) {
					if (this.AllowDeselect) {
						this.SelectedItems.Clear();
					}
				}
				
				return;
			}
			
			if (e.Button == MouseButtons.Left) {
				this._OnMouseUpStartLabelEditTimer = true;
			}
			
			// Clicking an unselected item selects it at once and cancels the label-edit timer.
			// Only a click on an already selected item can start a rename.
			if (!item.Selected) {
				this.SelectItem(item);
				this._OnMouseUpStartLabelEditTimer = false;
			}
			else if (e.Button == MouseButtons.Left) {
				// For an already selected item, the selection change waits until mouse-up. This
				// lets a drag start with the whole multi-selection intact. If a drag starts, the
				// deferred selection is dropped.
				if (this.MultiSelect || (this.AllowDeselect && (Control.ModifierKeys & Keys.Control) == Keys.Control)) {
					this._OnMouseUpSelectedItem = item;
				}
			}
			
			//
			// Starting item drag detection
			//
			this._ItemDragStarted = false;
			this._DraggingItem = item;
			Size dragSize = SystemInformation.DragSize;
			// A drag starts only once the pointer leaves a box of the system drag size centered on
			// the press point. With a 4 x 4 drag size, the box reaches from 2 pixels left and
			// above to 2 pixels right and below the press point.
			this._ItemDragStartRectangle = new Rectangle(
				new Point(e.X - (dragSize.Width / 2),
				          e.Y - (dragSize.Height / 2)), dragSize);
			// The buttons are read at press time so that ItemDrag reports the button that began
			// the drag.
			this._ItemDragButton = Control.MouseButtons;
			
			this.OnItemMouseDown(e);
			
			base.OnMouseDown(e);
		}
		
		protected override void OnMouseUp(MouseEventArgs e) {
			if (!this._ItemDragStarted) {
				if (this._OnMouseUpSelectedItem != null) {
					this.SelectItem(this._OnMouseUpSelectedItem);
				}
			}
			
			Point mousePt = new Point(e.X, e.Y);
			ListStripItem item = this.GetItemAt(mousePt);
			if (item != null) {
				if (!this._ItemDragStarted) {
					if (this._OnMouseUpStartLabelEditTimer) {
						// Only a single click arms the rename timer; the second click of a double
						// click does not.
						if (e.Clicks == 1) {
							this.StartLabelEditTimer(item);
						}
					}
				}
			}
			
			this._OnMouseUpSelectedItem = null;
			
			// ItemMouseUp is raised only when the press landed on an item, pairing it with
			// ItemMouseDown.
			bool dragging = (this._DraggingItem != null);
			this._DraggingItem = null;
			this._ItemDragStarted = false;
			this._ItemDragStartRectangle = Rectangle.Empty;
			this._ItemDragButton = MouseButtons.None;
			
			if (dragging) {
				this.OnItemMouseUp(e);
			}
			
			base.OnMouseUp(e);
		}
		
		protected override void OnMouseMove(MouseEventArgs e) {
			// Are we trying to perform an item drag?
			if (!this._ItemDragStarted) {
				if (this._DraggingItem != null) {
					Point cursorPosition = Cursor.Position;
					// The live cursor position is used instead of e.Location, so this check sees
					// the latest pointer position.
					Point mousePosition = this.PointToClient(cursorPosition);
					if (!this._ItemDragStartRectangle.Contains(mousePosition)) {
						this._ItemDragStarted = true;
						this.OnItemDrag(new ItemDragEventArgs(this._ItemDragButton, this._DraggingItem));
					}
				}
			}
			
			base.OnMouseMove(e);
		}
		
		protected override void OnDragOver(DragEventArgs drgevent) {
			Point clientPoint = this.PointToClient(new Point(drgevent.X, drgevent.Y));
			
			bool dragSelected = false;
			// When drag selection picks an item under the cursor, drag scrolling is skipped for
			// that event.
			if (this.DragSelect) {
				ListStripItem itemAtCursor = this.GetItemAt(clientPoint);
				if (itemAtCursor != null) {
					itemAtCursor.Selected = true;
					dragSelected = true;
				}
			}
			
			if (this.DragScroll && !dragSelected) {
				bool overScrollButton = false;
				
				if (this._LeftScrollButton.Enabled && this._LeftScrollButton.Visible) {
					Rectangle scrollButtonBounds = this._LeftScrollButton.Bounds;
					if (scrollButtonBounds.Contains(clientPoint)) {
						overScrollButton = true;
						if (!this._ScrollingLeft) {
							this._ScrollingLeft = true;
							this._ScrollingRight = false;
							this.StartScrolling();
						}
					}
				}
				
				if (!overScrollButton && this._RightScrollButton.Enabled && this._RightScrollButton.Visible) {
					Rectangle scrollButtonBounds = this._RightScrollButton.Bounds;
					if (scrollButtonBounds.Contains(clientPoint)) {
						overScrollButton = true;
						if (!this._ScrollingRight) {
							this._ScrollingRight = true;
							this._ScrollingLeft = false;
							this.StartScrolling();
						}
					}
				}
				
				// Leaving both buttons stops any running scroll and clears the direction flags.
				if (!overScrollButton) {
					this.StopScrolling();
					this._ScrollingLeft = false;
					this._ScrollingRight = false;
				}
			}
			
			base.OnDragOver(drgevent);
		}
		
		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel(e);
			
			int delta = e.Delta;
			// A positive wheel delta scrolls left one item, and anything else, including zero,
			// scrolls right.
			if (delta > 0) {
				this.ScrollOneItemLeft();
			}
			else {
				this.ScrollOneItemRight();
			}
		}
		
		protected override void OnEnter(EventArgs e) {
			base.OnEnter(e);
			// The first item receives focus on entry so that keyboard navigation has a starting
			// point.
			if (this.FocusedItem == null) {
				if (this.Items.Count > 0) {
					this.FocusedItem = this.Items[0];
				}
			}
			this.Refresh();
		}
		
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			
			if (this.FocusedItem == null) {
				if (this.Items.Count > 0) {
					this.FocusedItem = this.Items[0];
				}
			}
			
			this.Refresh();
		}
		
		protected override void OnLeave(EventArgs e) {
			base.OnLeave(e);
			this.Refresh();
			
			// Leaving the control commits any rename in progress.
			this.EndLabelEdit(true);
		}
		
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			this.Refresh();
		}
		
		protected override bool ProcessDialogChar(char charCode) {
			if (this.Items.Count == 0) {
				return base.ProcessDialogChar(charCode);
			}
			
			// Start from currently displayed character index.
			// This will be the character index of the last selected item.
			int nextMatchCheckIndex = 0;
			// The search starts from the last selected item. While typing extends a prefix that
			// still matches that item, the selection stays put.
			if (this.SelectedItems.Count > 0) {
				nextMatchCheckIndex = this.SelectedItems[this.SelectedItems.Count - 1].Index;
			}
			
			// Update the text input string.
			// Note: This will clear the internal string if a certain time has
			// passed since the last update.
			this._TextInputItemMatchFinder.UpdateTextInputString(charCode);
			string textInputString = this._TextInputItemMatchFinder.TextInputString;
			
			// If the current item still matches the longer input, keep it.
			if (textInputString.Length > 1 && this._TextInputItemMatchFinder.IsMatch(this.Items[nextMatchCheckIndex].Text)) {
				return base.ProcessDialogChar(charCode);
			}
			
			// If there is only one selected item and it started the match
			// then, we need to go to the next one.
			if (this.SelectedItems.Count > 0) {
				// A new search begins after the current item and wraps to 0 past the end, so
				// repeating one letter cycles through items that start with it.
				nextMatchCheckIndex = this.SelectedItems[this.SelectedItems.Count - 1].Index + 1;
				if (nextMatchCheckIndex == this.Items.Count) {
					nextMatchCheckIndex = 0;
				}
			}
			
			// Find a matching item and select it.
			int foundMatchingItemIndex = this._TextInputItemMatchFinder.FindFirstMatchingItem(nextMatchCheckIndex);
			if (foundMatchingItemIndex >= 0) {
				ListStripItem item = this.Items[foundMatchingItemIndex];
				this.SelectItem(item);
				this.EnsureItemVisible(item);
			}
			
			return base.ProcessDialogChar(charCode);
		}
		
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// While the edit box has focus, keys such as the arrows and Space must reach the box
			// rather than move or change the selection.
			if (this._LabelEditTextBox.Focused) {
				return base.ProcessCmdKey(ref msg, keyData);
			}
			bool eventHandled = false;
			
			eventHandled = this.ProcessFocusedItemChangeKey(ref msg, keyData);
			if (eventHandled) {
				return true;
			}
			
			Keys keyCode = keyData & Keys.KeyCode;
			
			if (this.Items.Count > 0) {
				if (keyCode == Keys.Return) {
					if (this.SelectedItems.Count > 0) {
						this.OnItemActivate(EventArgs.Empty);
						eventHandled = true;
					}
				}
				else if (keyCode == Keys.Space) {
					if (this.FocusedItem == null) {
						this.FocusedItem = this.Items[0];
					}
					this.SelectItem(this.FocusedItem);
					eventHandled = true;
				}
			}
			
			if (eventHandled) {
				return true;
			}
			
			return base.ProcessCmdKey(ref msg, keyData);
		}
		
		protected virtual bool ProcessFocusedItemChangeKey(ref Message msg, Keys keyData) {
			if (this.Items.Count == 0) {
				return false;
			}
			
			bool eventHandled = false;
			ListStripItem targetItem = null;
			
			Keys keyCode = keyData & Keys.KeyCode;
			switch (keyCode) {
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End: {
					ListStripItem currentFocusedItem = this.FocusedItem;
					// With no focused item, navigation begins from the first item. Left or Right
					// at either end sets no target, yet the key still counts as handled.
					if (this.FocusedItem == null) {
						this.FocusedItem = this.Items[0];
						currentFocusedItem = this.FocusedItem;
					}
					
					if (keyCode == Keys.Right) {
						if (currentFocusedItem.Index < this.Items.Count - 1) {
							targetItem = this.Items[currentFocusedItem.Index + 1];
						}
					}
					else if (keyCode == Keys.Left) {
						if (currentFocusedItem.Index > 0) {
							targetItem = this.Items[currentFocusedItem.Index - 1];
						}
					}
					else if (keyCode == Keys.Home) {
						targetItem = this.Items[0];
					}
					else if (keyCode == Keys.End) {
						targetItem = this.Items[this.Items.Count - 1];
					}
					
					eventHandled = true;
					break;
				}
			}
			
			if (targetItem != null) {
				// Control with an arrow, Home or End moves only the focus and leaves the selection
				// alone. Space then selects the focused item.
				if ((keyData & Keys.Control) != Keys.Control) {
					this.SelectItem(targetItem);
				}
				this.FocusedItem = targetItem;
				this.FocusedItem.EnsureVisible();
			}
			
			return eventHandled;
		}
		
		protected override void OnDoubleClick(EventArgs e) {
			// Clearing these cancels a rename armed by the first click of the double click.
			this._LabelEditTimerTickItem = null;
			this._OnMouseUpStartLabelEditTimer = false;
			
			Point mousePt = this.PointToClient(Control.MousePosition);
			ListStripItem item = this.GetItemAt(mousePt);
			if (item != null) {
				this.OnItemActivate(EventArgs.Empty);
			}
			
			base.OnDoubleClick(e);
		}
		
		/// <summary>
		/// Selects an item and deselects all others unless holding down
		/// the Control key.
		/// </summary>
		/// <param name="item">
		/// The ListStripItem to select.
		/// </param>
		protected virtual void SelectItem(ListStripItem item) {
			// Shift extends from an anchor that stays fixed across Shift-clicks. It is chosen from
			// the focused item, then the last selected item, then the first item. Any other kind
			// of click resets the anchor.
			Keys modifiers = Control.ModifierKeys;
			if (this.MultiSelect && (modifiers & Keys.Shift) == Keys.Shift) {
				if (this._SelectionRangeStartItem == null) {
					if (this.FocusedItem != null) {
						this._SelectionRangeStartItem = this.FocusedItem;
					}
					else if (this.SelectedItems.Count > 0) {
						this._SelectionRangeStartItem = this.SelectedItems[this.SelectedItems.Count - 1];
					}
					else {
						this._SelectionRangeStartItem = this.Items[0];
					}
				}
				this.SelectedItems.Clear();
				int firstToSelectIndex = item.Index;
				int lastToSelectIndex = this._SelectionRangeStartItem.Index;
				// The range is inclusive in either direction. Anchor 5 with a click on 2 selects
				// items 2 to 5.
				if (firstToSelectIndex > lastToSelectIndex) {
					int temp = firstToSelectIndex;
					firstToSelectIndex = lastToSelectIndex;
					lastToSelectIndex = temp;
				}
				for (int i = firstToSelectIndex; i <= lastToSelectIndex; i++) {
					this.Items[i].Selected = true;
				}
			}
			else if (this.AllowDeselect && (modifiers & Keys.Control) == Keys.Control) {
				// Control toggles a single item, but only when deselecting is allowed. Otherwise
				// the plain single selection below applies.
				item.Selected = !item.Selected;
				this._SelectionRangeStartItem = null;
			}
			else {
				this.SelectedItems.Clear();
				item.Selected = true;
				this._SelectionRangeStartItem = null;
			}
			
			this.FocusedItem = item;
		}
		
		protected virtual Rectangle GetItemDisplayBounds(ListStripItem item) {
			// Item locations are in content coordinates that start at the padding. Subtracting the
			// scroll offset gives client coordinates, so an item at X = 150 with ViewPortX = 100
			// is drawn at 50.
			return new Rectangle(new Point(item.X - this.ViewPortX, item.Y), item.Size);
		}
		
		protected virtual Rectangle GetItemAreaDisplayBounds() {
			Rectangle bounds = this.ItemAreaBounds;
			// This is the inverse of GetItemDisplayBounds. It moves the visible area into content
			// coordinates so it can be compared directly with item.Bounds.
			return new Rectangle(new Point(bounds.X + this.ViewPortX, bounds.Y), bounds.Size);
		}
		
		/// <summary>
		/// Items are laid out left to right without overlap, so the displayed ones form one
		/// contiguous run. The scan skips until the first intersecting item and stops at the first
		/// one after it that no longer intersects.
		/// </summary>
		protected virtual ListStripItem[] GetDisplayedItems() {
			ArrayList displayedItems = new ArrayList();
			Rectangle displayBounds = this.GetItemAreaDisplayBounds();
			bool displayBeginFound = false;
			
			foreach (ListStripItem item in this.Items) {
				if (!displayBeginFound) {
					if (displayBounds.IntersectsWith(item.Bounds)) {
						displayBeginFound = true;
					}
					else {
						continue;
					}
				}
				else if (!displayBounds.IntersectsWith(item.Bounds)) {
					break;
				}
				displayedItems.Add(item);
			}
			
			ListStripItem[] items = new ListStripItem[displayedItems.Count];
			displayedItems.CopyTo(items);
			return items;
		}
		
		protected virtual ListStripItem GetFirstDisplayedItem() {
			Rectangle displayBounds = this.GetItemAreaDisplayBounds();
			foreach (ListStripItem item in this.Items) {
				if (displayBounds.IntersectsWith(item.Bounds)) {
					return item;
				}
			}
			return null;
		}
		
		/// <summary>
		/// The index is set before UpdateItemIndices runs from index + 1, so only the items after
		/// the inserted one are shifted. Unregistering first keeps handlers from being attached
		/// twice.
		/// </summary>
		protected virtual void InsertItem(ListStripItem item, int index) {
			item.Index = index;
			// Removing handlers that were never added has no effect, so this is harmless for new
			// items.
			this.UnregisterForItemEvents(item);
			this.RegisterForItemEvents(item);
			item.SetListStrip(this);
			item.Parent = this;
			this.UpdateItemIndices(index + 1, true);
		}
		
		protected virtual void RemoveItem(ListStripItem item) {
			// Deselecting before unhooking lets the selected collection drop the item through its
			// SelectedChanged handler.
			item.Selected = false;
			this.UnregisterForItemEvents(item);
			if (item.ListStrip == this) {
				item.SetListStrip(null);
				item.Parent = null;
			}
			// Every field that can refer to an item is cleared here, so no later event acts on a
			// removed item.
			if (item == this.FocusedItem) {
				this.FocusedItem = null;
			}
			if (item == this._SelectionRangeStartItem) {
				this._SelectionRangeStartItem = null;
			}
			if (item == this._DraggingItem) {
				this._DraggingItem = null;
			}
			if (item == this._OnMouseUpSelectedItem) {
				this._OnMouseUpSelectedItem = null;
			}
			if (item == this._LabelEditingItem) {
				this._LabelEditingItem = null;
			}
			if (item == this._LabelEditTimerTickItem) {
				this._LabelEditTimerTickItem = null;
			}
			int removedItemIndex = item.Index;
			if (this.Items.Count > 0) {
				this.UpdateItemIndices(removedItemIndex, false);
			}
		}
		
		/// <summary>
		/// Insert shifts the later items up by one and remove shifts them down. After removing
		/// index 2 from five items, the items that were 3 and 4 become 2 and 3.
		/// </summary>
		protected virtual void UpdateItemIndices(int startIndex, bool increment) {
			if (increment) {
				for (int i = startIndex; i < this.Items.Count; i++) {
					this.Items[i].Index += 1;
				}
			}
			else {
				for (int i = startIndex; i < this.Items.Count; i++) {
					this.Items[i].Index -= 1;
				}
			}
		}
		
		protected virtual void RegisterForItemEvents(ListStripItem item) {
			item.SelectedChanged += new EventHandler(Item_SelectedChanged);
			item.TextChanged += new EventHandler(Item_TextChanged);
			item.ImageChanged += new EventHandler(Item_ImageChanged);
		}
		
		protected virtual void UnregisterForItemEvents(ListStripItem item) {
			item.SelectedChanged -= new EventHandler(Item_SelectedChanged);
			item.TextChanged -= new EventHandler(Item_TextChanged);
			item.ImageChanged -= new EventHandler(Item_ImageChanged);
		}
		
		protected virtual void Items_ListStripItemInserted(object sender, ListStripItemEventArgs e) {
			this.InsertItem(e.Item, e.Index);
		}

		protected virtual void Items_ListStripItemRemoved(object sender, ListStripItemEventArgs e) {
			this.RemoveItem(e.Item);
		}
		
		protected virtual void Items_ListStripItemsClearing(object sender, EventArgs e) {
			this.BeginUpdate();
			foreach (ListStripItem item in this.Items) {
				this.RemoveItem(item);
			}
			this.EndUpdate();
		}
		
		protected virtual void Item_SelectedChanged(object sender, EventArgs e) {
			ListStripItem item = sender as ListStripItem;
			// The selected collection follows each item's Selected flag. Its Add ignores items
			// already present, so the round trip through OnInsertComplete does not duplicate
			// entries.
			if (item.Selected) {
				this.SelectedItems.Add(item);
			}
			else {
				this.SelectedItems.Remove(item);
			}
			if (!this._PaintingSuspended) {
				this.Refresh();
			}
			OnSelectedIndexChanged(EventArgs.Empty);
		}
		
		protected virtual void UpdateFromItemChange(ListStripItem item) {
			item.Invalidate();
			// Text or image changes can alter an item's width, so layout has to run before
			// repainting.
			this.PerformLayout();
			this.Refresh();
		}
		
		protected virtual int GetMinViewPortX() {
			return 0;
		}
		
		protected virtual int GetMaxViewPortX() {
			if (this.Items.Count > 0) {
				// The largest offset puts the last item at the left padding edge. A last item at X
				// = 500 with a left padding of 4 gives 496.
				return this.Items[this.Items.Count - 1].X - (this.Padding.Left);
			}
			return 0;
		}
		
		/// <summary>
		/// Scrolls this.ListStripControl by the amount in pixels specified by amount.
		/// </summary>
		/// <param name="amount">
		/// The amount in pixels to scroll this.ListStripControl by.
		/// </param>
		protected virtual void ScrollView(int amount) {
			// The offset is clamped to the range from GetMinViewPortX to GetMaxViewPortX, so
			// negative or oversized amounts are safe to pass.
			if (amount < 0) {
				this.ViewPortX = Math.Max(this.GetMinViewPortX(), this.ViewPortX + amount);
			}
			else {
				this.ViewPortX = Math.Min(this.GetMaxViewPortX(), this.ViewPortX + amount);
			}
			// The edit box is a real child control and does not follow the viewport by itself. It
			// is moved with the item here.
			this.SetLabelEditTextBoxBounds();
			this.Refresh();
		}
		
		/// <summary>
		/// Scrolls the view to the left by one item if the leftmost item is not already
		/// in the leftmost position.
		/// </summary>
		protected virtual void ScrollOneItemLeft() {
			// This does nothing when no item is displayed, which includes an empty list.
			ListStripItem firstDisplayedItem = this.GetFirstDisplayedItem();
			if (firstDisplayedItem == null) {
				return;
			}
			if (firstDisplayedItem.Index > 0) {
				ListStripItem leftDisplayedItem = this.Items[firstDisplayedItem.Index - 1];
				this.ScrollToSetFirstVisibleItem(leftDisplayedItem);
			}
		}
		
		/// <summary>
		/// Scrolls the view to the right by one item if the rightmost item is not already entirely
		/// visible.
		/// </summary>
		protected virtual void ScrollOneItemRight() {
			ListStripItem firstDisplayedItem = this.GetFirstDisplayedItem();
			if (firstDisplayedItem == null) {
				return;
			}
			if (firstDisplayedItem.Index < this.Items.Count - 1) {
				Rectangle lastItemDisplayBounds = this.GetItemDisplayBounds(this.Items[this.Items.Count - 1]);
				// Scrolling right stops once the last item is fully inside the item area, so the
				// strip never scrolls past its end while it fits.
				if (!this.ItemAreaBounds.Contains(lastItemDisplayBounds)) {
					ListStripItem newFirstDisplayedItem = this.Items[firstDisplayedItem.Index + 1];
					this.ScrollToSetFirstVisibleItem(newFirstDisplayedItem);
				}
			}
		}
		
		/// <summary>
		/// Scrolls the view, if necessary, to make the provided item the first
		/// visible item in the ListStripControl.
		/// </summary>
		/// <param name="item">
		/// The ListStripItem to scroll into view.
		/// </param>
		protected virtual void ScrollToSetFirstVisibleItem(ListStripItem item) {
			Rectangle itemBounds = this.GetItemDisplayBounds(item);
			// The scroll amount is the item's current display X minus the left padding, so after
			// ScrollView the item starts exactly at the padding. An item shown at 154 with padding
			// 4 scrolls the view by 150.
			int scrollAmount = itemBounds.X;
			scrollAmount -= this.Padding.Left;
			this.ScrollView(scrollAmount);
		}
		
		/// <summary>
		/// Starts scrolling the ListStripControl either left or right.
		/// </summary>
		protected virtual void StartScrolling() {
			// One step happens immediately on press. The timer then repeats it, starting at a 200
			// ms interval.
			this.ScrollView();
			// StopScrolling also disposes any previous timer, so repeated starts during a drag
			// never leave two timers running.
			this.StopScrolling();
			this._ScrollTicks = 0;
			this._ScrollTimer = new Timer();
			this._ScrollTimer.Interval = 200;
			this._ScrollTimer.Tick += new EventHandler(ScrollTimer_Tick);
			this._ScrollTimer.Enabled = true;
		}
		
		/// <summary>
		/// Stops scrolling the ListStripControl.
		/// </summary>
		protected virtual void StopScrolling() {
			if (this._ScrollTimer != null) {
				this._ScrollTimer.Tick -= new EventHandler(ScrollTimer_Tick);
				this._ScrollTimer.Enabled = false;
				this._ScrollTimer.Dispose();
				this._ScrollTimer = null;
			}
			this._ScrollTicks = 0;
		}
		
		/// <summary>
		/// A helper method called from the scroll timer to scroll the ListStripControl.
		/// </summary>
		protected virtual void ScrollView() {
			if (this._ScrollingLeft) {
				this.ScrollOneItemLeft();
			}
			else if (this._ScrollingRight) {
				this.ScrollOneItemRight();
			}
		}
		
		protected override void ShowToolTip(MouseEventArgs e) {
			ListStripItem item = this.GetItemAt(e.X, e.Y);
			
			string toolTipText = null;
			if (item != null) {
				// A tooltip shows the item text when the item is too narrow or not fully in view.
				// Otherwise it appears only for a ToolTipText that differs from the text.
				bool itemTooSmallForText = item.Width < item.PreferredSize.Width;
				bool itemOutOfView = !this.ItemAreaBounds.Contains(this.GetItemDisplayBounds(item));
				bool hasItemToolTipText = !string.IsNullOrEmpty(item.ToolTipText);
				bool toolTipDiffersFromItemText = !string.Equals(item.ToolTipText, item.Text);
				
				if (itemTooSmallForText || itemOutOfView) {
					toolTipText = hasItemToolTipText ? item.ToolTipText : item.Text;
				}
				else if (hasItemToolTipText) {
					if (toolTipDiffersFromItemText) {
						toolTipText = item.ToolTipText;
					}
				}
			}
			
			if (toolTipText != null) {
				ToolTip.SetToolTip(this, toolTipText);
			}
			else {
				base.ShowToolTip(e);
			}
		}
		
		protected void SetLabelEditTextBoxBounds() {
			ListStripItem item = this._LabelEditingItem;
			if (item == null) {
				return;
			}
			
			Rectangle itemBounds = this.GetItemDisplayBounds(item);
			
			// The edit box is placed over the item's text. With a 16-pixel image, image margins of
			// 2 and 2, and a left text margin of 3, it starts 2 + 16 + 4 + 3 = 25 pixels into the
			// item and sits 1 pixel lower.
			int textboxOffsetX = 2;
			int textBoxOffsetY = 1;
			
			if (item.Image != null) {
				textboxOffsetX += item.Image.Width;
				textboxOffsetX += item.ImageMargin.Left + item.ImageMargin.Right;
			}
			
			textboxOffsetX += item.TextMargin.Left;
			
			itemBounds.X += textboxOffsetX;
			itemBounds.Width -= textboxOffsetX;
			
			itemBounds.Y += textBoxOffsetY;
			itemBounds.Height -= textBoxOffsetY;
			
			this._LabelEditTextBox.Bounds = itemBounds;
		}
		
		protected void StartLabelEditTimer(ListStripItem item) {
			this.StopLabelEditTimer();
			this._LabelEditTimerTickItem = item;
			this._LabelEditTimer = new Timer();
			// The delay is just longer than the double-click time. A double click therefore
			// reaches OnDoubleClick, which clears the pending item, before the timer can begin a
			// rename.
			this._LabelEditTimer.Interval = SystemInformation.DoubleClickTime + 10;
			this._LabelEditTimer.Tick += new EventHandler(LabelEditTimer_Tick);
			this._LabelEditTimer.Enabled = true;
		}
		
		protected void StopLabelEditTimer() {
			if (this._LabelEditTimer != null) {
				this._LabelEditTimer.Tick -= new EventHandler(LabelEditTimer_Tick);
				this._LabelEditTimer.Enabled = false;
				this._LabelEditTimer.Dispose();
				this._LabelEditTimer = null;
			}
		}
		
		#endregion
		
		#region Private Event Handlers
		
		private void Item_TextChanged(object sender, EventArgs e) {
			this.UpdateFromItemChange((ListStripItem)sender);
		}
		
		private void Item_ImageChanged(object sender, EventArgs e) {
			this.UpdateFromItemChange((ListStripItem)sender);
		}
		
		private void LeftScrollButton_MouseDown(object sender, MouseEventArgs e) {
			this._ScrollingLeft = true;
			StartScrolling();
		}
		
		private void LeftScrollButton_MouseUp(object sender, MouseEventArgs e) {
			this._ScrollingLeft = false;
			StopScrolling();
		}
		
		/// <summary>
		/// After leaving a held button and returning, scrolling resumes in the same direction.
		/// </summary>
		private void LeftScrollButton_MouseEnter(object sender, EventArgs e) {
			if (this._ScrollingLeft) {
				StartScrolling();
			}
		}
		
		private void LeftScrollButton_MouseLeave(object sender, EventArgs e) {
			StopScrolling();
		}
		
		private void RightScrollButton_MouseDown(object sender, MouseEventArgs e) {
			this._ScrollingRight = true;
			StartScrolling();
		}
		
		private void RightScrollButton_MouseUp(object sender, MouseEventArgs e) {
			this._ScrollingRight = false;
			StopScrolling();
		}
		
		private void RightScrollButton_MouseEnter(object sender, EventArgs e) {
			if (this._ScrollingRight) {
				StartScrolling();
			}
		}
		
		private void RightScrollButton_MouseLeave(object sender, EventArgs e) {
			StopScrolling();
		}
		
		private void ScrollTimer_Tick(object sender, EventArgs e) {
			ScrollView();
			// Scrolling accelerates the longer the button is held. The interval drops to 80 ms
			// after 5 ticks, 60 after 10, 40 after 20, 20 after 40, 10 after 80, 5 after 100 and 2
			// after 150. The counter is reset on every StopScrolling.
			switch (this._ScrollTicks) {
				case 5:
					this._ScrollTimer.Interval = 80;
					break;
				case 10:
					this._ScrollTimer.Interval = 60;
					break;
				case 20:
					this._ScrollTimer.Interval = 40;
					break;
				case 40:
					this._ScrollTimer.Interval = 20;
					break;
				case 80:
					this._ScrollTimer.Interval = 10;
					break;
				case 100:
					this._ScrollTimer.Interval = 5;
					break;
				case 150:
					this._ScrollTimer.Interval = 2;
					break;
			}
			this._ScrollTicks++;
		}
		
		private void LabelEditTimer_Tick(object sender, EventArgs e) {
			// The timer is one-shot. It is stopped first so that the item captured at click time
			// is edited at most once.
			this.StopLabelEditTimer();
			if (this._LabelEditTimerTickItem != null) {
				this.BeginLabelEdit(this._LabelEditTimerTickItem);
				this._LabelEditTimerTickItem = null;
			}
		}
		
		private void LabelEditTextBox_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData == Keys.Return) {
				EndLabelEdit(true);
			}
			else if (e.KeyData == Keys.Escape) {
				EndLabelEdit(false);
			}
		}
		
		private void LabelEditTextBox_Leave(object sender, EventArgs e) {
			EndLabelEdit(true);
		}
		
		#endregion
		
		#region Public Nested Classes
		
		/// <summary>
		/// Offers a typesafe collection of ListStripItem objects that may be
		/// manipulated in a variety of ways similar to the ListView.ListViewItemCollection.
		/// </summary>
		public class ListStripItemCollection : CollectionBase {
			#region Protected Instance Fields
			
			protected ListStripControl _ListStrip;
			protected bool _ChangesTriggerLayout;
			
			#endregion
			
			#region Constructors
			
			internal ListStripItemCollection(ListStripControl listStrip) {
				this._ListStrip = listStrip;
				this._ChangesTriggerLayout = true;
			}
			
			#endregion
			
			#region Public Events
			
			public event ListStripItemEventHandler ListStripItemInserting;
			public event ListStripItemEventHandler ListStripItemInserted;
			public event ListStripItemEventHandler ListStripItemRemoving;
			public event ListStripItemEventHandler ListStripItemRemoved;
			public event EventHandler ListStripItemsClearing;
			public event EventHandler ListStripItemsCleared;
			
			#endregion
			
			#region Public Methods
			
			/// <summary>
			/// Adding an item that is already present does nothing, so an item appears at most
			/// once.
			/// </summary>
			public virtual ListStripItem Add(ListStripItem item) {
				if (!this.List.Contains(item)) {
					this.List.Add(item);
				}
				return item;
			}
			
			public virtual void AddRange(ListStripItem[] items) {
				this.AddRangeInternal(items);
			}
			
			public virtual void AddRange(ICollection items) {
				this.AddRangeInternal(items);
			}
			
			public virtual void Remove(ListStripItem item) {
				if (this.List.Contains(item)) {
					this.List.Remove(item);
				}
			}
			
			public virtual void RemoveRange(ListStripItem[] items) {
				this.RemoveRangeInternal(items);
			}
			
			public virtual void RemoveRange(ICollection items) {
				this.RemoveRangeInternal(items);
			}
			
			public virtual int IndexOf(ListStripItem item) {
				return this.List.IndexOf(item);
			}
			
			public virtual int GetIndex(ListStripItem item) {
				return this.List.IndexOf(item);
			}
			
			public virtual void SetIndex(ListStripItem item, int newIndex) {
				// The item is taken out through InnerList, which raises no removal events. Only
				// the insertion at the new index raises events.
				int oldIndex = this.InnerList.IndexOf(item);
				this.InnerList.Remove(item);
				if (oldIndex >= 0 && this == this._ListStrip.Items) {
					this._ListStrip.UpdateItemIndices(oldIndex, false);
				}
				this.List.Insert(newIndex, item);
			}
			
			public virtual bool Contains(ListStripItem item) {
				return this.List.Contains(item);
			}
			
			#endregion
			
			#region Public Indexers (C#)
			
			public virtual ListStripItem this[int i] {
				get {
					return (ListStripItem)this.List[i];
				}
			}
			
			#endregion
			
			#region Public Members
			
			public virtual ListStripItem[] GetValues() {
				ListStripItem[] array = new ListStripItem[this.List.Count];
				this.List.CopyTo(array, 0);
				return array;
			}
			
			#endregion
			
			#region Protected CollectionBase Overrides
			
			protected override void OnInsert(int index, object value) {
				if (this.ListStripItemInserting != null) {
					this.ListStripItemInserting(this, new ListStripItemEventArgs((ListStripItem)value, index));
				}
				
				base.OnInsert(index, value);
			}
			
			/// <summary>
			/// Base processing is done before the event, so handlers see the item already in the
			/// list. Layout runs before ListStripItemInserted, so InsertItem sees laid-out
			/// positions.
			/// </summary>
			protected override void OnInsertComplete(int index, object value) {
				base.OnInsertComplete(index, value);
				
				if (this._ChangesTriggerLayout) {
					this._ListStrip.PerformLayout();
					this._ListStrip.Refresh();
				}
				
				if (this.ListStripItemInserted != null) {
					this.ListStripItemInserted(this, new ListStripItemEventArgs((ListStripItem)value, index));
				}
			}
			
			protected override void OnRemove(int index, object value) {
				if (this.ListStripItemRemoving != null) {
					this.ListStripItemRemoving(this, new ListStripItemEventArgs((ListStripItem)value, index));
				}
				base.OnRemove(index, value);
			}
			
			protected override void OnRemoveComplete(int index, object value) {
				base.OnRemoveComplete(index, value);
				
				if (this._ChangesTriggerLayout) {
					this._ListStrip.PerformLayout();
					this._ListStrip.Refresh();
				}
				
				if (this.ListStripItemRemoved != null) {
					this.ListStripItemRemoved(this, new ListStripItemEventArgs((ListStripItem)value, index));
				}
			}
			
			protected override void OnClear() {
				if (this.ListStripItemsClearing != null) {
					this.ListStripItemsClearing(this, EventArgs.Empty);
				}
				base.OnClear();
			}
			
			protected override void OnClearComplete() {
				base.OnClearComplete();
				
				if (this._ChangesTriggerLayout) {
					this._ListStrip.PerformLayout();
					this._ListStrip.Refresh();
				}
				
				if (this.ListStripItemsCleared != null) {
					this.ListStripItemsCleared(this, EventArgs.Empty);
				}
			}
			
			#endregion
			
			#region Internal Members
			
			/// <summary>
			/// Painting is suspended while the items are added one at a time, and layout runs once
			/// at the end instead of per item for collections that ask for it.
			/// </summary>
			internal virtual void AddRangeInternal(ICollection items) {
				this._ListStrip.BeginUpdate();
				foreach (ListStripItem item in items) {
					if (!this.List.Contains(item)) {
						this.List.Add(item);
					}
				}
				this._ListStrip.EndUpdate();
				
				if (this._ChangesTriggerLayout) {
					this._ListStrip.PerformLayout();
					this._ListStrip.Refresh();
				}
			}
			
			internal virtual void RemoveRangeInternal(ICollection items) {
				this._ListStrip.BeginUpdate();
				foreach (ListStripItem item in items) {
					if (this.List.Contains(item)) {
						this.List.Remove(item);
					}
				}
				this._ListStrip.EndUpdate();
				
				if (this._ChangesTriggerLayout) {
					this._ListStrip.PerformLayout();
					this._ListStrip.Refresh();
				}
			}
			
			#endregion
		}
		
		/// <summary>
		/// Offers a typesafe collection of ListStripItem objects that represent
		/// all selected ListStripItems in the associated ListStripControl.
		/// </summary>
		public class SelectedListStripItemCollection : ListStripItemCollection {
			#region Constructors
			
			internal SelectedListStripItemCollection(ListStripControl listStrip) : base(listStrip) {
				// The selection mirrors items already in the strip, so changing it never triggers
				// layout. It starts from whatever items are currently marked selected.
				this._ChangesTriggerLayout = false;
				foreach (ListStripItem item in listStrip.Items) {
					if (item.Selected) {
						this.InnerList.Add(item);
					}
				}
			}
			
			#endregion
			
			#region Public Methods
			
			public override ListStripItem Add(ListStripItem item) {
				// In single selection, adding an item first clears the current one, so at most one
				// item is ever selected. An item already selected is returned as it is.
				if (!this._ListStrip.MultiSelect) {
					if (this.List.Count > 0 && !this.List.Contains(item)) {
						this.List.Clear();
					}
					return base.Add(item);
				}
				else {
					return base.Add(item);
				}
			}
			
			#endregion
			
			#region Internal Methods
			
			internal override void AddRangeInternal(ICollection items) {
				if (!this._ListStrip.MultiSelect) {
					if (this.List.Count > 0) {
						this.List.Clear();
					}
					// In single selection, only the first item of the range is taken. An empty
					// range just clears the selection.
					if (items.Count > 0) {
						System.Collections.IEnumerator e = items.GetEnumerator();
						e.Reset();
						e.MoveNext();
						base.Add((ListStripItem)e.Current);
					}
				}
				else {
					base.AddRangeInternal(items);
				}
			}
			
			#endregion
			
			#region Protected Methods
			
			protected override void OnInsertComplete(int index, object value) {
				ListStripItem item = value as ListStripItem;
				// Adding to this collection marks the item selected, which keeps the item's flag
				// and membership in agreement.
				item.Selected = true;
				base.OnInsertComplete(index, value);
			}
			
			protected override void OnRemoveComplete(int index, object value) {
				ListStripItem item = value as ListStripItem;
				item.Selected = false;
				base.OnRemoveComplete(index, value);
			}
			
			protected override void OnClear() {
				// A snapshot is taken because clearing each Selected flag removes that item from
				// this list during the loop.
				ListStripItem[] items = this.GetValues();
				
				this._ListStrip.BeginUpdate();
				foreach (ListStripItem item in items) {
					item.Selected = false;
				}
				this._ListStrip.EndUpdate();
				
				base.OnClear();
			}
			
			#endregion
		}
		
		public delegate void ListStripItemEventHandler(object sender, ListStripItemEventArgs e);
		
		/// <summary>
		/// Represents an event that is triggered by an action
		/// performed on a ListStripItem.
		/// </summary>
		/// <remarks>
		/// You will use instance of ListStripItemEventArgs as
		/// the second parameter in an event handler for one of
		/// the ListStripControl.ListStripItemCollection events.
		/// </remarks>
		public class ListStripItemEventArgs : EventArgs {
			#region Instance Fields
			
			private ListStripItem _ListStripItem;
			private int _Index;
			
			#endregion
			
			#region Constructors
			
			public ListStripItemEventArgs(ListStripItem item, int index) {
				this._ListStripItem = item;
				this._Index = index;
			}
			
			#endregion
			
			#region Public Properties
			
			public ListStripItem Item {
				get {
					return this._ListStripItem;
				}
			}
			
			public int Index {
				get {
					return this._Index;
				}
			}
			
			#endregion
		}
		
		#endregion
		
		#region Internal Nested Classes
		
		internal class ListStripLayout : LayoutEngine {
			
			protected ListStripControl _ListStrip;
			
			internal ListStripLayout(ListStripControl listStrip) : base() {
				this._ListStrip = listStrip;
			}
			
			/// <summary>
			/// Layout is skipped until the window handle exists. It returns false so that the
			/// parent is never asked to lay out again.
			/// </summary>
			public override bool Layout(object container, LayoutEventArgs layoutEventArgs) {
				if (!_ListStrip.IsHandleCreated) {
					return false;
				}
				
				// DoLayout sets ViewPortX, which calls PerformLayout. Suspending layout keeps that
				// from recursing back into here.
				this._ListStrip.SuspendLayout();
				this._ListStrip.DoLayout(layoutEventArgs);
				this._ListStrip.ResumeLayout(false);
				
				return false;
			}
		}
		
		#endregion
	}
}
