/*
 * Drives the data-bound field controls on real, shown forms: text and number fields, drop-down
 * fields, stepping and history combo boxes, an id-backed location field, a date range chooser, a
 * file browser and a dialog's cancel path. ShowOnForm stacks the controls on a visible form and
 * pumps messages. Key input goes either through SendMessage to a control's inner text box or
 * through PreProcessMessage on the drop-down content, and clicks go through StripTests.Click.
 * Results are read back through Data, Text, Id and event counters, with each form disposed by its
 * using block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Cytera.Mesa.Data.Types;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class FieldTests
    {
        /// <summary>
        /// Delivers a message straight to a window's procedure, unlike the PreProcessMessage calls
        /// used for the drop-down content.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Wraps a reflection strategy with null and -1 arguments; the first test expects it to
        /// render 42 as the text "42".
        /// </summary>
        internal static DefaultDataDisplayItemFactory TextFactory()
        {
            return new DefaultDataDisplayItemFactory(new ReflectionDataDisplayStrategy(null, null, -1, null, null));
        }

        /// <summary>
        /// Places controls 200 by 22 pixels at 30-pixel vertical steps, shows the form and pumps
        /// pending messages so the controls have handles before a test acts; the caller disposes
        /// the returned form.
        /// </summary>
        private static Form ShowOnForm(params Control[] controls)
        {
            var form = new Form { ClientSize = new Size(300, 200) };
            int top = 0;
            foreach (Control control in controls)
            {
                control.SetBounds(0, top, 200, 22);
                top += 30;
                form.Controls.Add(control);
            }
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Setting Data through the factory updates Text, and DataChanged and IconVisibleChanged
        /// each fire once. A TextControl without a factory gives null Data even when it has text.
        /// </summary>
        [Fact]
        public void TextControlShowsDataThroughItsFactory()
        {
            var textControl = new TextControl { DataDisplayItemFactory = TextFactory() };
            int changes = 0, iconShown = 0;
            textControl.DataChanged += (s, e) => changes++;
            textControl.IconVisibleChanged += (s, e) => iconShown++;
            using (ShowOnForm(textControl))
            {
                textControl.Data = 42;
                textControl.IconVisible = true;

                Assert.Equal("42", textControl.Text);
                Assert.Equal(42, textControl.Data);
                Assert.Equal(1, changes);
                Assert.Equal(1, iconShown);
            }
            Assert.Null(new TextControl { Text = "no factory" }.Data);
        }

        /// <summary>
        /// Counts calls to the accept hook so a test can tell an accepted close from a cancelled
        /// one.
        /// </summary>
        private class CountingDropDownFormTextControl : DropDownFormTextControl
        {
            public int Accepted;
            public CountingDropDownFormTextControl(DropDownForm form) : base(form) { }
            protected override void AcceptDropDownValueHook() { Accepted++; }
        }

        /// <summary>
        /// A click near the right edge opens the drop-down, and Escape in its content closes it
        /// without accepting. After two Down keys to the inner text box it is open again, and Enter
        /// closes it with exactly one accept. AfterHideDropDown counts both closes.
        /// </summary>
        [Fact]
        public void DropDownFormOpensOnButtonAndDownAndClosesOnEnterAndEscape()
        {
            var dropDownForm = new DropDownForm { Content = new TextBox() };
            var field = new CountingDropDownFormTextControl(dropDownForm);
            int hidden = 0;
            field.AfterHideDropDown += (s, e) => hidden++;
            using (ShowOnForm(field))
            {
                // The point Width - 4, Height / 2 sits at the right edge, vertically centred,
                // where the drop-down button is expected.
                StripTests.Click(field, new Point(field.Width - 4, field.Height / 2));
                Assert.True(field.IsVisibleDropDownOwner());

                Func<Keys, bool> pressInDropDown = key =>
                {
                    Message message = Message.Create(dropDownForm.Content.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
                    return dropDownForm.Content.PreProcessMessage(ref message);
                };
                Assert.True(pressInDropDown(Keys.Escape));
                Assert.False(field.IsVisibleDropDownOwner());
                Assert.Equal(1, hidden);

                SendMessage(field.InnerTextBox.Handle, 0x100, (IntPtr)(int)Keys.Down, IntPtr.Zero);
                SendMessage(field.InnerTextBox.Handle, 0x100, (IntPtr)(int)Keys.Down, IntPtr.Zero);
                Assert.True(field.IsVisibleDropDownOwner());
                Assert.True(pressInDropDown(Keys.Enter));
                Assert.False(field.IsVisibleDropDownOwner());
                Assert.Equal(1, field.Accepted);
                Assert.Equal(2, hidden);
            }
        }

        /// <summary>
        /// A read-only field ignores the button click; clearing ReadOnly makes the same click open
        /// the drop-down, which the test then closes itself.
        /// </summary>
        [Fact]
        public void ReadOnlyDropDownFieldDoesNotOpenFromItsButton()
        {
            var field = new DropDownFormTextControl(new DropDownForm { Content = new TextBox() });
            using (ShowOnForm(field))
            {
                field.ReadOnly = true;
                StripTests.Click(field, new Point(field.Width - 4, field.Height / 2));
                Assert.False(field.IsVisibleDropDownOwner());

                field.ReadOnly = false;
                StripTests.Click(field, new Point(field.Width - 4, field.Height / 2));
                Assert.True(field.IsVisibleDropDownOwner());
                field.HideDropDown();
            }
        }

        /// <summary>
        /// Starting with nothing selected, four calls over three items give red, green, blue, red:
        /// the first call picks the first item and the step after the last wraps back. Data follows
        /// the selected item.
        /// </summary>
        [Fact]
        public void ComboBoxSelectNextItemStepsAndWraps()
        {
            var comboBox = new ComboBoxControl(new DropDownWindow());
            comboBox.Items.AddRange(new object[] { "red", "green", "blue" });
            using (ShowOnForm(comboBox))
            {
                var seen = new List<string>();
                for (int i = 0; i < 4; i++)
                {
                    comboBox.SelectNextItem();
                    seen.Add(comboBox.Text);
                }
                Assert.Equal(new[] { "red", "green", "blue", "red" }, seen);
                Assert.Equal("red", comboBox.Data);
            }
        }

        /// <summary>
        /// With capacity 2 the newest entry goes first, so after adding a, b, a and c the list
        /// holds c then a. Adding null afterwards changes nothing.
        /// </summary>
        [Fact]
        public void HistoryComboBoxPutsNewestFirstAndDropsTheOldest()
        {
            var comboBox = new HistoryListComboBoxControl(new DropDownWindow());
            ((HistoryList)comboBox.Items).MaxCapacity = 2;
            using (ShowOnForm(comboBox))
            {
                foreach (string data in new[] { "a", "b", "a", "c" })
                {
                    comboBox.Data = data;
                    comboBox.AddDataToHistory();
                }
                comboBox.Data = null;
                comboBox.AddDataToHistory();

                Assert.Equal(new object[] { "c", "a" }, new List<object>((IEnumerable<object>)CollectionsOf(comboBox.Items)));
            }
        }

        /// <summary>
        /// Turns the non-generic item collection into an IEnumerable&lt;object&gt; so it can be
        /// copied into a list and compared.
        /// </summary>
        private static IEnumerable<object> CollectionsOf(System.Collections.IEnumerable items)
        {
            foreach (object item in items) yield return item;
        }

        /// <summary>The caller's factory: names by id.</summary>
        private class NameFactory : AbstractDataDisplayItemFactory, DataLocationControl.IIdDataDisplayItemFactory
        {
            /// <summary>
            /// Ids 1 and 2 map to the names the tests use; data values are the name strings
            /// themselves.
            /// </summary>
            private readonly Dictionary<int, string> _Names = new Dictionary<int, string> { { 1, "one" }, { 2, "two" } };

            private class NameItem : DataLocationControl.IdDataDisplayItem
            {
                private readonly int _Id;
                public NameItem(int id, string name, IDataDisplayStrategy strategy) : base(name, strategy) { _Id = id; }
                public override int? Id { get { return _Id; } }
            }

            public NameFactory() : base(new ReflectionDataDisplayStrategy(null, null, -1, null, null)) { }

            /// <summary>
            /// Returns the text as data only when it is a known name; any other text gives null.
            /// </summary>
            public override object GetDataForText(string text) { return _Names.ContainsValue(text) ? text : null; }

            /// <summary>
            /// Finds the id for a name by scanning the map; unknown data gives null.
            /// </summary>
            public override DataDisplayItem CreateDataDisplayItem(object data)
            {
                foreach (var pair in _Names)
                    if (pair.Value.Equals(data)) return new NameItem(pair.Key, pair.Value, DataDisplayStrategy);
                return null;
            }

            /// <summary>
            /// A null or unknown id gives no item.
            /// </summary>
            public DataLocationControl.IdDataDisplayItem CreateDataDisplayItem(int? id)
            {
                return id.HasValue && _Names.ContainsKey(id.Value) ? new NameItem(id.Value, _Names[id.Value], DataDisplayStrategy) : null;
            }
        }

        /// <summary>
        /// SetDataFromId(2) shows "two" and keeps id 2. Typing "one" makes the factory resolve data
        /// "one" and id 1, and a null id clears both text and id.
        /// </summary>
        [Fact]
        public void DataLocationKeepsIdAndTextInStep()
        {
            var location = new DataLocationControl(new DropDownWindow(), new DropDownForm()) { DataDisplayItemFactory = new NameFactory() };
            using (ShowOnForm(location))
            {
                location.SetDataFromId(2);
                Assert.Equal("two", location.Text);
                Assert.Equal(2, location.Id);

                location.Text = "one";
                Assert.Equal("one", location.Data);
                Assert.Equal(1, location.Id);

                location.SetDataFromId(null);
                Assert.Equal("", location.Text);
                Assert.Null(location.Id);
            }
        }

        /// <summary>
        /// Range is null before either chooser has data. After both are set, Start, End and Range
        /// match them and StartChanged has fired once. Setting Range to null clears the start
        /// chooser's Data.
        /// </summary>
        [Fact]
        public void RangeChooserReadsItsTwoChoosers()
        {
            var start = new ComboBoxControl(new DropDownWindow());
            var end = new ComboBoxControl(new DropDownWindow());
            var chooser = new DateTimeRangeChooserControl(start, end);
            int startChanges = 0;
            chooser.StartChanged += (s, e) => startChanges++;
            using (ShowOnForm(chooser))
            {
                Assert.Null(chooser.Range);
                DateTime from = new DateTime(2026, 1, 1), to = new DateTime(2026, 2, 1);
                start.Data = from;
                end.Data = to;

                Assert.Equal(from, chooser.Start);
                Assert.Equal(to, chooser.End);
                Assert.Equal(new Range<DateTime?>(from, to), chooser.Range);
                Assert.Equal(1, startChanges);

                chooser.Range = null;
                Assert.Null(start.Data);
            }
        }

        /// <summary>
        /// The field has bounds 0 to 10 and steps of 4. Up from 5 gives 9 and raises Up once, and
        /// Down goes back to 5. Lowering Maximum to 3 clamps the value to 3, then Minimum 4 moves
        /// it to 4. Numeric text sets the value and other text gives null. Up from 8 stops at 10
        /// instead of reaching 12.
        /// </summary>
        [Fact]
        public void Int32TextControlKeepsStepsAndParsesItsValue()
        {
            var field = new Int32TextControl { Minimum = 0, Maximum = 10, Increment = 4 };
            int ups = 0;
            using (ShowOnForm(field))
            {
                field.Int32Value = 5;
                Assert.Equal(5, field.Int32Value);
                Assert.Equal("5", field.Text);

                field.Up += (s, e) => ups++;
                SendMessage(field.InnerTextBox.Handle, 0x100, (IntPtr)(int)Keys.Up, IntPtr.Zero);
                Assert.Equal(9, field.Int32Value);
                Assert.Equal(1, ups);
                SendMessage(field.InnerTextBox.Handle, 0x100, (IntPtr)(int)Keys.Down, IntPtr.Zero);
                Assert.Equal(5, field.Int32Value);
                field.Maximum = 3;
                Assert.Equal(3, field.Int32Value);
                field.Minimum = 4;
                Assert.Equal(4, field.Int32Value);

                field.Text = "7";
                Assert.Equal(7, field.Int32Value);
                field.Text = "seven";
                Assert.Null(field.Int32Value);
                field.Text = "3";
                Assert.Equal(3, field.Int32Value);

                field.Maximum = 10;
                field.Int32Value = 8;
                SendMessage(field.InnerTextBox.Handle, 0x100, (IntPtr)(int)Keys.Up, IntPtr.Zero);
                Assert.Equal(10, field.Int32Value);
            }
        }

        /// <summary>
        /// The Browse handler cancels on its first call, so a click on the button raises Browse
        /// once and leaves Text empty.
        /// </summary>
        [Fact]
        public void FileBrowserBrowseCanBeCancelledBeforeTheDialog()
        {
            var browser = new FileBrowserTextControl();
            int browses = 0;
            browser.Browse += (s, e) => { browses++; e.Cancel = true; };
            using (ShowOnForm(browser))
            {
                StripTests.Click(browser, new Point(browser.Width - 4, browser.Height / 2));
                Assert.Equal(1, browses);
                Assert.Equal("", browser.Text);
            }
        }

        /// <summary>
        /// While the Cancel handler sets e.Cancel, clicking the cancel button leaves DialogResult
        /// at None. Once the handler stops cancelling, the same click sets DialogResult to Cancel.
        /// </summary>
        [Fact]
        public void DialogCancelHandlerCanKeepItOpen()
        {
            using (var dialog = new DialogForm(new Panel()))
            {
                bool keepOpen = true;
                dialog.Cancel += (s, e) => e.Cancel = keepOpen;
                dialog.Show();
                Application.DoEvents();

                dialog.CancelButtonControl.PerformClick();
                Application.DoEvents();
                Assert.Equal(DialogResult.None, dialog.DialogResult);

                keepOpen = false;
                dialog.CancelButtonControl.PerformClick();
                Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
            }
        }
    }
}
