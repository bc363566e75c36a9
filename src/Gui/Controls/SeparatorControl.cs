/*
 * Draws a plain colored bar as a separator, sized by Thickness across the axis chosen by
 * Orientation. Setting either property changes only the cross dimension (Height when horizontal,
 * Width when vertical). The length along the bar comes from Size or the layout. The defaults give
 * a 1×22 vertical line in the system's dark control color.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
namespace Cytera.Mesa.Gui.Controls
{
	public class SeparatorControl : VirtualControl
	{
		private Orientation _Orientation;
		private int _Thickness;

		public SeparatorControl()
		{
			// Order matters. Here _Orientation still holds its default Horizontal (0), so
			// Thickness = 1 sets Height to 1. Orientation = Vertical then sets Width to 1, and
			// Height = 22 comes last, giving 1×22.
			this.Thickness = 1;
			this.Orientation = Orientation.Vertical;
			this.Height = 22;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
		}

		[Category("Appearance")]
		[DefaultValue(Orientation.Vertical)]
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Bindable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Orientation Orientation 
		{
			get 
			{
				return this._Orientation;
			}
			set 
			{
				this._Orientation = value;
				// Switching orientation doesn't reset the old cross dimension; a vertical 1×22
				// separator made horizontal becomes 1 wide and 1 high.
				switch(this._Orientation)
				{
					case Orientation.Horizontal:
						this.Height = this.Thickness;
						break;
					case Orientation.Vertical:
						this.Width = this.Thickness;
						break;
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(1)]
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Bindable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Thickness 
		{
			get 
			{
				return this._Thickness;
			}
			set 
			{
				this._Thickness = value;
				switch(this._Orientation)
				{
					case Orientation.Horizontal:
						this.Height = this._Thickness;
						break;
					case Orientation.Vertical:
						this.Width = _Thickness;
						break;
				}
			}
		}

		/// <summary>
		/// Redeclared only to give the designer a default of 1, 22 that matches the constructor, so
		/// that size isn't written out as a change.
		/// </summary>
		[DefaultValue(typeof(Size), "1, 22")]
		public new Size Size 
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
	}
}
