using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// 	<para>
	///   Represents a control displayed as a thin line in a <see cref="StripControl"/> that allows 
	///   a user to change the layout of the strip within the strip.</para>
	/// </summary>
	/// <example>
	///     <code lang="C#">
	///     SplitterControl c = new SplitterControl();
	///     c.Parent = this;
	///     c.Location = new Point(10, 10);
	///     c.Size = new Size(10, 10);
	///     </code>
	///     <code lang="J#">
	///     SplitterControl c = new SplitterControl();
	///     c.set_Parent(this);
	///     c.set_Location(new Point(10, 10));
	///     c.set_Size(new Size(10, 10));
	///     </code>
	///     <code lang="Visual Basic">
	///     Dim c As SplitterControl = New SplitterControl()
	///     c.Parent = Me
	///     c.Location = New Point(10, 10)
	///     c.Size = New Size(10, 10)
	///     </code>
	/// </example>
	public class SplitterControl : BorderedControl
	{
		/// <summary>
		/// 	<para>Represents the backing store for the <see cref="Thickness"/> property.</para>
		/// </summary>
		private int _Thickness;

		/// <summary> 
		/// 	<para>Value indicating whether a border around the splitter should be visible.</para>
		/// </summary>
		private bool _BorderVisible;


		/// <summary>
		/// 	<para>Value indicating whether the splitter is currently moving.</para>
		/// </summary>
		private bool _Moving;


		/// <summary>
		///   Represents the strip control parent.
		/// </summary>
		private StripControl _Parent;


		/// <summary>
		///   Represents the first control being adjusted.
		/// </summary>
		private Control _First;


		/// <summary>
		///   Represents the second control being adjusted.
		/// </summary>
		private Control _Second;


		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="SplitterControl" /> class.</para>
		/// </summary>
		public SplitterControl()
			: base()
		{
			// Thickness is set before Size so the Size setter can force the thin axis to this
			// value.
			Thickness = 6;
			TabStop = false;
			// A zero-width padding border is in place before BorderVisible, which replaces it once
			// the parent is a StripControl.
			PaddingBorder = new Border(0, SystemColors.ControlDark);
			BorderVisible = true;
			Size = new Size(Thickness, Thickness);
		}

		/// <summary>
		/// 	<para>Gets or sets the width of the splitter.</para>
		/// </summary>
		/// <value>	<para>The width of the splitter.</para></value>
		[Bindable(BindableSupport.Yes)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance")]
		[DefaultValue(6)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public int Thickness
		{
			get { return _Thickness; }
			set
			{
				_Thickness = value;
				ApplyOrientationChanges();
			}
		}

		/// <summary>
		/// 	<para>Gets or sets the size of the control.</para>
		/// </summary>
		/// <value>	<para>The size of the control.</para></value>
		[DefaultValue(typeof(Size), "6, 22")]
		public new Size Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				// Outside a StripControl the size is taken as given; inside one the axis across
				// the strip is always held at Thickness.
				StripControl stripControl = Parent as StripControl;
				if (stripControl != null)
				{
					Orientation orientation = stripControl.Orientation;
					if (orientation == Orientation.Vertical)
					{
						value.Height = _Thickness;
					}
					else
					{
						value.Width = _Thickness;
					}
				}
				base.Size = value;
			}
		}

		/// <summary>
		/// 	<para>Gets or sets a value indicating whether a border will be drawn around the bordered container.</para>
		/// </summary>
		/// <value>	<para><c>true</c> if border visible; otherwise, <c>false</c>.</para></value>
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Category("Appearance")]
		[Browsable(true)]
		[DefaultValue(true)]
		public virtual bool BorderVisible
		{
			get { return _BorderVisible; }
			set
			{
				_BorderVisible = value;
				ApplyOrientationChanges();
			}
		}

		/// <summary>
		///   Gets or sets the border.
		/// </summary>
		[DefaultValue(typeof(Border), "ControlDark; 0, 0, 0, 0")]
		public override Border Border
		{
			get
			{
				return base.Border;
			}
			set
			{
				base.Border = value;
			}
		}

		/// <summary>
		///   Releases unmanaged resources and performs other cleanup operations before the
		///   <see cref="Control"/> is reclaimed by garbage collection.
		/// </summary>
		/// <param name="disposing">
		///   <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/>
		///   to release only unmanaged resources. 
		/// </param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		///   Raises the <see cref="Control.ParentChanged" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// Rebinding must come first: it detaches from the old strip and sets _Parent before
			// orientation is applied to the new one.
			BindToControls();
			ApplyOrientationChanges();
		}

		/// <summary>
		/// 	<para>
		///   Raises the <see cref="Control.MouseDown"/> event.</para>
		/// </summary>
		/// <param name="e">
		/// 	<para>An <see cref="MouseEventArgs"/> that contains the event data.</para>
		/// </param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Drag only runs between mouse down and up; OnMouseMove ignores movement otherwise.
			_Moving = true;
			base.OnMouseDown(e);
		}

		/// <summary>
		/// 	<para>
		///   Raises the <see cref="Control.MouseUp"/> event.</para>
		/// </summary>
		/// <param name="e">
		/// 	<para>An <see cref="MouseEventArgs"/> that contains the event data.</para>
		/// </param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			_Moving = false;
			base.OnMouseUp(e);
		}

		/// <summary>
		///   Raises the <see cref="Control.EnabledChanged" /> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			UpdateVisibleState();
		}

		/// <summary>
		/// 	<para>
		///   Raises the <see cref="Control.MouseMove"/> event.</para>
		/// </summary>
		/// <param name="e">
		/// 	<para>An <see cref="MouseEventArgs"/> that contains the event data.</para>
		/// </param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Nothing is resized unless both neighbours exist and are visible; BindToControls
			// leaves them null at the ends of the strip.
			if (!Enabled || !_Moving || _Parent == null || _First == null || _Second == null ||
				!_First.Visible || !_Second.Visible)
			{
				return;
			}

			StripControl parent = _Parent;
			Control first = _First;
			Control second = _Second;

			// Centres the pointer on the splitter, for example Location.X 100, Thickness 6 and e.X
			// 4 give 101.
			Point moved = new Point(Location.X - _Thickness / 2 + e.X, Location.Y - Thickness / 2 + e.Y);

			Padding firstMargin = first.Margin;
			Size firstMax = parent.GetMaximumSpringSize(first);
			Size firstMin = parent.GetMinimumSpringSize(first);

			Padding secondMargin = second.Margin;
			Size secondMax = parent.GetMaximumSpringSize(second);
			Size secondMin = parent.GetMinimumSpringSize(second);

			// The two neighbours' spring shares are only redistributed between them, so their sum
			// stays constant and other panels are unaffected.
			float springTotal = parent.GetSpringPercentage(first) + parent.GetSpringPercentage(second);
			int offset = 0;
			float total = 0;
			int max = 0;
			int firstMaxSize = 0;
			int firstMinSize = 0;
			int secondMaxSize = 0;
			int secondMinSize = 0;
			if (parent.Orientation == Orientation.Horizontal)
			{
				// The offset is the would-be new size of the first control along the strip axis.
				offset = (moved.X - first.Location.X - firstMargin.Right);
				total = first.Width + second.Width;
				max = second.Right + secondMargin.Right;
				firstMaxSize = firstMax.Width;
				firstMinSize = firstMin.Width;
				secondMaxSize = secondMax.Width;
				secondMinSize = secondMin.Width;
			}
			else
			{
				offset = (moved.Y - first.Location.Y - firstMargin.Bottom);
				total = first.Height + second.Height;
				max = second.Bottom + secondMargin.Bottom;
				firstMaxSize = firstMax.Height;
				firstMinSize = firstMin.Height;
				secondMaxSize = secondMax.Height;
				secondMinSize = secondMin.Height;
			}

			// check bounds of first
			max -= _Thickness;
			// Keeps the upper bound from going negative when the second control sits close to the
			// start.
			max = Math.Max(max, 0);
			offset = Math.Min(offset, max);
			int secondSize = (int) total - offset;

			// check min/max of first and second
			int clampedFirstSize = offset;
			// A maximum of zero or less means no maximum; the minimum is always applied.
			if (firstMaxSize > 0)
			{
				clampedFirstSize = Math.Min(clampedFirstSize, firstMaxSize);
			}
			clampedFirstSize = Math.Max(clampedFirstSize, firstMinSize);

			int clampedSecondSize = secondSize;
			if (secondMaxSize > 0)
			{
				clampedSecondSize = Math.Min(clampedSecondSize, secondMaxSize);
			}
			clampedSecondSize = Math.Max(clampedSecondSize, secondMinSize);

			int firstSizeFromSecond = (int) total - clampedSecondSize;

			// If either neighbour's limits would be broken, the offset is snapped to a value that
			// satisfies them.
			if (offset != clampedFirstSize || offset != firstSizeFromSecond)
			{
				// When both limits disagree with the drag and with each other no size fits both,
				// so the move is dropped.
				if (clampedFirstSize != firstSizeFromSecond && offset != clampedFirstSize &&
					offset != firstSizeFromSecond)
				{
					return;
				}

				// clamp based on min/max of first or second
				else if (offset != clampedFirstSize)
				{
					offset = clampedFirstSize;
				}
				else if (offset != firstSizeFromSecond)
				{
					offset = firstSizeFromSecond;
				}
			}

			// For example offset 150 of total 300 with springTotal 0.6 gives 0.3 to each
			// neighbour.
			float firstPercentage = offset / (float) total;
			float firstFraction = firstPercentage * springTotal;
			float secondFraction = springTotal - firstFraction;

			// Layout is suspended so both spring changes are applied in a single pass; the parent
			// resumes last with a layout.
			parent.SuspendLayout();
			first.SuspendLayout();
			second.SuspendLayout();

			parent.SetSpringPercentage(first, firstFraction);
			parent.SetSpringPercentage(second, secondFraction);

			first.ResumeLayout(false);
			second.ResumeLayout(false);

			parent.ResumeLayout(true);

			base.OnMouseMove(e);
		}

		/// <summary>
		///   Applies the orientation changes.
		/// </summary>
		private void ApplyOrientationChanges()
		{
			StripControl stripControl = Parent as StripControl;
			if (stripControl == null)
			{
				return;
			}
			Orientation orientation = stripControl.Orientation;
			// The one-pixel border runs on the long sides only: top and bottom for a vertical
			// strip, left and right for a horizontal one.
			if (_BorderVisible)
			{
				if (orientation == Orientation.Vertical)
				{
					PaddingBorder = new Border(0, 1, 0, 1, Border.Color);
				}
				else
				{
					PaddingBorder = new Border(1, 0, 1, 0, Border.Color);
				}
			}
			else
			{
				PaddingBorder = new Border(0, 0, 0, 0, Border.Color);
			}
			if (orientation == Orientation.Vertical)
			{
				Height = _Thickness;
				stripControl.SetWidthSpring(this, true);
				stripControl.SetHeightSpring(this, false);
				Cursor = Cursors.HSplit;
			}
			else
			{
				Width = _Thickness;
				stripControl.SetWidthSpring(this, false);
				stripControl.SetHeightSpring(this, true);
				Cursor = Cursors.VSplit;
			}
		}

		/// <summary>
		///   Binds the splitter to the strip control.
		/// </summary>
		private void BindToControls()
		{
			// Old handlers are detached first so rebinding never leaves duplicate subscriptions.
			if (_Parent != null)
			{
				_Parent.OrientationChanged -= StripControl_OrientationChanged;
				_Parent.ControlAdded -= StripControl_ControlAdded;
				_Parent.ControlRemoved -= StripControl_ControlRemoved;
				_Parent.ControlChildIndexChanged -= StripControl_ControlChildIndexChanged;
			}
			_Parent = null;
			_First = null;
			_Second = null;
			StripControl stripControl = Parent as StripControl;
			if (stripControl == null)
			{
				return;
			}
			_Parent = stripControl;
			_Parent.OrientationChanged += StripControl_OrientationChanged;
			_Parent.ControlAdded += StripControl_ControlAdded;
			_Parent.ControlRemoved += StripControl_ControlRemoved;
			_Parent.ControlChildIndexChanged += StripControl_ControlChildIndexChanged;
			int index = _Parent.Controls.GetChildIndex(this);
			// A splitter at either end has no pair to divide and ends up hidden.
			if (index == 0 || index == (_Parent.Controls.Count - 1))
			{
				UpdateVisibleState();
				return;
			}
			for (int before = index - 1; before >= 0; before--)
			{
				Control control = _Parent.Controls[before];
				// Removing before adding keeps exactly one handler per control across repeated
				// rebinds.
				control.VisibleChanged -= Control_VisibleChanged;
				control.VisibleChanged += Control_VisibleChanged;
				// The backward search stops at another splitter, so a splitter never reaches past
				// a neighbouring splitter for its first control.
				if (control is SplitterControl)
				{
					break;
				}
				if (control.Visible)
				{
					_First = control;
					break;
				}
			}
			for (int after = index + 1; after < _Parent.Controls.Count; after++)
			{
				Control control = _Parent.Controls[after];
				control.VisibleChanged -= Control_VisibleChanged;
				control.VisibleChanged += Control_VisibleChanged;
				// The forward search skips splitters and hidden controls instead of stopping at
				// them.
				if (!(control is SplitterControl) && control.Visible)
				{
					_Second = control;
					break;
				}
			}
			UpdateVisibleState();
		}

		/// <summary>
		///   Updates the visible state of the splitter.
		/// </summary>
		private void UpdateVisibleState()
		{
			bool visible = false;
			if (this.Enabled && _First != null && _Second != null &&
				_First.Visible && _Second.Visible)
			{
				visible = true;
			}
			Visible = visible;
		}

		/// <summary>
		///   Handles the OrientationChanged event of the StripControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void StripControl_OrientationChanged(object sender, EventArgs e)
		{
			ApplyOrientationChanges();
		}

		/// <summary>
		///   Handles the ControlAdded event of the StripControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ControlEventArgs"/> instance containing the event data.</param>
		private void StripControl_ControlAdded(object sender, ControlEventArgs e)
		{
			BindToControls();
		}

		/// <summary>
		///   Handles the ControlRemoved event of the StripControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ControlEventArgs"/> instance containing the event data.</param>
		private void StripControl_ControlRemoved(object sender, ControlEventArgs e)
		{
			// Detached here because the removed control is no longer in the collection that
			// BindToControls walks.
			e.Control.VisibleChanged -= Control_VisibleChanged;
			BindToControls();
		}

		/// <summary>
		///   Handles the ControlChildIndexChanged event of the StripControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ControlEventArgs"/> instance containing the event data.</param>
		private void StripControl_ControlChildIndexChanged(object sender, ControlEventArgs e)
		{
			BindToControls();
		}

		/// <summary>
		///   Handles the VisibleChanged event of the Control control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void Control_VisibleChanged(object sender, EventArgs e)
		{
			// Any neighbour showing or hiding can change which controls the splitter pairs, so the
			// whole binding is rebuilt.
			BindToControls();
		}
	}
}
