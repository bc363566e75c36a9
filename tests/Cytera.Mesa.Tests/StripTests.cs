/*
 * Tests layout and input for strip-style controls, and provides two helpers that other test
 * classes use. Show docks a control in a shown form of a given client size. Click sends a press
 * and a release at a client point straight to a control's window. The tests check spring sizing in
 * a StripControl, click routing to virtual controls, list strip selection and reordering, page
 * stack selection after removals, border painting, splitter thickness, and how a WindowForm stacks
 * its tool strips, content and status bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Controls;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class StripTests
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Sends a left click at a client point, as the windowing system would deliver it.</summary>
        internal static void Click(Control control, Point clientPoint)
        {
            // Moves the cursor first so its screen position agrees with the point the messages
            // carry.
            Cursor.Position = control.PointToScreen(clientPoint);
            // Packs y into the high 16 bits and x into the low 16 bits; for (50, 10) that is 10 <<
            // 16 | 50 = 655410.
            IntPtr lParam = (IntPtr)((clientPoint.Y << 16) | clientPoint.X);
            // The press is sent before the release, both synchronously, and DoEvents then drains
            // whatever the click posted.
            SendMessage(control.Handle, 0x201, (IntPtr)1, lParam);
            SendMessage(control.Handle, 0x202, IntPtr.Zero, lParam);
            Application.DoEvents();
        }

        internal static Form Show(Control content, int width, int height)
        {
            // Sets ClientSize rather than Size, so docked content gets exactly width by height.
            var form = new Form { ClientSize = new Size(width, height) };
            content.Dock = DockStyle.Fill;
            form.Controls.Add(content);
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void SpringsShareTheSpareWidthEvenlyOrByPercentage()
        {
            var strip = new StripControl { Orientation = Orientation.Horizontal };
            // Zero margins make every asserted position an exact sum of widths.
            var first = new Panel { Width = 10, Margin = Padding.Empty };
            var fixedPanel = new Panel { Width = 100, Margin = Padding.Empty };
            var second = new Panel { Width = 10, Margin = Padding.Empty };
            strip.Controls.Add(first);
            strip.Controls.Add(fixedPanel);
            strip.Controls.Add(second);
            // Two springs around a fixed 100 px panel in a 300 px strip share the 200 px of spare
            // width, so each gets 100 and the Lefts are 0, 100 and 200.
            strip.SetWidthSpring(first, true);
            strip.SetWidthSpring(second, true);
            using (Show(strip, 300, 50))
            {
                strip.PerformLayout();
                Assert.Equal(100, first.Width);
                Assert.Equal(100, second.Width);
                Assert.Equal(new[] { 0, 100, 200 }, new[] { first.Left, fixedPanel.Left, second.Left });

                // Specified mode splits the 200 px by percentage, 0.25 giving 50 and 0.75 giving
                // 150; these setters take effect without another PerformLayout call.
                strip.SpringDivisionMode = SpringDivisionMode.Specified;
                strip.SetSpringPercentage(first, 0.25f);
                strip.SetSpringPercentage(second, 0.75f);
                Assert.Equal(50, first.Width);
                Assert.Equal(150, second.Width);

                // Capping second at 120 hands the remainder to first: 200 - 120 = 80.
                strip.SetMaximumSpringSize(second, new Size(120, 0));
                Assert.Equal(120, second.Width);
                Assert.Equal(80, first.Width);

                // With first held at a minimum of 90 and second's cap cleared through Size.Empty,
                // first gets 90 instead of its 50 share and second gets the remaining 110.
                strip.SetMinimumSpringSize(first, new Size(90, 0));
                strip.SetMaximumSpringSize(second, Size.Empty);
                Assert.Equal(90, first.Width);
                Assert.Equal(110, second.Width);
            }
        }

        [Fact]
        public void VirtualControlPanelReportsItsControlsAndRoutesClicks()
        {
            var panel = new VirtualControlPanel();
            var events = new List<string>();
            // Each event records the control's name and its index at that moment.
            panel.VirtualControlAdded += (s, e) => events.Add("added " + e.VirtualControl.Name + " " + e.Index);
            panel.VirtualControlRemoved += (s, e) => events.Add("removed " + e.VirtualControl.Name + " " + e.Index);
            var label = new LabelControl { Name = "label" };
            // The button covers x 40 to 70 and y 5 to 25, so a click at (50, 10) hits it and a
            // click at (150, 10) hits nothing.
            var button = new ButtonControl("Go") { Name = "button", Location = new Point(40, 5), Size = new Size(30, 20) };
            int clicks = 0;
            button.Click += (s, e) => clicks++;

            panel.VirtualControls.Add(label);
            panel.VirtualControls.Add(button);
            using (Show(panel, 200, 40))
            {
                Click(panel, new Point(50, 10));
                Assert.Equal(1, clicks);
                Click(panel, new Point(150, 10));
                Assert.Equal(1, clicks);
            }
            // Removal happens after the form is disposed and still raises VirtualControlRemoved
            // with the label's former index 0.
            panel.VirtualControls.Remove(label);

            Assert.Equal(new[] { "added label 0", "added button 1", "removed label 0" }, events);
        }

        [Fact]
        public void SingleSelectListStripKeepsOneSelectedItem()
        {
            var strip = new ListStripControl { MultiSelect = false };
            ListStripItem first = new ListStripItem("first"), second = new ListStripItem("second");
            strip.Items.Add(first);
            strip.Items.Add(second);

            // Add returns the item it added. With MultiSelect off, selecting second deselects
            // first, so only second remains selected.
            Assert.Same(first, strip.SelectedItems.Add(first));
            strip.SelectedItems.Add(second);

            Assert.Equal(new[] { second }, strip.SelectedItems.GetValues());
            Assert.False(first.Selected);
        }

        [Fact]
        public void MovedListStripItemsKeepTheirIndices()
        {
            var strip = new ListStripControl();
            ListStripItem[] items = { new ListStripItem("a"), new ListStripItem("b"), new ListStripItem("c"), new ListStripItem("d") };
            strip.Items.AddRange(items);

            // Moving b to index 2 yields a, c, b, d, and every item's Index is renumbered to match
            // its new slot.
            strip.Items.SetIndex(items[1], 2);

            Assert.Equal(new[] { "a", "c", "b", "d" }, Array.ConvertAll(strip.Items.GetValues(), i => i.Text));
            Assert.Equal(new[] { 0, 1, 2, 3 }, Array.ConvertAll(strip.Items.GetValues(), i => i.Index));
        }

        [Fact]
        public void PageStackKeepsShowingAPageWhenPagesAreRemoved()
        {
            var stack = new PageStackControl();
            var pages = new[] { new PageStackControl.Page(), new PageStackControl.Page(), new PageStackControl.Page() };
            foreach (PageStackControl.Page page in pages) stack.Pages.Add(page);
            // Removing the first page keeps pages[2] shown even though its index drops to 1.
            // Removing that selected page moves the selection to pages[1], the only page left.
            stack.SelectedIndex = 2;

            stack.Pages.Remove(pages[0]);
            Assert.Same(pages[2], stack.SelectedPage);
            stack.Pages.Remove(pages[2]);
            Assert.Same(pages[1], stack.SelectedPage);
        }

        [Fact]
        public void BorderIsPaintedAtItsThicknessAndOrigin()
        {
            using (var bitmap = new Bitmap(20, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (var pen = new Pen(Color.Red))
            {
                // The uniform 4 px border on the upper square paints pixel (0, 10) on its left
                // edge. The second border gets 2 as its first side and 0 for the rest, and the
                // test expects that side to cover pixel (1, 30) in the lower square.
                new Border(4, Color.Red).Paint(g, pen, new Rectangle(0, 0, 20, 20));
                new Border(2, 0, 0, 0, Color.Red).Paint(g, pen, new Rectangle(0, 20, 20, 20));

                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(0, 10).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(1, 30).ToArgb());
            }
        }

        [Fact]
        public void SplitterThicknessSetsItsThinSide()
        {
            var strip = new StripControl { Orientation = Orientation.Vertical };
            var splitter = new SplitterControl();
            strip.Controls.Add(new Panel { Height = 40, Margin = Padding.Empty });
            strip.Controls.Add(splitter);
            strip.Controls.Add(new Panel { Height = 40, Margin = Padding.Empty });
            using (Show(strip, 200, 200))
            {
                // In a vertical strip the splitter's thin side is its height, so Thickness 9 sets
                // Height to 9 while the splitter keeps the strip's full 200 px width.
                splitter.Thickness = 9;
                Assert.Equal(9, splitter.Height);
                Assert.Equal(200, splitter.Width);
            }
        }

        [Fact]
        public void WindowFormStacksToolStripsContentAndStatusBar()
        {
            var top1 = new ToolStripControl();
            var top2 = new ToolStripControl();
            var status = new ToolStripControl { Name = "StatusBar" };
            status.VirtualControls.Add(new LabelControl { Name = "StatusLabelControl" });
            var statusBar = new StatusBarControl();
            // The status strip and its label carry the names StatusBar and StatusLabelControl,
            // which the window later looks up.
            statusBar.ToolStripControlContainer.AddToolStripControls(new[] { status });
            var content = new Panel();
            using (var window = new WindowForm(content, new[] { top1, top2 }, statusBar))
            {
                window.Show();
                Application.DoEvents();

                // Each band must sit at or below the one above it, the status bar must be as tall
                // as its single strip, and the content must keep a positive height.
                Assert.True(top1.Bottom <= top2.Top);
                Assert.True(top2.Bottom <= content.Top);
                Assert.True(content.Bottom <= statusBar.Top);
                Assert.Equal(status.Height, statusBar.Height);
                Assert.True(content.Height > 0);
                Assert.Same(status.VirtualControls[0], window.StatusLabelControl);
                Assert.Same(status, window.GetStatusBarToolStrip("StatusBar"));
                // A name that no strip carries gives null rather than an exception.
                Assert.Null(window.GetStatusBarLabelControl("Missing"));
            }
        }
    }
}
