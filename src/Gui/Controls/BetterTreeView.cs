/*
 * Extends TreeView with node activation, a delayed selection event and tracking of label editing.
 * Mouse clicks on a node's label or image select it and raise AfterSelectDelay at once. Other
 * selections, such as by keyboard, restart a one-shot timer, so AfterSelectDelay fires only after
 * AfterSelectDelayTime milliseconds with no further selection change. A flag set on Enter or
 * GotFocus while nothing is selected cancels the next BeforeSelect, so gaining focus does not pick
 * a node by itself. Clicking empty space clears the selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Controls;


namespace Cytera.Mesa.Gui.Controls
{
	public class BetterTreeView : TreeView
	{
		/// <summary>
		/// Chooses how NodeActivate is raised by the mouse: OneClick on mouse down over a label or
		/// image, Standard on message 0x203 in WndProc, KeyboardOnly by no mouse action; Enter
		/// raises it in every mode.
		/// </summary>
		public enum NodeActivation
		{
			OneClick,
			Standard,
			KeyboardOnly
		}

		#region Properties

		private bool _ReadOnly;
		/// <summary>
		/// Specifies that the tree is read-only or not.
		/// </summary>
		public bool ReadOnly
		{
			get { return _ReadOnly; }
			set
			{
				if (_ReadOnly != value)
				{
					_ReadOnly = value;
					OnReadOnlyChanged(EventArgs.Empty); 
				}
			}
		}
		public event EventHandler ReadOnlyChanged;

		private NodeActivation _Activation;

		public NodeActivation Activation
		{
			get { return _Activation; }
			set 
			{
				if (_Activation != value)
				{
					_Activation = value;
				}
			}
		}

		/// <summary>
		/// Holds the pending delay timer between StartAfterSelectDelayTimer and
		/// StopAfterSelectDelayTimer; null when no delayed event is pending.
		/// </summary>
		private Timer _AfterSelectDelayTimer;
		private int _AfterSelectDelayTime;
		/// <summary>
		/// Specifies a delay, in milliseconds, between the mouse selecting a node and
		/// the time when an event is fired to indicate the selection has happened.
		/// </summary>
		public int AfterSelectDelayTime
		{
			get { return _AfterSelectDelayTime; }
			set 
			{
				if (_AfterSelectDelayTime != value)
				{
					_AfterSelectDelayTime = value;
					OnAfterSelectDelayTimeChanged(EventArgs.Empty);
				}
			}
		}
		public event TreeViewEventHandler AfterSelectDelay;

		/// <summary>
		/// True between BeforeLabelEdit and AfterLabelEdit; ProcessCmdKey reads it so Return
		/// reaches the edit box instead of activating the node.
		/// </summary>
		private bool _LabelEditing;
		public bool LabelEditing
		{
			get	{ return _LabelEditing;	}
			set	{ _LabelEditing = value; }
		}

		#endregion


		#region Events

		public event EventHandler NodeActivate;
		public event EventHandler AfterSelectDelayTimeChanged;

		#endregion


		#region Construction

		/// <summary>
		/// Defaults: full-row selection, selection kept visible without focus, keyboard-only
		/// activation, a 500 ms selection delay and sorted nodes.
		/// </summary>
		public BetterTreeView()
		{
			FullRowSelect = true;
			HideSelection = false;
			Margin = Padding.Empty;
			BorderStyle = BorderStyle.None;
			Activation = NodeActivation.KeyboardOnly;
			AfterSelectDelayTime = 500;
			DoubleBuffered = true;
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			Sorted = true;
		}
		#endregion

		#region Event Raisers

		/// <summary>
		/// Set when focus arrives with no node selected; the next OnBeforeSelect consumes it and
		/// cancels that selection, and a label or image click clears it first so the user's own
		/// click still selects.
		/// </summary>
		private bool _SelectedNodeNullOnEnterOrGotFocus;

		/// <summary>
		/// The flag is set before the base call so BeforeLabelEdit handlers already see it; it is
		/// reset if a handler cancels the edit, because no AfterLabelEdit follows.
		/// </summary>
		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
		{
			LabelEditing = true;
			base.OnBeforeLabelEdit(e);
			if (e.CancelEdit)
			{
				LabelEditing = false;
			}
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnAfterLabelEdit(e);
			LabelEditing = false;
		}

		protected virtual void OnReadOnlyChanged(EventArgs e)
		{
			if (ReadOnlyChanged != null)
			{
				ReadOnlyChanged(this, e);
			}
		}

		protected virtual void OnNodeActivate(EventArgs e)
		{
			if (NodeActivate != null)
			{
				NodeActivate(this, e);
			}
		}

		/// <summary>
		/// Return raises NodeActivate and is marked handled, but only outside label editing; there
		/// base processing lets Return finish the edit.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (!LabelEditing)
			{
				Keys key = (keyData & Keys.KeyCode);
				if (key == Keys.Return)
				{
					this.OnNodeActivate(EventArgs.Empty);
					return true;
				}	
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Focus is taken first so the selection made here does not arrive ahead of the focus
		/// events that set the skip-selection flag.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			Point point = new Point(e.X, e.Y);
			TreeViewHitTestInfo hitTestInfo = this.HitTest(point);
			TreeNode node = hitTestInfo.Node;

			if (hitTestInfo.Location == TreeViewHitTestLocations.Label || hitTestInfo.Location == TreeViewHitTestLocations.Image)
			{
				_SelectedNodeNullOnEnterOrGotFocus = false;

				// Clicking the node that is already selected changes nothing natively, so a left
				// click replays BeforeSelect and, unless cancelled, AfterSelect as a mouse action,
				// which in turn raises AfterSelectDelay without waiting.
				if (node == this.SelectedNode)
				{
					if (e.Button == MouseButtons.Left)
					{
						TreeViewCancelEventArgs ea = new TreeViewCancelEventArgs(node, false, TreeViewAction.ByMouse);
						this.OnBeforeSelect(ea);
						if (! ea.Cancel)
						{
							this.OnAfterSelect(new TreeViewEventArgs(node, TreeViewAction.ByMouse));
						}
					}
				}
				else
				{
					// The assignment may be cancelled in BeforeSelect, so the comparison confirms
					// it took effect; any delay timer the resulting AfterSelect started is stopped
					// and the delayed event is raised now.
					this.SelectedNode = node;
					if (this.SelectedNode == node)
					{
						StopAfterSelectDelayTimer();
						OnAfterSelectDelay(new TreeViewEventArgs(node, TreeViewAction.ByMouse));
					}
				}

				// In OneClick mode the same mouse down also activates the node, whether or not it
				// was already selected.
				if (this.Activation == NodeActivation.OneClick)
				{
					OnNodeActivate(EventArgs.Empty);
				}
			}
			else if (node == null || hitTestInfo.Location == TreeViewHitTestLocations.RightOfLabel)
			{
				// Clicking blank space or right of a label clears the selection and raises
				// AfterSelect with a null node so listeners see the empty selection.
				if (SelectedNode != null)
				{
					SelectedNode = null;
					OnAfterSelect(new TreeViewEventArgs(null));
				}
			}


			base.OnMouseDown(e);
		}

		/// <summary>
		/// In OneClick mode the cursor becomes a hand over a label or image and the default cursor
		/// elsewhere.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.Activation != NodeActivation.OneClick)
			{
				base.OnMouseMove(e);
				return;
			}

			Point point = new Point(e.X, e.Y);
			TreeNode node = this.NodeAtPoint(point);
			if (node != null)
			{
				this.Cursor = Cursors.Hand;
			}
			else
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Drag coordinates are in screen space, so they are converted to client space before hit
		/// testing; hovering a label or image selects that node and hovering the plus/minus box
		/// expands it.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);

			Point point = new Point(drgevent.X, drgevent.Y);
			Point pointOnTreeView = this.PointToClient(point);
			TreeViewHitTestInfo hitTestInfo = this.HitTest(pointOnTreeView);
			TreeNode node = hitTestInfo.Node;
			if (node == null)
			{
				return;
			}
			TreeViewHitTestLocations locationOnNode = hitTestInfo.Location;

			if (locationOnNode == TreeViewHitTestLocations.Label ||
				locationOnNode == TreeViewHitTestLocations.Image)
			{
				SelectedNode = node;
			}
			else if (locationOnNode == TreeViewHitTestLocations.PlusMinus)
			{
				node.Expand();
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			if (SelectedNode == null)
			{
				_SelectedNodeNullOnEnterOrGotFocus = true;
			}

			base.OnEnter(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			if (SelectedNode == null)
			{
				_SelectedNodeNullOnEnterOrGotFocus = true;
			}
			
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Cancels only the first selection after the flag is set, then clears it, so later
		/// selections proceed.
		/// </summary>
		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			if (_SelectedNodeNullOnEnterOrGotFocus)
			{
				e.Cancel = true;
				_SelectedNodeNullOnEnterOrGotFocus = false;
			}

			base.OnBeforeSelect(e);
		}


		/// <summary>
		/// Mouse selections raise AfterSelectDelay immediately; any other action restarts the
		/// timer, so fast keyboard moves through, for example, five nodes produce one delayed event
		/// for the last.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);

			if (e.Action == TreeViewAction.ByMouse)
			{
				StopAfterSelectDelayTimer();
				OnAfterSelectDelay(e);
			}
			else
			{
				RestartAfterSelectDelayTimer();
			}
		}

		protected virtual void OnAfterSelectDelay(TreeViewEventArgs e)
		{
			if (AfterSelectDelay != null)
			{
				AfterSelectDelay(this, e);
			}
		}

		protected virtual void OnAfterSelectDelayTimeChanged(EventArgs e)
		{
			if (AfterSelectDelayTimeChanged != null)
			{
				AfterSelectDelayTimeChanged(this, e);
			}
		}

		/// <summary>
		/// Does nothing without AfterSelectDelay subscribers, so no timer is created when nobody
		/// listens.
		/// </summary>
		protected void RestartAfterSelectDelayTimer()
		{
			if (AfterSelectDelay == null)
			{
				return;
			}

			StopAfterSelectDelayTimer();
			StartAfterSelectDelayTimer();
		}

		/// <summary>
		/// A new timer is created on each start; Timer.Interval rejects values below 1, so
		/// AfterSelectDelayTime must be positive when a non-mouse selection arrives.
		/// </summary>
		protected void StartAfterSelectDelayTimer()
		{
			_AfterSelectDelayTimer = new Timer();
			_AfterSelectDelayTimer.Interval = this.AfterSelectDelayTime;
			_AfterSelectDelayTimer.Tick += new EventHandler(AfterSelectDelayTimer_Tick);
			_AfterSelectDelayTimer.Enabled = true;
		}

		/// <summary>
		/// Safe to call when no timer exists; it unhooks, stops and disposes the timer and clears
		/// the field so a restart builds a fresh one.
		/// </summary>
		protected void StopAfterSelectDelayTimer()
		{
			if (_AfterSelectDelayTimer != null)
			{
				_AfterSelectDelayTimer.Tick -= new EventHandler(AfterSelectDelayTimer_Tick);
				_AfterSelectDelayTimer.Enabled = false;
				_AfterSelectDelayTimer.Dispose();
				_AfterSelectDelayTimer = null;
			}
		}

		/// <summary>
		/// In Standard mode, message 0x203 over a label or image selects the node under the cursor
		/// and raises NodeActivate before base processing.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (Activation == NodeActivation.Standard)
			{
				if (m.Msg == 0x203)
				{
					Point point = this.PointToClient(System.Windows.Forms.Cursor.Position);
					TreeNode node = this.NodeAtPoint(point);
					if (node != null)
					{
						SelectedNode = node;
						OnNodeActivate(EventArgs.Empty);
						m.Result = IntPtr.Zero;
					}
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Returns a node only when the point hits its label or image, and null for indent,
		/// plus/minus, blank space or right of the label.
		/// </summary>
		protected virtual TreeNode NodeAtPoint(Point point)
		{
			TreeViewHitTestInfo hitTestInfo = this.HitTest(point);
			TreeNode node = hitTestInfo.Node;
			if (hitTestInfo.Location == TreeViewHitTestLocations.Label ||
				hitTestInfo.Location == TreeViewHitTestLocations.Image)
			{
				return node;
			}
			return null;
		}

		#endregion


		#region Cleanup

		/// <summary>
		/// Stops a pending delay timer so it cannot tick after the control is gone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					StopAfterSelectDelayTimer();
				}
			}
 			base.Dispose(disposing);
		}

		/// <summary>
		/// Stops first so the timer fires once, then reports the node selected at tick time rather
		/// than the one that started the timer.
		/// </summary>
		private void AfterSelectDelayTimer_Tick(object sender, EventArgs e)
		{
			StopAfterSelectDelayTimer();
			OnAfterSelectDelay(new TreeViewEventArgs(this.SelectedNode));
		}
 
		#endregion
	}
}
