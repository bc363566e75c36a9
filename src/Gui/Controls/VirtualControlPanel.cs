/*
 * Hosts lightweight virtual controls beside real child controls. The panel paints them itself,
 * hit-tests mouse events against their bounds and forwards each event to the first visible,
 * enabled match; when there is no match, the base handler runs. The nested
 * VirtualControlCollection calls back into the panel on insert, remove and clear, and the Control
 * add and remove overrides do the same for real children. Together these keep AllControls, one
 * ordered list of both kinds, in step. Two fields track the control under the pointer and the
 * control that took mouse down. A single ToolTip is reassigned as the pointer moves between
 * virtual controls.
 */
namespace Cytera.Mesa.Gui.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections;
	using System.ComponentModel;
	
	[ProvideProperty("ToolTip", typeof(Control))]
	public class VirtualControlPanel : BorderedPanel, IExtenderProvider
	{
		// fields
		private ToolTip _ToolTip;
		/// <summary>
		/// Owns the ToolTip, so disposing this container in Dispose also releases the tooltip.
		/// </summary>
		private IContainer _Components;
		private VirtualControlCollection _VirtualControls;
		/// <summary>
		/// Virtual control currently under the pointer, used to send enter and leave notifications
		/// as it changes; null when there is none.
		/// </summary>
		private VirtualControl _MouseMoveTargetedVirtualControl;
		/// <summary>
		/// Virtual control that accepted the last mouse down, so the next mouse up goes to it even
		/// if the pointer has moved off it.
		/// </summary>
		private VirtualControl _MouseDownTargetedVirtualControl;
		/// <summary>
		/// Holds real Controls and VirtualControls in one ordered list; GetChildIndex and
		/// SetChildIndex work on this order.
		/// </summary>
		private MixedControlCollection _AllControls;
		
		// constructor
		public VirtualControlPanel()
		{
			_VirtualControls = this.CreateVirtualControlCollection();
			_AllControls = this.CreateAllControlsList();
			
			_Components = new Container();
			_ToolTip = new ToolTip(_Components);
			// Using ReshowDelay as InitialDelay makes the first tooltip appear as fast as a
			// reshow. ShowAlways lets tooltips show even when the form is not active.
			_ToolTip.InitialDelay = _ToolTip.ReshowDelay;
			_ToolTip.ShowAlways = true;
		}
		
		// properties
		public VirtualControlCollection VirtualControls
		{
			get { return _VirtualControls; }
		}
		
		protected ToolTip ToolTip
		{
			get { return _ToolTip; }
		}
		
		internal MixedControlCollection AllControls
		{
			get { return _AllControls; }
		}
		
		// events
		public event VirtualControlEventHandler VirtualControlAdded;
		public event VirtualControlEventHandler VirtualControlRemoved;
		public event VirtualControlEventHandler VirtualControlChildIndexChanged;
		public event ControlEventHandler ControlChildIndexChanged;
		
		// methods
		bool IExtenderProvider.CanExtend(object target)
		{
			// Only Controls whose Parent is this panel get extender properties such as ToolTip;
			// virtual controls and other objects are refused.
			Control c = target as Control;
			
			return (c != null && this.CanProvideProperty(c));
		}

		[DefaultValue("")]
		[Category("Appearance")]
		[Description("The item's ToolTip text.")]
		public string GetToolTip(object item)
		{
			// Real controls keep their text in the shared ToolTip component, and virtual controls
			// keep it in their own ToolTipText. Any other item yields null.
			if (item == null) { return null; }
			if (item is Control) { return _ToolTip.GetToolTip((Control)item); }
			if (item is VirtualControl) { return ((VirtualControl)item).ToolTipText; }
			return null;
		}
		
		public void SetToolTip(object item, string value)
		{
			// Null and unsupported items are ignored without error.
			if (item == null) { return; }
			if (item is Control) { _ToolTip.SetToolTip((Control)item, value); return; }
			if (item is VirtualControl) { ((VirtualControl)item).ToolTipText = value; return; }
		}
		
		public int GetChildIndex(object control)
		{
			return this.AllControls.GetChildIndex(control);
		}
		
		public void SetChildIndex(object control, int newIndex)
		{
			// AllControls is updated first. The WinForms z-order is changed only when there are no
			// virtual controls, because AllControls then holds only real controls; otherwise only
			// AllControls reflects the new index.
			this.AllControls.SetChildIndex(control, newIndex);
			
			if (control is Control)
			{
				if (this.VirtualControls.Count == 0)
				{
					this.Controls.SetChildIndex((Control)control, newIndex);
				}
				
				// An object that is neither kind is still moved in AllControls but raises no
				// event.
				this.OnControlChildIndexChanged(new ControlEventArgs((Control)control));
			}
			else if (control is VirtualControl)
			{
				this.OnVirtualControlChildIndexChanged(new VirtualControlEventArgs((VirtualControl)control, newIndex));
			}
		}
		
		protected virtual VirtualControlCollection CreateVirtualControlCollection()
		{
			return new VirtualControlCollection(this);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			// Painting is skipped before the handle exists or while the panel is hidden, and this
			// also skips the base painting.
			if (!this.IsHandleCreated || !this.Visible) { return; }
			
			Graphics graphics = e.Graphics;
			
			if (this.VirtualControls.Count > 0)
			{
				// One brush and one pen are reused for every virtual control; the brush is
				// recoloured per control, and both are disposed after the loop.
				SolidBrush brush = new SolidBrush(this.BackColor);
				Pen pen = new Pen(this.Border.Color);
				Rectangle bounds;
				
				// Controls paint in collection order, so later ones draw over earlier ones where
				// their bounds overlap; each paints its background, then foreground, then border.
				foreach (VirtualControl virtualControl in this.VirtualControls)
				{
					if (!virtualControl.Visible) { continue; }
					bounds = virtualControl.Bounds;
					
					brush.Color = virtualControl.BackColor;
					virtualControl.PaintBackground(graphics, brush, bounds);
					virtualControl.PaintForeground(graphics, bounds);
					virtualControl.PaintBorder(graphics, pen, bounds);
				}
				
				brush.Dispose();
				pen.Dispose();
			}
			
			// The base call runs last, so Paint handlers draw on top of the virtual controls.
			base.OnPaint(e);
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Mouse input is ignored while the panel is disposing or after it is disposed.
			if (this.Disposing || this.IsDisposed) { return; }
			
			// The first visible, enabled control that accepts mouse down and contains the point
			// takes the event. The base handler, and with it the MouseDown event, runs only when
			// no control does.
			foreach (VirtualControl virtualControl in this.VirtualControls)
			{
				if (virtualControl.Visible && virtualControl.Enabled && virtualControl.AcceptMouseDown && this.IsVirtualControlMouseEventTarget(virtualControl, e))
				{
					virtualControl.DoMouseDown(e);
					_MouseDownTargetedVirtualControl = virtualControl;
					return;
				}
			}
			
			base.OnMouseDown(e);
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.Disposing || this.IsDisposed) { return; }
			
			// Mouse up goes to the mouse-down target wherever the pointer now is. If that target
			// has since become hidden or disabled, or refuses mouse up, the event falls through to
			// the base handler. The target is cleared in both cases.
			if ( _MouseDownTargetedVirtualControl != null &&
				_MouseDownTargetedVirtualControl.Visible &&
				_MouseDownTargetedVirtualControl.Enabled &&
				_MouseDownTargetedVirtualControl.AcceptMouseUp)
			{
				_MouseDownTargetedVirtualControl.DoMouseUp(e);
				_MouseDownTargetedVirtualControl = null;
				return;
			}
			
			_MouseDownTargetedVirtualControl = null;
			base.OnMouseUp(e);
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.Disposing || this.IsDisposed) { return; }
			
			bool handledByVirtualControl = false;
			bool targetFound = false;
			
			// Finds the first visible, enabled control under the pointer. When it differs from the
			// previous target, the old one gets leave (if it accepts it) before the new one gets
			// enter; moving within the same control sends neither.
			foreach (VirtualControl virtualControl in this.VirtualControls)
			{
				if (virtualControl.Visible && virtualControl.Enabled && this.IsVirtualControlMouseEventTarget(virtualControl, e))
				{
					if (_MouseMoveTargetedVirtualControl != null)
					{
						if (_MouseMoveTargetedVirtualControl != virtualControl)
						{
							if (_MouseMoveTargetedVirtualControl.AcceptMouseLeave)
							{
								_MouseMoveTargetedVirtualControl.DoMouseLeave(e);
							}
							
							_MouseMoveTargetedVirtualControl = virtualControl;
							
							if (_MouseMoveTargetedVirtualControl.AcceptMouseEnter)
							{
								_MouseMoveTargetedVirtualControl.DoMouseEnter(e);
							}
						}
					}
					else
					{
						_MouseMoveTargetedVirtualControl = virtualControl;
						if (_MouseMoveTargetedVirtualControl.AcceptMouseEnter)
						{
							_MouseMoveTargetedVirtualControl.DoMouseEnter(e);
						}
					}
					
					_MouseMoveTargetedVirtualControl = virtualControl;
					targetFound = true;
					
					// Only a control that accepts mouse move suppresses the base handler; when the
					// control under the pointer does not accept it, the panel still raises
					// MouseMove.
					if (virtualControl.AcceptMouseMove)
					{
						virtualControl.DoMouseMove(e);
						handledByVirtualControl = true;
					}
					break;
				}
			}
			
			// The pointer has left every virtual control but is still over the panel, so the last
			// target gets its leave and tracking is cleared.
			if (!targetFound && _MouseMoveTargetedVirtualControl != null)
			{
				if (_MouseMoveTargetedVirtualControl.AcceptMouseLeave)
				{
					_MouseMoveTargetedVirtualControl.DoMouseLeave(e);
				}
				_MouseMoveTargetedVirtualControl = null;
			}
			
			// The tooltip is updated on every move, whether or not a virtual control handled it.
			this.ShowToolTip(e);
			
			if (!handledByVirtualControl) { base.OnMouseMove(e); }
		}
		
		protected override void OnMouseHover(EventArgs e)
		{
			if (this.Disposing || this.IsDisposed) { return; }
			
			foreach (VirtualControl virtualControl in this.VirtualControls)
			{
				// Hover, click and double click carry no coordinates, so the hit test uses the
				// current cursor position converted to client coordinates.
				if (virtualControl.Visible && virtualControl.Enabled && virtualControl.AcceptMouseHover && this.IsVirtualControlMouseEventTarget(virtualControl))
				{
					virtualControl.DoMouseHover(e);
					return;
				}
			}
			
			base.OnMouseHover(e);
		}
		
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (this.Disposing || this.IsDisposed) { return; }
			
			foreach (VirtualControl virtualControl in this.VirtualControls)
			{
				// The wheel event carries coordinates, so the hit test uses the event's own point.
				if (virtualControl.Visible && virtualControl.Enabled && virtualControl.AcceptMouseWheel && this.IsVirtualControlMouseEventTarget(virtualControl, e))
				{
					virtualControl.DoMouseWheel(e);
					return;
				}
			}
			
			base.OnMouseWheel(e);
		}
		
		protected override void OnClick(EventArgs e)
		{
			if (this.Disposing || this.IsDisposed) { return; }
			
			foreach (VirtualControl virtualControl in this.VirtualControls)
			{
				if (virtualControl.Visible && virtualControl.Enabled && virtualControl.AcceptClick && this.IsVirtualControlMouseEventTarget(virtualControl))
				{
					virtualControl.DoClick(e);
					return;
				}
			}
			
			base.OnClick(e);
		}
		
		protected override void OnDoubleClick(EventArgs e)
		{
			if (this.Disposing || this.IsDisposed) { return; }
			
			foreach (VirtualControl virtualControl in this.VirtualControls)
			{
				if (virtualControl.Visible && virtualControl.Enabled && virtualControl.AcceptDoubleClick && this.IsVirtualControlMouseEventTarget(virtualControl))
				{
					virtualControl.DoDoubleClick(e);
					return;
				}
			}
			
			base.OnDoubleClick(e);
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving the panel also leaves any tracked virtual control, since OnMouseMove will no
			// longer see the pointer to do it.
			if (_MouseMoveTargetedVirtualControl != null)
			{
				if (_MouseMoveTargetedVirtualControl.AcceptMouseLeave)
				{
					_MouseMoveTargetedVirtualControl.DoMouseLeave(e);
				}
				
				_MouseMoveTargetedVirtualControl = null;
			}
			
			base.OnMouseLeave(e);
		}
		
		protected override void OnControlAdded(ControlEventArgs e)
		{
			// Real children are appended to AllControls as they join Controls, so their initial
			// mixed order is the order in which they were added.
			base.OnControlAdded(e);
			this.AllControls.Add(e.Control);
		}
		
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			this.AllControls.Remove(e.Control);
		}
		
		protected virtual void OnVirtualControlAdded(VirtualControlEventArgs e)
		{
			VirtualControl virtualControl = e.VirtualControl;
			// Adding to VirtualControls parents the control to this panel, appends it to
			// AllControls, and relayouts and repaints synchronously before raising
			// VirtualControlAdded.
			virtualControl.Parent = this;
			this.AllControls.Add(virtualControl);
			
			this.PerformLayout();
			this.Refresh();
			
			if (this.VirtualControlAdded != null)
			{
				this.VirtualControlAdded(this, e);
			}
		}
		
		protected virtual void OnVirtualControlRemoved(VirtualControlEventArgs e)
		{
			VirtualControl virtualControl = e.VirtualControl;
			// Parent is cleared only if it still points here, so a control already moved to
			// another panel keeps its new parent.
			if (virtualControl.Parent == this) { virtualControl.Parent = null; }
			this.AllControls.Remove(virtualControl);
			
			this.PerformLayout();
			this.Refresh();
			
			if (this.VirtualControlRemoved != null)
			{
				this.VirtualControlRemoved(this, e);
			}
		}
		
		protected virtual void OnVirtualControlsCleared(EventArgs e)
		{
			// CollectionBase.Clear fires no per-item removal, so the cleared virtual controls are
			// taken out of AllControls here. A snapshot array is used because AllControls changes
			// during the loop. No event is raised.
			VirtualControl[] virtualControls = this.AllControls.GetVirtualControls();
			foreach (VirtualControl virtualControl in virtualControls) { this.AllControls.Remove(virtualControl); }
			
			this.PerformLayout();
		}
		
		protected virtual void OnVirtualControlChildIndexChanged(VirtualControlEventArgs e)
		{
			if (this.VirtualControlChildIndexChanged != null) { this.VirtualControlChildIndexChanged(this, e); }
		}
		
		protected virtual void OnControlChildIndexChanged(ControlEventArgs e)
		{
			if (this.ControlChildIndexChanged != null) { this.ControlChildIndexChanged(this, e); }
		}
		
		protected virtual void SetVirtualControlsEnabledState(bool enabled)
		{
			// Only virtual controls are affected; real child controls keep their Enabled state.
			foreach(VirtualControl virtualControl in this.VirtualControls) { virtualControl.Enabled = enabled; }
		}
		
		protected virtual bool IsVirtualControlMouseEventTarget(VirtualControl virtualControl)
		{
			// Control.MousePosition is in screen coordinates; PointToClient converts it so it can
			// be compared with virtual control bounds.
			Point mousePosition = Control.MousePosition;
			mousePosition = this.PointToClient(mousePosition);
			return this.IsPointInVirtualControl(virtualControl, mousePosition.X, mousePosition.Y);
		}
		
		protected virtual bool IsVirtualControlMouseEventTarget(VirtualControl virtualControl, MouseEventArgs e)
		{
			return this.IsPointInVirtualControl(virtualControl, e.X, e.Y);
		}
		
		protected virtual bool IsPointInVirtualControl(VirtualControl virtualControl, int x, int y)
		{
			// Left and top edges are inclusive and right and bottom edges exclusive. For example,
			// a control at (10, 5) sized 20 by 8 contains x from 10 to 29 and y from 5 to 12.
			return  ( x >= virtualControl.Location.X &&
					x < virtualControl.Location.X + virtualControl.Width &&
					y >= (virtualControl.Location.Y) &&
					y < virtualControl.Location.Y + virtualControl.Height);
		}
		
		protected virtual bool CanProvideProperty(Control control)
		{
			return (control.Parent == this);
		}
		
		protected virtual void ShowToolTip(MouseEventArgs e)
		{
			// These defaults describe no tooltip: null text and title, no icon, not a balloon, and
			// a 1000 ms delay.
			string virtualControlText = null;
			string virtualControlTitle = null;
			ToolTipIcon virtualControlIcon = ToolTipIcon.None;
			bool virtualControlIsBalloon = false;
			int virtualControlDelay = 1000;
			
			foreach (VirtualControl virtualControl in this.VirtualControls)
			{
				// The first visible control under the pointer supplies the text, and its enabled
				// state is not checked here. Without ToolTipData only the text is taken, and the
				// other settings keep their defaults.
				if (virtualControl.Visible && this.IsVirtualControlMouseEventTarget(virtualControl, e))
				{
					virtualControlText = virtualControl.ToolTipText;
					ToolTipData toolTipData = virtualControl.ToolTipData;
					
					if (toolTipData == null) { break; }
					
					virtualControlTitle = toolTipData.Title;
					virtualControlIcon = toolTipData.Icon;
					virtualControlIsBalloon = toolTipData.IsBalloon;
					virtualControlDelay = toolTipData.Delay;
					
					break;
				}
			}
			
			string controlText = this.ToolTip.GetToolTip(this);
			string controlTitle = this.ToolTip.ToolTipTitle;
			
			// The ToolTip is reconfigured only when the text or title differs from what is set,
			// with null and empty treated as equal. Moving within one control, or across empty
			// panel area, therefore leaves the current tooltip untouched. The text is set on the
			// panel itself, so one tooltip serves every virtual control.
			if ((virtualControlText ?? "") != (controlText ?? "") || (virtualControlTitle ?? "") != (controlTitle ?? ""))
			{
				this.ToolTip.IsBalloon = false;
				this.ToolTip.ToolTipTitle = virtualControlTitle;
				this.ToolTip.ToolTipIcon = virtualControlIcon;
				this.ToolTip.SetToolTip(this, virtualControlText);
				this.ToolTip.IsBalloon = virtualControlIsBalloon;
				this.ToolTip.InitialDelay = virtualControlDelay;
				this.ToolTip.ReshowDelay = virtualControlDelay;
				this.ToolTip.Active = true;
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					// Disposing the container releases the ToolTip, and the field is nulled so a
					// later pass skips it. Each virtual control is disposed but stays in
					// VirtualControls.
					if (_Components != null)
					{
						_Components.Dispose();
						_Components = null;
					}
					
					foreach (VirtualControl virtualControl in this.VirtualControls)
					{
						virtualControl.Dispose();
					}
				}
			}
			base.Dispose(disposing);
		}
		
		internal virtual MixedControlCollection CreateAllControlsList()
		{
			return new MixedControlCollection();
		}
		
		/// <summary>
		/// Typed list of virtual controls whose CollectionBase hooks notify the owning panel after
		/// each insert, remove or clear; those notifications keep parenting and AllControls in
		/// step.
		/// </summary>
		public class VirtualControlCollection : CollectionBase
		{
			private VirtualControlPanel _Container;
			
			public VirtualControlCollection(VirtualControlPanel container)
			{
				_Container = container;
			}
			
			public VirtualControl Add(VirtualControl virtualControl)
			{
				this.List.Add(virtualControl);
				return virtualControl;
			}
			
			public void Remove(VirtualControl virtualControl)
			{
				this.List.Remove(virtualControl);
			}
			
			public bool Contains(VirtualControl virtualControl)
			{
				return this.List.Contains(virtualControl);
			}
			
			public VirtualControl this[int i]
			{
				get { return (VirtualControl)this.List[i]; }
			}
			
			public VirtualControl this[string name]
			{
				get
				{
					// Returns the first control whose Name matches exactly, compared
					// case-sensitively; a null name or no match gives null.
					if (name == null) { return null; }
					
					string virtualControlName;
					foreach (VirtualControl virtualControl in this.List)
					{
						virtualControlName = virtualControl.Name;
						if (virtualControlName != null && virtualControlName.Equals(name)) { return virtualControl; }
					}
					
					return null;
				}
			}
			
			public VirtualControl FindByTag(object tag)
			{
				if (tag == null) { return null; }
				
				// Equals is called on the argument, so a control whose Tag is null never matches;
				// FindById below works the same way for Id.
				foreach (VirtualControl virtualControl in this.List) { if (tag.Equals(virtualControl.Tag)) { return virtualControl; } }
				
				return null;
			}
			
			public VirtualControl FindById(object id)
			{
				if (id == null) { return null; }
				
				foreach (VirtualControl virtualControl in this.List) { if (id.Equals(virtualControl.Id)) { return virtualControl; } }
				
				return null;
			}
			
			public VirtualControl[] GetValues()
			{
				// The copy is a separate array, so callers can iterate it while the collection
				// changes.
				VirtualControl[] values = new VirtualControl[this.List.Count];
				this.List.CopyTo(values, 0);
				return values;
			}
			
			protected override void OnInsertComplete(int index, object value)
			{
				base.OnInsertComplete(index, value);
				// The index is the position in VirtualControls and is passed on to handlers; the
				// panel appends to AllControls regardless of it.
				_Container.OnVirtualControlAdded(new VirtualControlEventArgs((VirtualControl)value, index));
			}
			
			protected override void OnRemoveComplete(int index, object value)
			{
				base.OnRemoveComplete(index, value);
				_Container.OnVirtualControlRemoved(new VirtualControlEventArgs((VirtualControl)value, index));
			}
			
			protected override void OnClearComplete()
			{
				base.OnClearComplete();
				_Container.OnVirtualControlsCleared(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Ordered list of real and virtual controls with no change hooks of its own; it only
		/// records order and does not parent or lay out anything.
		/// </summary>
		internal class MixedControlCollection : CollectionBase
		{
			public MixedControlCollection()
			{
			}
			
			public object Add(object control)
			{
				this.List.Add(control);
				return control;
			}
			
			public void Remove(object control)
			{
				this.List.Remove(control);
			}
			
			public bool Contains(object control)
			{
				return this.List.Contains(control);
			}
			
			public object this[int i]
			{
				get { return this.List[i]; }
			}
			
			public object[] GetValues()
			{
				object[] values = new object[this.List.Count];
				this.List.CopyTo(values, 0);
				return values;
			}
			
			/// <summary>
			/// Filters by runtime type and keeps relative order; GetVirtualControls below does the
			/// same for virtual controls.
			/// </summary>
			public Control[] GetControls()
			{
				ArrayList list = new ArrayList(this.List.Count);
				
				Control control;
				foreach (object item in this.List)
				{
					control = item as Control;
					if (control != null) { list.Add(control); }
				}
				
				Control[] controls = new Control[list.Count];
				list.CopyTo(controls);
				return controls;
			}
			
			public VirtualControl[] GetVirtualControls()
			{
				ArrayList list = new ArrayList(this.List.Count);
				
				VirtualControl control;
				foreach (object item in this.List)
				{
					control = item as VirtualControl;
					if (control != null) { list.Add(control); }
				}
				
				VirtualControl[] controls = new VirtualControl[list.Count];
				list.CopyTo(controls);
				return controls;
			}
			
			public int GetChildIndex(object control)
			{
				// Returns -1 when the object is not in the list.
				return this.List.IndexOf(control);
			}
			
			public void SetChildIndex(object control, int newIndex)
			{
				// Removes the item through InnerList, then inserts it at newIndex; an object not
				// already present is simply inserted. newIndex counts positions after removal, so
				// moving b to 3 in [a,b,c,d] gives [a,c,d,b]. An index greater than the remaining
				// count throws.
				this.InnerList.Remove(control);
				this.List.Insert(newIndex, control);
			}
		}
	}
}
