/*
 * Stacks pages in a panel and shows only the selected one. PageCollection calls back into its
 * owner on insert and remove, so pages join or leave the panel's Controls, docked to fill. Every
 * selection change goes through the SelectedIndex setter. BeforeSelectedIndexChanged may cancel
 * it; otherwise the setter hides the old page, shows and raises the new one, then raises
 * AfterSelectedIndexChanged. Removing a page shifts or re-picks the stored index so the selection
 * stays on a live page.
 */
namespace Cytera.Mesa.Gui.Controls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	using Cytera.Mesa;
	using Cytera.Mesa.Gui;
	using Cytera.Mesa.Gui.Controls;

	public class PageStackControl : BorderedPanel
	{
		private PageStackControl.PageCollection _Pages;
		private int _SelectedIndex;
		private IContainer components;
        #region Events

		public event CancelEventHandler BeforeSelectedIndexChanged;

		public event EventHandler AfterSelectedIndexChanged;

		public event ControlEventHandler PageAdded;

		public event ControlEventHandler PageRemoved;

		#endregion Events

		public PageStackControl()
		{
			this._SelectedIndex = -1;
			this._Pages = new PageStackControl.PageCollection(this);
		}

		[Category("Pages")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CollectionEditor), typeof(UITypeEditor))]
		public virtual PageStackControl.PageCollection Pages
		{
			get
			{
				return this._Pages;
			}
		}

		[DefaultValue(-1)]
		[Category("Pages")]
		public virtual int SelectedIndex
		{
			get
			{
				return this._SelectedIndex;
			}
			set
			{
				// There is no range check, and setting the current value still runs the full
				// sequence and both events. Storing 5 with three pages hides the old page, shows
				// nothing, and SelectedPage then returns null.
				CancelEventArgs e = new CancelEventArgs();
				this.OnBeforeSelectedIndexChanged(e);
				if (e.Cancel)
				{
					return;
				}
				if (this.SelectedPage != null)
				{
					this.SelectedPage.Visible = false;
				}
				this._SelectedIndex = value;
				if (this.SelectedPage != null)
				{
					this.SelectedPage.Visible = true;
					this.SelectedPage.BringToFront();
				}
				this.OnAfterSelectedIndexChanged(EventArgs.Empty);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual PageStackControl.Page SelectedPage
		{
			get
			{
				// -1 and any index past the end both read as no selection rather than throwing.
				if (this.SelectedIndex == -1 || this.SelectedIndex >= this.Pages.Count)
				{
					return null;
				}
				return this.Pages[this.SelectedIndex];
			}
			set
			{
				// A page not in the collection, or null, maps to -1, which hides the current page
				// and leaves nothing selected.
				this.SelectedIndex = this.GetPageIndex(value);
			}
		}

		protected virtual void OnPageAdded(ControlEventArgs e)
		{
			PageStackControl.Page page = e.Control as PageStackControl.Page;
            // A new page starts hidden (see the Page constructor), so adding it never changes the
            // selection. Only setting SelectedIndex or SelectedPage shows it.
            this.SuspendLayout();
			this.Controls.Add(page);
			page.Dock = DockStyle.Fill;
            this.ResumeLayout();
			if (this.PageAdded != null)
			{
				this.PageAdded(this, e);
			}
		}

		protected virtual void OnPageRemoved(ControlEventArgs e)
		{
			PageStackControl.Page page = e.Control as PageStackControl.Page;
			this.Controls.Remove(page);
			if (this.PageRemoved != null)
			{
				this.PageRemoved(this, e);
			}
		}

		protected virtual void OnBeforeSelectedIndexChanged(CancelEventArgs e)
		{
			if (this.BeforeSelectedIndexChanged != null)
			{
				this.BeforeSelectedIndexChanged(this, e);
			}
		}

		protected virtual void OnAfterSelectedIndexChanged(EventArgs e)
		{
			if (this.AfterSelectedIndexChanged != null)
			{
				this.AfterSelectedIndexChanged(this, e);
			}
		}

		protected virtual int GetPageIndex(PageStackControl.Page page)
		{
			// Matches by reference in collection order and returns the first hit.
			for (int i = 0; i < this.Pages.Count; i++)
			{
				if (page == this.Pages[i])
				{
					return i;
				}
			}
			return -1;
		}

		protected override void Dispose(bool disposing)
		{
			if (!base.IsDisposed && disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		public class Page : VirtualControlPanel
		{
			public Page()
			{
				this.Visible = false;
			}

			/// <summary>
			/// Size and Location are hidden from the designer and from serialization because
			/// Dock.Fill, set when the page is added, decides both.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[Browsable(false)]
			public Size Size
			{
				get
				{
					return base.Size;
				}
				set
				{
					base.Size = value;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public Point Location
			{
				get
				{
					return base.Location;
				}
				set
				{
					base.Location = value;
				}
			}
		}

		public class PageCollection : CollectionBase
		{
			private PageStackControl _PageStackControl;

			public PageCollection(PageStackControl pageStackControl)
			{
				this._PageStackControl = pageStackControl;
			}

			public PageStackControl.Page Add(PageStackControl.Page page)
			{
				// List.Add runs the CollectionBase hooks, so OnInsertComplete adds the page to the
				// owner's Controls. Add returns the same page so callers can chain.
				this.List.Add(page);
				return page;
			}

			public void Remove(PageStackControl.Page page)
			{
				this.List.Remove(page);
			}

			public bool Contains(PageStackControl.Page page)
			{
				return this.List.Contains(page);
			}

			public PageStackControl.Page this[int i]
			{
				get { return (PageStackControl.Page)this.List[i]; }
			}

			public PageStackControl.Page[] GetValues()
			{
				PageStackControl.Page[] pages = new PageStackControl.Page[this.List.Count];
				this.List.CopyTo(pages, 0);
				return pages;
			}

			protected override void OnInsertComplete(int index, object value)
			{
				base.OnInsertComplete(index, value);
				this._PageStackControl.OnPageAdded(new ControlEventArgs((PageStackControl.Page)value));
			}

			protected override void OnRemoveComplete(int index, object value)
			{
				base.OnRemoveComplete(index, value);
				PageStackControl owner = this._PageStackControl;
				// When a page before the selection is removed, the index is shifted without events
				// so the same page stays selected. With the selection at 2, removing 0 leaves it
				// at 1.
				if (index < owner._SelectedIndex)
				{
					owner._SelectedIndex--;
				}
				else if (index == owner._SelectedIndex)
				{
					((PageStackControl.Page)value).Visible = false;
					// The field is cleared first so that the setter's hide step does not hide the
					// page that moved into this slot. The same slot is then reselected, clamped to
					// the end. With three pages, removing selected page 2 selects 1, and removing
					// selected page 1 selects the former page 2. A cancelling handler leaves the
					// index at -1.
					owner._SelectedIndex = -1;
					owner.SelectedIndex = this.Count > 0 ? Math.Min(index, this.Count - 1) : -1;
				}
				this._PageStackControl.OnPageRemoved(new ControlEventArgs((PageStackControl.Page)value));
			}

			protected override void OnClearComplete()
			{
				base.OnClearComplete();
				// CollectionBase.Clear skips OnRemoveComplete, so here every child control leaves
				// the panel at once and no PageRemoved events are raised.
				this._PageStackControl.Controls.Clear();
			}
		}
	}
}
