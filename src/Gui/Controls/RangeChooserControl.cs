/*
 * Lays out two caller-supplied drop-down text choosers in a horizontal strip with a "to" label
 * between them, so a start and an end value of type T can be edited together. Each chooser's
 * DataChanged is relayed as StartChanged or EndChanged. Start, End and Range read and write the
 * choosers' Data, casting it to T. The strip takes ownership of both choosers and disposes them
 * with itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Data.Types;

namespace Cytera.Mesa.Gui.Controls
{
	[ToolboxItem(true)]
	public class RangeChooserControl<T> : StripControl
	{
		#region Constructor

		public RangeChooserControl(DropDownWindowTextControl startChooserControl, DropDownWindowTextControl endChooserControl)
		{
			// Children and springs are configured while layout is suspended, and
			// ResumeLayout(false) at the end re-enables layout without forcing an immediate pass.
			SuspendLayout();

			Orientation = Orientation.Horizontal;
			BackColor = SystemColors.Window;
			PaddingBorder = new Border(1, SystemColors.ControlDark);
			Size = new Size(322, 20);
			CanFocus = false;
			TabStop = false;

		#region StartChooserControl
			_StartChooserControl = startChooserControl;
			_StartChooserControl.PaddingBorder = Border.Empty;
			_StartChooserControl.ActionButtonControl.Margin = new Padding(1, -1, 1, -1);
			Controls.Add(_StartChooserControl);
			SetWidthSpring(_StartChooserControl, true);
			SetHeightSpring(_StartChooserControl, true);

			// Registration is protected virtual so a subclass can hook other chooser events. An
			// override that skips base stops StartChanged from being raised.
			RegisterWithStartChooserControl(_StartChooserControl);
		#endregion

		#region _ToLabelControl
			_ToLabelControl = new LabelControl("to");
			_ToLabelControl.Margin = new Padding(4, 2, 4, 2);
			VirtualControls.Add(_ToLabelControl);
			_ToLabelControl.HorizontalAlignment = HorizontalAlignment.Center;
			_ToLabelControl.AutoSize = true;
		#endregion

		#region _EndChooserControl
			_EndChooserControl = endChooserControl;
			_EndChooserControl.PaddingBorder = Border.Empty;
			Controls.Add(_EndChooserControl);
			SetWidthSpring(_EndChooserControl, true);
			SetHeightSpring(_EndChooserControl, true);

			RegisterWithEndChooserControl(_EndChooserControl);
		#endregion

			_ReadOnly = false;

			ResumeLayout(false);
		}

		#endregion

		#region Event Handling

		public event EventHandler StartChanged;

		public event EventHandler EndChanged;

		protected virtual void OnStartChanged(EventArgs e)
		{
			if (StartChanged != null)
				StartChanged(this, e);
		}

		protected virtual void OnEndChanged(EventArgs e)
		{
			if (EndChanged != null)
				EndChanged(this, e);
		}

		protected virtual void RegisterWithStartChooserControl(DropDownWindowTextControl chooserControl)
		{
			chooserControl.DataChanged += StartChooserControl_ValueChanged;
		}

		protected virtual void RegisterWithEndChooserControl(DropDownWindowTextControl chooserControl)
		{
			chooserControl.DataChanged += EndChooserControl_ValueChanged;
		}

		#region Concrete Event Handlers

		protected void StartChooserControl_ValueChanged(object sender, EventArgs e)
		{
			OnStartChanged(e);
		}

		protected void EndChooserControl_ValueChanged(object sender, EventArgs e)
		{
			OnEndChanged(e);
		}

		#endregion

		#endregion

		#region Member Fields

		DropDownWindowTextControl _StartChooserControl;
		DropDownWindowTextControl _EndChooserControl;
		LabelControl _ToLabelControl;
		bool _ReadOnly;

		#endregion

		#region Public Properties

		public DropDownWindowTextControl StartChooserControl
		{
			get { return _StartChooserControl; }
		}

		public DropDownWindowTextControl EndChooserControl
		{
			get { return _EndChooserControl; }
		}

		public virtual bool ReadOnly
		{
			get { return _ReadOnly; }
			set
			{
				// Both choosers are updated only when the flag actually changes.
				if (_ReadOnly != value)
				{
					_ReadOnly = value;
					StartChooserControl.ReadOnly = value;
					EndChooserControl.ReadOnly = value;
				}
			}
		}

		public T Start
		{
			get
			{
				// Unboxing to T means a null Data works for a nullable T such as DateTime?, but
				// throws for a non-nullable value type.
				return (T)GetChooserControlValue(StartChooserControl);
			}
			set
			{
				SetChooserControlValue(StartChooserControl, value);
			}
		}

		public T End
		{
			get
			{
				return (T)GetChooserControlValue(EndChooserControl);
			}
			set
			{
				SetChooserControlValue(EndChooserControl, value);
			}
		}

		public IRange<T> Range
		{
			get
			{
				// The range is null only when both ends are empty, so a single empty end yields a
				// Range with null at that end. If T is a non-nullable value type, these
				// comparisons are never true.
				if (Start == null && End == null)
					return null;

				return new Range<T>(Start, End);
			}
			set
			{
				// A null range clears both choosers to default(T), which is null for DateTime?.
				T start = default(T);
				T end = default(T);

				if (value != null)
				{
					start = value.Start;
					end = value.End;
				}

				Start = start;
				End = end;
			}
		}
		#endregion

		#region Public Methods

		public void ResetStart()
		{
			Start = default(T);
		}

		public void ResetEnd()
		{
			End = default(T);
		}

		#endregion

		#region Cleanup

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The choosers were handed in by the caller but are disposed here, so the caller
				// must not reuse them afterwards.
				if (_StartChooserControl != null)
				{
					_StartChooserControl.Dispose();
					_StartChooserControl = null;
				}

				if (_EndChooserControl != null)
				{
					_EndChooserControl.Dispose();
					_EndChooserControl = null;
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Flow Control

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			// Entering the strip hands focus to the start chooser, since the strip itself cannot
			// take focus, unless the end chooser is the one being entered.
			IContainerControl container = GetContainerControl();
			// The container's ActiveControl shows which child is taking focus, so tabbing backward
			// into the end chooser leaves focus there.
			Control active = container != null ? container.ActiveControl : null;
			if (!EndChooserControl.ContainsFocus
				&& (active == null || (active != EndChooserControl && !EndChooserControl.Contains(active))))
				StartChooserControl.Focus();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// The strip cannot hold focus itself, so any focus it receives goes to the start
			// chooser.
			StartChooserControl.Focus();
		}
		#endregion

		#region IDataReferenceControl Members

		protected virtual object GetChooserControlValue(DropDownWindowTextControl chooserControl)
		{
			return chooserControl.Data;
		}

		protected virtual void SetChooserControlValue(DropDownWindowTextControl chooserControl, object value)
		{
			// != on object compares references, so two separate boxes of the same DateTime count
			// as different and the value is assigned anyway.
			if (chooserControl.Data != value)
			{
				chooserControl.Data = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// RangeChooserControl for Dates
	/// </summary>
	public class DateTimeRangeChooserControl : RangeChooserControl<DateTime?>
	{
		/// <summary>
		/// Using DateTime? as T lets an empty chooser stand for a missing end, and both ends empty
		/// gives a null Range.
		/// </summary>
		public DateTimeRangeChooserControl(DropDownWindowTextControl startChooserControl, DropDownWindowTextControl endChooserControl)
			: base(startChooserControl, endChooserControl)
		{
		}
	}
}
