/*
 * Attaches a context menu to a drop-down button so that pressing the arrow pops the menu up just
 * below the button. Assigning a different menu raises MenuChanged.
 */
namespace Cytera.Mesa.Gui.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using Cytera.Mesa;
	using Cytera.Mesa.Gui;

	public class MenuButtonControl : DropDownButtonControl
	{
		private ContextMenu _Menu;

		public event EventHandler MenuChanged;

		public MenuButtonControl() : this(null, null) { }

		public MenuButtonControl(string text) : this(text, null) { }

		public MenuButtonControl(Image image) : this(null, image) { }

		public MenuButtonControl(string text, Image image) : base(text, image) { }

		public ContextMenu Menu
		{
			get
			{
				return this._Menu;
			}
			set
			{
				// Compares references, so assigning the same menu again raises no MenuChanged.
				if (this._Menu != value)
				{
					this._Menu = value;
					this.OnMenuChanged(EventArgs.Empty);
				}
			}
		}

		public virtual void ShowDropDownMenu()
		{
			if (this.Menu == null)
			{
				return;
			}
			// Active stays true while Show runs and is cleared after it returns. The mouse-down
			// and mouse-active flags are reset before the menu opens.
			base.Active = true;
			base.IsMouseDown = false;
			base.IsMouseActive = false;
			this.Menu.Show(this.Parent, this.GetPreferredMenuLocation());
			base.Active = false;
		}

		public virtual Point GetPreferredMenuLocation()
		{
			// Location is in the parent's coordinates, which matches the Parent passed to Show.
			// The menu overlaps the bottom border: Location (10,20), Height 24 and Border.Bottom 1
			// give (10,43).
			Point location = base.Location;
			location.Y += base.Height - base.Border.Bottom;
			return location;
		}

		protected virtual void OnMenuChanged(EventArgs e)
		{
			if (this.MenuChanged != null)
			{
				this.MenuChanged(this, e);
			}
		}

		protected override void OnDropDownArrowMouseDown(MouseEventArgs e)
		{
			base.OnDropDownArrowMouseDown(e);
			this.ShowDropDownMenu();
		}
	}
}
