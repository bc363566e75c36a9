/*
 * Checks platform helpers against real Windows Forms state. The tests cover focus lookup on a text
 * box nested in a panel, replacing a TextControl selection with and without undo, and how
 * ApplicationMessageFilter treats a handler that asks to filter every message it is registered
 * for.
 */
using System.Windows.Forms;
using Cytera.Mesa.Gui;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Util;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void FocusedControlIsFoundThroughTheNativeFocus()
        {
            using (var form = new Form())
            {
                var textBox = new TextBox();
                var panel = new Panel { Dock = DockStyle.Fill };
                panel.Controls.Add(textBox);
                form.Controls.Add(panel);
                form.Show();
                textBox.Focus();
                Application.DoEvents();

                // The text box sits inside a panel, so both lookups must resolve to the focused
                // text box itself and not to its container.
                Assert.Same(textBox, ControlUtils.GetFocusedControl());
                Assert.Same(textBox, ControlUtils.GetDotNetControlContainingFocus());
            }
        }

        [Fact]
        public void SetSelectedTextReplacesTheSelectionWithOrWithoutUndo()
        {
            using (var form = new Form())
            {
                var textControl = new TextControl();
                form.Controls.Add(textControl);
                form.Show();
                textControl.Text = "hello world";
                textControl.InnerTextBox.Select(0, 5);

                // Replaces characters 0 to 5 with "howdy" without undo, so CanUndo stays false.
                // The second call, with undo, replaces "world" at 6 and leaves CanUndo true.
                textControl.SetSelectedText("howdy", false);

                Assert.Equal("howdy world", textControl.Text);
                Assert.False(textControl.InnerTextBox.CanUndo);

                textControl.InnerTextBox.Select(6, 5);
                textControl.SetSelectedText("there", true);
                Assert.Equal("howdy there", textControl.Text);
                Assert.True(textControl.InnerTextBox.CanUndo);
            }
        }

        [Fact]
        public void ApplicationMessageFilterLetsPaintThrough()
        {
            const int WM_USER = 0x400;
            // One handler that sets Filter is registered for both a user message and WM_PAINT. The
            // filter still passes the paint message and swallows only the user one.
            MessageEventHandler swallow = (s, e) => e.Filter = true;
            ApplicationMessageFilter.Instance.AddMessageFilter(swallow, WM_USER);
            ApplicationMessageFilter.Instance.AddMessageFilter(swallow, PlatformUtils.WM_PAINT);
            try
            {
                IMessageFilter filter = ApplicationMessageFilter.Instance;
                Message paint = Message.Create(System.IntPtr.Zero, PlatformUtils.WM_PAINT, System.IntPtr.Zero, System.IntPtr.Zero);
                Message user = Message.Create(System.IntPtr.Zero, WM_USER, System.IntPtr.Zero, System.IntPtr.Zero);

                Assert.False(filter.PreFilterMessage(ref paint));
                Assert.True(filter.PreFilterMessage(ref user));
            }
            finally
            {
                // Removed in finally because the filter is a shared instance, so a failing assert
                // cannot leave the handler registered for later tests.
                ApplicationMessageFilter.Instance.RemoveMessageFilter(swallow, WM_USER);
                ApplicationMessageFilter.Instance.RemoveMessageFilter(swallow, PlatformUtils.WM_PAINT);
            }
        }
    }
}
