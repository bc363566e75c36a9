/*
 * Panel whose layout is handed to a StripLayout engine that each instance creates and owns.
 * Changes to orientation and spring division trigger a relayout, and per-child spring settings are
 * passed straight to the engine. The ProvideProperty attributes pair with the Get/Set methods, so
 * the designer offers these settings on child controls. Which children qualify is decided by the
 * inherited CanExtend, and the engine is disposed with the control.
 */
namespace Cytera.Mesa.Gui.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.Layout;
	using System.ComponentModel;
	
	[ProvideProperty("MinimumSpringSize", typeof(Control))]
	[ProvideProperty("MaximumSpringSize", typeof(Control))]
	[ProvideProperty("HeightSpring", typeof(Control))]
	[ProvideProperty("WidthSpring", typeof(Control))]
	[ProvideProperty("SpringPercentage", typeof(Control))]
	
	public class StripControl : VirtualControlPanel, IExtenderProvider
	{
		// fields
		private Orientation _Orientation;
		private SpringDivisionMode _SpringDivisionMode;
		private StripLayout _LayoutEngine;

		// constructor
		public StripControl()
		{
			// Layout is suspended because setting SpringDivisionMode below calls PerformLayout.
			// The engine must exist first, since LayoutEngine returns it. ResumeLayout(false)
			// avoids forcing an immediate layout.
			this.SuspendLayout();
			_LayoutEngine = new StripLayout(this);
			this.SpringDivisionMode = SpringDivisionMode.Even;
			this.ResumeLayout(false);
		}
		
		// properties
		public override LayoutEngine LayoutEngine
		{
			get { return _LayoutEngine; }
		}

		/// <summary>
		/// The backing field starts at the enum's zero value, Horizontal, which matches the
		/// DefaultValue attribute.
		/// </summary>
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DefaultValue(Orientation.Horizontal)]
		[Category("Appearance")]
		[Description("Strip Orientation.")]
		public virtual Orientation Orientation
		{
			get { return _Orientation; }
			set
			{
				// Only a real change relayouts and raises OrientationChanged, so assigning the
				// current value does nothing. Layout runs before the event, so handlers see the
				// new arrangement.
				if (_Orientation != value)
				{
					_Orientation = value;
					this.PerformLayout();
					this.OnOrientationChanged(EventArgs.Empty);
				}
			}
		}
		
		[Category("Behavior")]
		[DefaultValue(SpringDivisionMode.Even)]
		[Description("The algorithm that is used to divide the available spring space.")]
		public virtual SpringDivisionMode SpringDivisionMode
		{
			get { return _SpringDivisionMode; }
			// Unlike Orientation, every assignment relayouts, even when the value is unchanged,
			// and no event is raised.
			set { _SpringDivisionMode = value; this.PerformLayout(); }
		}
		
		// events
		public event EventHandler OrientationChanged;

		// methods
		[Category("StripControl Child Layout")]
		[DefaultValue(false)]
		[Description("True if this item's width should be expanded to fill the available area.")]
		public bool GetWidthSpring(object item)
		{
			// Each Get/Set pair stores nothing on this control; the value lives in the layout
			// engine, keyed by item, and the designer reads DefaultValue from the getter's
			// attributes.
			return _LayoutEngine.GetWidthSpring(item);
		}

		public void SetWidthSpring(object item, bool value)
		{
			_LayoutEngine.SetWidthSpring(item, value);
		}

		[Category("StripControl Child Layout")]
		[DefaultValue(false)]
		[Description("True if this item's height should be expanded to fill the available area.")]
		public bool GetHeightSpring(object item)
		{
			return _LayoutEngine.GetHeightSpring(item);
		}
		
		public void SetHeightSpring(object item, bool value)
		{
			_LayoutEngine.SetHeightSpring(item, value);
		}
		
		[Category("StripControl Child Layout")]
		[DefaultValue(typeof(Size), "0, 0")]
		[Description("The minimum size for an item that springs.")]
		public Size GetMinimumSpringSize(object item)
		{
			return _LayoutEngine.GetMinimumSpringSize(item);
		}
		
		public void SetMinimumSpringSize(object item, Size value)
		{
			_LayoutEngine.SetMinimumSpringSize(item, value);
		}
		
		[Category("StripControl Child Layout")]
		[DefaultValue(typeof(Size), "0, 0")]
		[Description("The maximum size for an item that springs.")]
		public Size GetMaximumSpringSize(object item)
		{
			return _LayoutEngine.GetMaximumSpringSize(item);
		}

		public void SetMaximumSpringSize(object item, Size value)
		{
			_LayoutEngine.SetMaximumSpringSize(item, value);
		}

		[Category("StripControl Child Layout")]
		[DefaultValue(0F)]
		[Description("The percentage of the available spring space desired by the item.")]
		public float GetSpringPercentage(object item)
		{
			return _LayoutEngine.GetSpringPercentage(item);
		}
		
		public void SetSpringPercentage(object item, float value)
		{
			_LayoutEngine.SetSpringPercentage(item, value);
		}

		protected override void Dispose(bool disposing)
		{
			// The engine is disposed only on an explicit, first dispose, while the base call runs
			// on every path.
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					_LayoutEngine.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		// event methods
		protected virtual void OnOrientationChanged(EventArgs e)
		{
			if (this.OrientationChanged != null) { this.OrientationChanged(this, e); }
		}
	}
}
