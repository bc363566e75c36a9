/*
 * A single, lazily created instance listens through ApplicationMessageFilter for key-down and
 * system-key-down messages. For each one it raises KeyDown with the pressed key combined with the
 * current modifier keys. A handler can set Filter on the event args, and that value is passed back
 * to mark the message as filtered. The hooks are installed when the instance is first requested.
 */
using System.Windows.Forms;
using static Cytera.Mesa.Gui.Util.Win32;

namespace Cytera.Mesa.Gui
{
	/// <summary>
	/// A Singleton that monitors incomming keyboard messages
	/// </summary>
	public class KeyMessageFilter
	{
		#region Singleton

		public static KeyMessageFilter Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new KeyMessageFilter();
					_Instance.Install();
				}
				return _Instance;
			}
		}

		static KeyMessageFilter _Instance;

		private KeyMessageFilter()
		{
		}

		#endregion

		#region Event Handling

		public event KeyMessageEventHandler KeyDown;

		private void Install()
		{
			// Removing first keeps a repeated Install from registering twice. Delegates built from
			// the same method and instance compare equal, so removal can match them.
			Uninstall();
			ApplicationMessageFilter.Instance.AddMessageFilter
			(
				new MessageEventHandler(FilterMessage),
				(int)WM.WM_KEYFIRST
			);
			ApplicationMessageFilter.Instance.AddMessageFilter
			(
				new MessageEventHandler(FilterMessage),
				(int)WM.WM_SYSKEYDOWN
			);
		}

		private void Uninstall()
		{
			ApplicationMessageFilter.Instance.RemoveMessageFilter
			(
				new MessageEventHandler(FilterMessage),
				(int)WM.WM_KEYFIRST
			);
			ApplicationMessageFilter.Instance.RemoveMessageFilter
			(
				new MessageEventHandler(FilterMessage),
				(int)WM.WM_SYSKEYDOWN
			);
		}

		private void FilterMessage(object source, MessageEventArgs e)
		{
			// Messages already filtered by another listener, or arriving with no subscribers, are
			// passed over untouched.
			if (e.Filter || KeyDown == null)
				return;

			System.Windows.Forms.Message msg = e.Message;
			WM wMessage = (WM)msg.Msg;
			bool isKeyDown = wMessage == WM.WM_KEYFIRST || wMessage == WM.WM_SYSKEYDOWN;

			if (isKeyDown)
			{
				// WParam holds the virtual key code, and presses of Ctrl, Shift or Alt on their
				// own are not reported.
				Keys keyData = (Keys)msg.WParam.ToInt32();

				// Skip special keys
				if (keyData == Keys.ControlKey || keyData == Keys.ShiftKey || keyData == Keys.Menu)
					return;

				// Adding the current modifiers means Ctrl+S arrives as Keys.S | Keys.Control.
				keyData = keyData | Control.ModifierKeys;

				KeyMessageEventArgs keyArgs = new KeyMessageEventArgs(ref msg, keyData);
				OnKeyDown(keyArgs);
				// The handler's decision is copied back so ApplicationMessageFilter sees whether
				// the message was filtered.
				e.Filter = keyArgs.Filter;
			}
		}

		private void OnKeyDown(KeyMessageEventArgs e)
		{
			if (KeyDown != null)
				KeyDown(this, e);
		}

		#endregion
	}
}
