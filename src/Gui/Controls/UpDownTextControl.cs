/*
 * Adds a vertical pair of arrow buttons to a text control and raises Up or Down events when they
 * are pressed or when the Up and Down arrow keys are typed. Holding a button fires one event at
 * once and then repeats it from a timer whose interval shrinks as the hold goes on. The held
 * direction lives in two flags, while the timer and its tick count are replaced on each start and
 * released on each stop. Leaving a held button pauses the repeat, and re-entering resumes it while
 * its flag is still set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Controls
{
	public class UpDownTextControl : TextControl
	{
		/// <summary>
		/// Loaded once in the static constructor and shared by every instance.
		/// </summary>
		private static Image UpButtonImage;
		private static Image DownButtonImage;

		static UpDownTextControl()
		{
			UpButtonImage = ImageUtils.LoadImageResourceWithColorReplacement(typeof(UpDownTextControl),
				"Resources.Images.UpDownTextControl.ArrowUp.png",
				SystemColors.ControlDark, SystemColors.Window);

			DownButtonImage = ImageUtils.LoadImageResourceWithColorReplacement(typeof(UpDownTextControl),
				"Resources.Images.UpDownTextControl.ArrowDown.png",
				SystemColors.ControlDark, SystemColors.Window);
		}

		private StripControl _ButtonStripControl;
		private ButtonControl _UpButton;
		private ButtonControl _DownButton;
		//---- up/down timer ----
		private Timer _AdjustingTimer;
		private bool _AdjustingUp;
		private bool _AdjustingDown;
		private int _AdjustTicks;

		public UpDownTextControl()
		{
			SuspendLayout();

			_ButtonStripControl = new StripControl();
			_ButtonStripControl.Orientation = Orientation.Vertical;
			Controls.Add(_ButtonStripControl);
			// The strip stretches to the control's height; OnLayout then sets its width to that
			// height.
			SetHeightSpring(_ButtonStripControl, true);

			_UpButton = new ButtonControl(UpButtonImage);
			_UpButton.DrawImageShadowWhenActive = false;
			_ButtonStripControl.VirtualControls.Add(_UpButton);
			_ButtonStripControl.SetWidthSpring(_UpButton, true);
			_ButtonStripControl.SetHeightSpring(_UpButton, true);
			// Press and release start and stop the repeat; enter and leave pause and resume it
			// while the button stays held.
			_UpButton.MouseDown += new MouseEventHandler(UpButton_MouseDown);
			_UpButton.MouseUp += new MouseEventHandler(UpButton_MouseUp);
			_UpButton.MouseEnter += new EventHandler(UpButton_MouseEnter);
			_UpButton.MouseLeave += new EventHandler(UpButton_MouseLeave);

			_DownButton = new ButtonControl(DownButtonImage);
			_DownButton.DrawImageShadowWhenActive = false;
			_ButtonStripControl.VirtualControls.Add(_DownButton);
			_ButtonStripControl.SetWidthSpring(_DownButton, true);
			_ButtonStripControl.SetHeightSpring(_DownButton, true);
			_DownButton.MouseDown += new MouseEventHandler(DownButton_MouseDown);
			_DownButton.MouseUp += new MouseEventHandler(DownButton_MouseUp);
			_DownButton.MouseEnter += new EventHandler(DownButton_MouseEnter);
			_DownButton.MouseLeave += new EventHandler(DownButton_MouseLeave);

			ResumeLayout(false);
		}

		protected ButtonControl UpButton
		{
			get
			{
				return _UpButton;
			}
		}

		protected ButtonControl DownButton
		{
			get
			{
				return _DownButton;
			}
		}

		#region Events

		public event EventHandler Up;
		public event EventHandler Down;

		#endregion

		#region Up and Down Timer

		protected virtual void StartAdjusting()
		{
			// Fires one step at once, then drops any running timer so a restart never leaves two
			// timers ticking; the first repeat comes 200 ms later.
			Adjust();
			StopAdjusting();

			_AdjustTicks = 0;
			_AdjustingTimer = new Timer();
			_AdjustingTimer.Interval = 200;
			_AdjustingTimer.Tick += new EventHandler(AdjustingTimer_Tick);
			_AdjustingTimer.Enabled = true;
		}

		protected virtual void StopAdjusting()
		{
			if (_AdjustingTimer != null)
			{
				_AdjustingTimer.Tick -= new EventHandler(AdjustingTimer_Tick);
				_AdjustingTimer.Enabled = false;
				_AdjustingTimer.Dispose();
				_AdjustingTimer = null;
			}
			_AdjustTicks = 0;
		}

		private void AdjustingTimer_Tick(object sender, EventArgs eventArgs)
		{
			Adjust();
			// The count before the increment picks the new interval: after tick 3, the fourth, it
			// drops to 80 ms, after tick 8 to 60, 12 to 40, 30 to 20, 50 to 10, 80 to 5 and 100 to
			// 2, where it stays.
			switch (_AdjustTicks)
			{
				case 3:
					_AdjustingTimer.Interval = 80;
					break;
				case 8:
					_AdjustingTimer.Interval = 60;
					break;
				case 12:
					_AdjustingTimer.Interval = 40;
					break;
				case 30:
					_AdjustingTimer.Interval = 20;
					break;
				case 50:
					_AdjustingTimer.Interval = 10;
					break;
				case 80:
					_AdjustingTimer.Interval = 5;
					break;
				case 100:
					_AdjustingTimer.Interval = 2;
					break;
			}
			_AdjustTicks++;
		}

		protected virtual void Adjust()
		{
			// Up wins when both flags are set; a button found disabled during a hold clears its
			// flag and stops the timer, ending the repeat.
			if (_AdjustingUp)
			{
				if (UpButton.Enabled)
				{
					OnUp(EventArgs.Empty);
				}
				else
				{
					_AdjustingUp = false;
					StopAdjusting();
				}
			}
			else if (_AdjustingDown)
			{
				if (DownButton.Enabled)
				{
					OnDown(EventArgs.Empty);
				}
				else
				{
					_AdjustingDown = false;
					StopAdjusting();
				}
			}
		}

		#endregion

		protected virtual void OnUp(EventArgs e)
		{
			if (Up != null)
			{
				Up(this, e);
			}
		}

		protected virtual void OnDown(EventArgs e)
		{
			if (Down != null)
			{
				Down(this, e);
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			if (_ButtonStripControl != null)
			{
				// Keeps the strip square, e.g. a control 22 pixels high gets a strip 22 pixels
				// wide; the null check covers calls made before the constructor has created the
				// strip.
				_ButtonStripControl.Width = _ButtonStripControl.Height;
			}
		}

		protected override void OnBorderChanged(EventArgs e)
		{
			base.OnBorderChanged(e);

			if (_ButtonStripControl != null)
			{
				// Rebuilt on every border change with one-pixel sides on three edges and zero on
				// the fourth, in the control border's color.
				_ButtonStripControl.PaddingBorder = new Border(0, 1, 1, 1, Border.Color);
			}
		}

		protected override bool TextBoxWndProc(ref Message m)
		{
			// Read-only or disabled controls pass every message to the base unchanged, so arrow
			// keys raise no events then.
			if (ReadOnly || !Enabled)
			{
				return base.TextBoxWndProc(ref m);
			}

			// up/down key translation
			switch ((Win32.WM)m.Msg)
			{
				// WM_KEYFIRST has the same value as WM_KEYDOWN, so this sees key-down messages
				// whose WParam holds the virtual key; Up and Down arrows raise one event and
				// return true without calling the base, other keys fall through.
				case Win32.WM.WM_KEYFIRST:
					Keys keyData = (Keys)m.WParam.ToInt32();
					if (keyData == Keys.Up)
					{
						OnUp(EventArgs.Empty);
						return true;
					}
					if (keyData == Keys.Down)
					{
						OnDown(EventArgs.Empty);
						return true;
					}
					break;
			}

			return base.TextBoxWndProc(ref m);
		}

		private void UpButton_MouseDown(object sender, MouseEventArgs e)
		{
			// Focus moves to the inner text box before the repeat starts.
			InnerTextBox.Focus();
			_AdjustingUp = true;
			StartAdjusting();
		}

		private void UpButton_MouseUp(object sender, MouseEventArgs e)
		{
			// Clearing the flag on release stops a later MouseEnter from resuming.
			_AdjustingUp = false;
			StopAdjusting();
		}

		private void UpButton_MouseEnter(object sender, EventArgs e)
		{
			if (_AdjustingUp)
			{
				// Resumes only while the button is still held, restarting the acceleration from
				// 200 ms.
				StartAdjusting();
			}
		}

		private void UpButton_MouseLeave(object sender, EventArgs e)
		{
			// Stops the timer but keeps the flag, so MouseEnter can resume.
			StopAdjusting();
		}

		private void DownButton_MouseDown(object sender, MouseEventArgs e)
		{
			InnerTextBox.Focus();
			_AdjustingDown = true;
			StartAdjusting();
		}

		private void DownButton_MouseUp(object sender, MouseEventArgs e)
		{
			_AdjustingDown = false;
			StopAdjusting();
		}

		private void DownButton_MouseEnter(object sender, EventArgs e)
		{
			if (_AdjustingDown)
			{
				StartAdjusting();
			}
		}

		private void DownButton_MouseLeave(object sender, EventArgs e)
		{
			StopAdjusting();
		}
	}
}
