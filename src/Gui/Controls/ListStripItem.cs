using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// Provides a control representing an item in a <see cref="ListStripControl"/>.
	/// </summary>
	/// <example>
	///     <code lang="C#">
	///     ListStripItem item;
	///	    item1 = new ListStripItem();
	///	    item1.Text = "Text";
	///     ListStripControl control = new ListStripControl();
	///     control.Parent = this;
	///     control.Location = new Point(10, 10);
	///     control.Size = new Size(10, 10);
	///     control.Items.Add(item);
	///     </code>
	///     <code lang="J#">
	///     ListStripItem item;
	///     item1 = new ListStripItem();
	///     item1.set_Text("Text");
	///     ListStripControl control = new ListStripControl();
	///     control.set_Parent(this);
	///     control.set_Location(new Point(10, 10));
	///     control.set_Size(new Size(10, 10));
	///     control.get_Items().Add(item);
	///     </code>
	///     <code lang="Visual Basic">
	///     Dim item As ListStripItem()
	///	    item1 = New ListStripItem()
	///     item1.Text = "Text"
	///     Dim control As LisStripControl()
	///     control.Parent = Me
	///     control.Location = New Point(10, 10)
	///     control.Size = New Size(10, 10)
	///     control.Item.Add(item)
	///     </code>
	/// </example>
	public class ListStripItem : LabelControl
	{
		/// <summary>
		///   Represents the list strip parent.
		/// </summary>
		private ListStripControl _ListStrip;

		/// <summary>
		///   Value representing the index of the item.
		/// </summary>
		private int _Index;

		/// <summary>
		///   Value indicating whether the item is selected.
		/// </summary>
		private bool _Selected;

		/// <summary>
		///   Represents the index of the image in the <see cref="ListStripControl.ImageList"/>.
		/// </summary>
		private int _ImageIndex;

		/// <summary>
		///   Occurs when the list strip parent is changed.
		/// </summary>
		public event EventHandler ListStripChanged;


		/// <summary>
		///   Occurs when the item index is changed.
		/// </summary>
		public event EventHandler IndexChanged;


		/// <summary>
		///   Occurs when the item selected state is changed.
		/// </summary>
		public event EventHandler SelectedChanged;


		/// <summary>
		///   Occurs when the image index of the item is changed.
		/// </summary>
		public event EventHandler ImageIndexChanged;


		/// <summary>
		///   Initializes a new instance of the <see cref="ListStripItem"/> class.
		/// </summary>
		public ListStripItem()
			: this(null)
		{
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="ListStripItem" /> class.
		/// </summary>
		/// <param name="text">The text of the item.</param>
		public ListStripItem(string text)
			: this(text, -1)
		{
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="ListStripItem" /> class.
		/// </summary>
		/// <param name="text">The text of the item.</param>
		/// <param name="image">The image of the item.</param>
		public ListStripItem(string text, Image image)
			: this(text, -1, image)
		{
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="ListStripItem" /> class.
		/// </summary>
		/// <param name="text">The text of the item.</param>
		/// <param name="imageIndex">The image index of the image of the item.</param>
		public ListStripItem(string text, int imageIndex)
			: this(text, imageIndex, null)
		{
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="ListStripItem" /> class.
		/// </summary>
		/// <param name="text">The text of the item.</param>
		/// <param name="imageIndex">The image index of the image of the item.</param>
		/// <param name="image">The image of the item.</param>
		protected ListStripItem(string text, int imageIndex, Image image)
			: base(text, image)
		{
			// Defaults to content-based sizing until SetListStrip applies the strip's width style.
			AutoSize = true;
			// Has no visible effect yet because UpdateImage needs a ListStrip, which is not set
			// during construction.
			ImageIndex = imageIndex;
			ImageMargin = new Padding(3, 0, 2, 0);
			TextMargin = new Padding(0, 0, 1, 0);
		}

		/// <summary>
		///   Gets the list strip the item is contained within.
		/// </summary>
		/// <value>The list strip the item is contained within.</value>
		public ListStripControl ListStrip
		{
			get
			{
				return _ListStrip;
			}
		}

		/// <summary>
		///   Gets or sets the index of the item.
		/// </summary>
		/// <value>The index of the item.</value>
		public int Index
		{
			get
			{
				return _Index;
			}
			set
			{
				// Events fire only on a real change; assigning the same value is silent.
				if (_Index != value)
				{
					_Index = value;
					OnIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		///   Gets or sets a value indicating whether the item is selected.
		/// </summary>
		/// <value><c>true</c> if the item is selected; otherwise, <c>false</c>.</value>
		public bool Selected
		{
			get
			{
				return _Selected;
			}
			set
			{
				if (_Selected != value)
				{
					_Selected = value;
					// The font switches before SelectedChanged handlers run, so they see the new
					// look.
					UpdateFont();
					OnSelectedChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		///   Gets or sets the index of the image the item uses in the
		///   <see cref="ListStripControl.ImageList"/>.
		/// </summary>
		/// <value>The index of the image the item uses in the
		///   <see cref="ListStripControl.ImageList"/>.</value>
		public int ImageIndex
		{
			get
			{
				return _ImageIndex;
			}
			set
			{
				if (_ImageIndex != value)
				{
					_ImageIndex = value;
					UpdateImage();
					OnImageIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		///   Gets or sets a value indicating whether the item is visible.
		/// </summary>
		/// <value>
		///   <c>true</c> if the item is visible; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		///   <para>Setting visible has no meaning for <see cref="ListStripItem"/>.</para>
		/// </remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Visible
		{
			// Always reports visible and ignores assignment; the owning strip controls what is
			// shown.
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		///   Ensures that the item is visible.
		/// </summary>
		public virtual void EnsureVisible()
		{
			if (ListStrip != null)
			{
				ListStrip.EnsureItemVisible(this);
			}
		}

		/// <summary>
		///   Removes the item from the list strip.
		/// </summary>
		public virtual void Remove()
		{
			if (ListStrip != null)
			{
				ListStrip.Items.Remove(this);
			}
		}

		/// <summary>
		///   Begins editing the item's label.
		/// </summary>
		/// <exception cref="InvalidOperationException">An <see cref="InvalidOperationException"/>
		/// is thrown when the item is not in a list strip or the
		/// <see cref="ListStripControl.LabelEdit"/> property is <c>false</c>.</exception>
		public virtual void BeginEdit()
		{
			// Throws instead of returning when the item has no strip or the strip forbids label
			// editing.
			if (ListStrip != null && ListStrip.LabelEdit)
			{
				ListStrip.BeginLabelEdit(this);
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		///   Gets a string representation of the item.
		/// </summary>
		/// <returns>A string representation of the item.</returns>
		public override string ToString()
		{
			return GetType().Name + ": {" + Text + "}";
		}

		/// <summary>
		///   Raises the <see cref="ListStripChanged" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected void OnListStripChanged(EventArgs e)
		{
			if (ListStripChanged != null)
			{
				ListStripChanged(this, e);
			}
		}

		/// <summary>
		///   Raises the <see cref="IndexChanged" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected void OnIndexChanged(EventArgs e)
		{
			if (IndexChanged != null)
			{
				IndexChanged(this, e);
			}
		}

		/// <summary>
		///   Raises the <see cref="SelectedChanged" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected void OnSelectedChanged(EventArgs e)
		{
			if (SelectedChanged != null)
			{
				SelectedChanged(this, e);
			}
		}

		/// <summary>
		///   Raises the <see cref="ImageIndexChanged" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected void OnImageIndexChanged(EventArgs e)
		{
			if (ImageIndexChanged != null)
			{
				ImageIndexChanged(this, e);
			}
		}

		/// <summary>
		///   Updates the image.
		/// </summary>
		protected void UpdateImage()
		{
			if (ListStrip != null)
			{
				ImageList imageList = ListStrip.ImageList;
				if (imageList != null)
				{
					int imageIndex = ImageIndex;
					// An index outside the image list, including the default of -1, leaves the
					// current image unchanged.
					if (imageIndex >= 0 && imageIndex < imageList.Images.Count)
					{
						Image = imageList.Images[imageIndex];
					}
				}
			}
		}

		/// <summary>
		///   Updates the width.
		/// </summary>
		protected void UpdateWidth()
		{
			if (ListStrip != null)
			{
				switch (ListStrip.ItemWidthStyle)
				{
				case ListStripControl.ListStripItemWidthStyle.FixedWidth:
					AutoSize = false;
					Width = _ListStrip.ItemWidth;
					break;
				case ListStripControl.ListStripItemWidthStyle.ContentBased:
					AutoSize = true;
					break;
				// Compact turns auto-size off but sets no width, so the item keeps whatever width
				// it had.
				case ListStripControl.ListStripItemWidthStyle.Compact:
					AutoSize = false;
					break;
				}
			}
		}

		/// <summary>
		///   Updates the font.
		/// </summary>
		protected void UpdateFont()
		{
			if (ListStrip != null)
			{
				// A null selected-item font falls back to the strip's normal font.
				if (Selected && ListStrip.SelectedItemFont != null)
				{
					Font = ListStrip.SelectedItemFont;
				}
				else
				{
					Font = ListStrip.Font;
				}
			}
		}

		/// <summary>
		///   Sets the list strip.
		/// </summary>
		/// <param name="listStrip">The list strip to place the item within.</param>
		internal void SetListStrip(ListStripControl listStrip)
		{
			// Handlers are always removed first, even when the same strip is assigned again, so
			// the re-subscribe below never duplicates them.
			if (_ListStrip != null)
			{
				_ListStrip.ItemWidthStyleChanged -= ListStrip_ItemWidthStyleChanged;
				_ListStrip.ItemWidthChanged -= ListStrip_ItemWidthChanged;
				_ListStrip.ImageListChanged -= ListStrip_ImageListChanged;
				_ListStrip.FontChanged -= ListStrip_FontChanged;
			}
			// ListStripChanged fires only when the strip actually changes; width and font are
			// refreshed on every call.
			if (_ListStrip != listStrip)
			{
				_ListStrip = listStrip;
				UpdateImage();
				OnListStripChanged(EventArgs.Empty);
			}
			if (_ListStrip != null)
			{
				UpdateWidth();
				UpdateFont();
				_ListStrip.ItemWidthStyleChanged += ListStrip_ItemWidthStyleChanged;
				_ListStrip.ItemWidthChanged += ListStrip_ItemWidthChanged;
				_ListStrip.ImageListChanged += ListStrip_ImageListChanged;
				_ListStrip.FontChanged += ListStrip_FontChanged;
			}
		}

		/// <summary>
		///   Handles the ImageListChanged event of the ListStrip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ListStrip_ImageListChanged(object sender, EventArgs e)
		{
			UpdateImage();
		}

		/// <summary>
		///   Handles the ItemWidthStyleChanged event of the ListStrip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ListStrip_ItemWidthStyleChanged(object sender, EventArgs e)
		{
			UpdateWidth();
		}

		/// <summary>
		///   Handles the ItemWidthChanged event of the ListStrip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ListStrip_ItemWidthChanged(object sender, EventArgs e)
		{
			UpdateWidth();
		}

		/// <summary>
		///   Handles the FontChanged event of the ListStrip control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ListStrip_FontChanged(object sender, EventArgs e)
		{
			UpdateFont();
		}
	}
}
