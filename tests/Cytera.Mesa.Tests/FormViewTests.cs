/*
 * Exercises the form view library through a small Person object. Each field is built from a
 * reflection data plugin, a text editor plugin and an optional validator, loaded from the object,
 * and added to a model that a FormViewControl shows in a real form. The Form1 fixture adds the
 * fields in Phone, City, Name order with categories Who, Where, Who. That gives a known layout for
 * checking category grouping, sorting, modification tracking, validation, read-only state,
 * activation, closing and collapse. Order reads the visible layout top to bottom, and
 * Application.DoEvents is pumped before each layout read. The last two tests use the validator and
 * range plugins without a form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cytera.Mesa.Data.Types;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Controls.FormView;
using Cytera.Mesa.Gui.Controls.FormView.Pluggable;
using Cytera.Mesa.Gui.Controls.FormView.Pluggable.Data;
using Cytera.Mesa.Gui.Controls.FormView.Pluggable.Editor;
using Cytera.Mesa.Gui.Controls.FormView.Pluggable.Validator;
using Cytera.Mesa.Gui.DataReference;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class FormViewTests
    {
        /// <summary>
        /// Plain object whose properties the reflection data plugins read and write; From and To
        /// are nullable so a stored range can clear them.
        /// </summary>
        public class Person
        {
            public string Name { get; set; }
            public string City { get; set; }
            public string Phone { get; set; }
            public DateTime? From { get; set; }
            public DateTime? To { get; set; }
        }

        /// <summary>The caller's editor: the text of a TextControl.</summary>
        internal class TextEditorPlugin : AbstractTextEditorPlugin
        {
            /// <summary>
            /// Passes null as the base's second argument and forwards the optional maximizedEditor,
            /// which lets ReassignedModelLaysOutOnlyItsShownElements supply an extra TextBox.
            /// </summary>
            public TextEditorPlugin(TextControl textControl, Control maximizedEditor = null) : base(textControl, null, maximizedEditor) { }
            /// <summary>
            /// The cast assumes the data plugin yields strings, which holds for every property
            /// these tests bind to this editor.
            /// </summary>
            public override void SetEditorValue(object value) { TextControl.Text = (string)value; }
            public override object GetEditorValue() { return TextControl.Text; }
        }

        /// <summary>The caller's rule: digits only.</summary>
        private class DigitsValidator : AbstractValidatorPlugin
        {
            public override ValidationResult ValidateEditorValue(PluggableFormViewElement element)
            {
                string text = (string)element.GetEditorValue();
                // All is true on an empty string, so an empty field counts as valid, while any
                // non-digit, such as the 'a' in "12a", gives the error.
                return text.All(char.IsDigit) ? ValidationResult.ValidInstance : CreateErrorResult("digits only");
            }
        }

        /// <summary>
        /// Returns the same result on every call and counts the calls, so a test can see whether an
        /// aggregate ever reached it.
        /// </summary>
        private class FixedValidator : AbstractValidatorPlugin
        {
            private readonly ValidationResult _Result;
            public int Calls;
            public FixedValidator(ValidationResult result) { _Result = result; }
            public override ValidationResult ValidateEditorValue(PluggableFormViewElement element) { Calls++; return _Result; }
        }

        /// <summary>
        /// Builds one element bound to one property of data, and sets the Category attribute only
        /// when category is not null. LoadValue is called before returning, so the editor starts
        /// out holding the property's current value.
        /// </summary>
        internal static PluggableFormViewElement Field(object data, string property, string category, PluggableFormViewElement.IValidatorPlugin validator = null)
        {
            var dataPlugin = new ReflectionDataPlugin(new Cytera.Mesa.Gui.DataReference.DataReference(data), property);
            if (category != null) dataPlugin.SetAttributeValue("Category", category);
            var element = new PluggableFormViewElement(dataPlugin, new TextEditorPlugin(new TextControl()), validator);
            element.LoadValue();
            return element;
        }

        private class Form1 : IDisposable
        {
            public readonly Person Person = new Person { Name = "Ann", City = "Oslo", Phone = "123" };
            /// <summary>
            /// CategoryAttribute names the attribute that Field sets, which is how the elements are
            /// grouped under Who and Where.
            /// </summary>
            public readonly FormViewModel Model = new FormViewModel { CategoryAttribute = "Category" };
            public readonly FormViewControl View = new FormViewControl();
            public readonly PluggableFormViewElement Name, City, Phone;
            private readonly Form _Form;

            public Form1()
            {
                Name = Field(Person, "Name", "Who");
                City = Field(Person, "City", "Where");
                Phone = Field(Person, "Phone", "Who", new DigitsValidator());
                // Added out of name order so the sorting test can tell sorted order from insertion
                // order.
                Model.Elements.AddRange(new IFormViewElement[] { Phone, City, Name });
                View.FormViewModel = Model;
                // Docks the view in a shown 400 by 400 form through StripTests.Show; Dispose
                // releases that form.
                _Form = StripTests.Show(View, 400, 400);
            }

            /// <summary>
            /// Takes the view's first child as the elements panel, which holds category headers and
            /// editors as siblings.
            /// </summary>
            public FormViewElementsControl Panel { get { return (FormViewElementsControl)View.Controls[0]; } }

            public string[] Order()
            {
                // Keeps the visible children, sorts them by Top to get on-screen order, and names
                // a header as [Category] and an editor by the element whose CurrentEditor it is.
                // First throws if a visible child is neither of these.
                return Panel.Controls.Cast<Control>().Where(c => c.Visible).OrderBy(c => c.Top)
                    .Select(c => c is FormViewCategoryControl ? "[" + ((FormViewCategoryControl)c).Category + "]" : Model.Elements.First(e => e.CurrentEditor == c).Name)
                    .ToArray();
            }

            public void Dispose() { _Form.Dispose(); }
        }

        [Fact]
        public void ElementsShowUnderTheirCategoriesSorted()
        {
            using (var form = new Form1())
            {
                Application.DoEvents();
                // Categories come in name order, Where before Who, and the elements inside Who
                // come in name order, Name before Phone.
                Assert.Equal(new[] { "[Where]", "City", "[Who]", "Name", "Phone" }, form.Order());

                // With sorting off, [Where] still precedes [Who], but Who's elements keep their
                // insertion order, Phone then Name.
                form.Model.SortOrder = SortOrder.None;
                Application.DoEvents();
                Assert.Equal(new[] { "[Where]", "City", "[Who]", "Phone", "Name" }, form.Order());
            }
        }

        [Fact]
        public void EditingMarksModifiedAndStoreWritesTheObject()
        {
            using (var form = new Form1())
            {
                // Typing into the editor marks the element modified but leaves Person untouched
                // until StoreValue writes the editor value back to the property.
                Assert.False(form.Name.Modified);
                ((TextControl)form.Name.CurrentEditor).Text = "Bob";
                Assert.True(form.Name.Modified);
                Assert.Equal("Ann", form.Person.Name);

                form.Name.StoreValue();
                Assert.Equal("Bob", form.Person.Name);
            }
        }

        [Fact]
        public void ValidatorResultShowsOnTheElement()
        {
            using (var form = new Form1())
            {
                int changes = 0;
                // Only requires at least one change event, not an exact count.
                form.Phone.EditorValidationResultChanged += (s, e) => changes++;
                ((TextControl)form.Phone.CurrentEditor).Text = "12a";
                Application.DoEvents();

                Assert.True(changes > 0);
                // ValidateEditorValue runs the DigitsValidator on the current text, so "12a" gives
                // Error and "124" gives Valid.
                Assert.Equal(ValidationResultType.Error, form.Phone.ValidateEditorValue().Type);
                ((TextControl)form.Phone.CurrentEditor).Text = "124";
                Assert.Equal(ValidationResultType.Valid, form.Phone.ValidateEditorValue().Type);
            }
        }

        [Fact]
        public void ModelReadOnlyMakesTheEditorsReadOnly()
        {
            using (var form = new Form1())
            {
                // Setting ReadOnly on the model reaches every element's editor, and clearing it
                // restores them all.
                form.Model.ReadOnly = true;
                Assert.All(form.Model.Elements, e => Assert.True(((TextControl)e.CurrentEditor).ReadOnly));
                form.Model.ReadOnly = false;
                Assert.All(form.Model.Elements, e => Assert.False(((TextControl)e.CurrentEditor).ReadOnly));
            }
        }

        [Fact]
        public void ActivateNextElementMovesTheOneActiveElement()
        {
            using (var form = new Form1())
            {
                form.City.Active = true;
                Assert.Same(form.City, form.Model.ActiveElement);

                // City's next element in displayed order is Name, because [Where] City comes
                // before [Who] Name Phone; afterwards exactly one element is active.
                form.Panel.ActivateNextElement();
                Assert.Same(form.Name, form.Model.ActiveElement);
                Assert.Equal(1, form.Model.Elements.Count(e => e.Active));

                // Activating Phone takes activity away from Name, and setting ActiveElement to
                // null leaves no element active.
                form.Phone.Active = true;
                Assert.Same(form.Phone, form.Model.ActiveElement);
                Assert.False(form.Name.Active);
                form.Model.ActiveElement = null;
                Assert.Equal(0, form.Model.Elements.Count(e => e.Active));
            }
        }

        [Fact]
        public void ClosingAnElementCanBeCancelled()
        {
            using (var form = new Form1())
            {
                bool cancel = true;
                var closed = new List<IFormViewElement>();
                // The handler reads cancel when the event fires, so flipping the local changes the
                // outcome of the second CloseElement. ShowCancelMessageBox set to false keeps a
                // dialog from blocking the test.
                form.View.ElementClosing += (s, e) => { e.Cancel = cancel; e.ShowCancelMessageBox = false; };
                form.View.ElementClosed += (s, e) => closed.Add(e.Element);

                // A cancelled close returns false, leaves City visible and raises no
                // ElementClosed.
                Assert.False(form.Panel.CloseElement(form.City));
                Assert.True(form.City.Visible);
                cancel = false;
                // Once allowed, CloseElement returns true, hides City, and reports it exactly once
                // to ElementClosed.
                Assert.True(form.Panel.CloseElement(form.City));
                Assert.False(form.City.Visible);
                Assert.Equal(new IFormViewElement[] { form.City }, closed);
            }
        }

        [Fact]
        public void CollapsedCategoryStaysCollapsedAfterARebuild()
        {
            using (var form = new Form1())
            {
                // Collapsing hides every editor but keeps both category headers visible.
                form.Panel.CollapseAllElements();
                Application.DoEvents();
                Assert.Equal(new[] { "[Where]", "[Who]" }, form.Order());
                form.Panel.ExpandAllElements();
                Application.DoEvents();
                Assert.Equal(5, form.Order().Length);

                // Collapses only Who, then detaches and reattaches the model so the panel is
                // rebuilt. Who stays collapsed and Where stays expanded.
                var who = form.Panel.Controls.OfType<FormViewCategoryControl>().First(c => c.Category == "Who");
                who.Expanded = false;
                form.View.FormViewModel = null;
                form.View.FormViewModel = form.Model;
                Application.DoEvents();
                Assert.Equal(new[] { "[Where]", "City", "[Who]" }, form.Order());
            }
        }

        [Fact]
        public void ReassignedModelLaysOutOnlyItsShownElements()
        {
            using (var form = new Form1())
            {
                // A second Phone element that is hidden and maximized, with a TextBox given as its
                // maximized editor; it must not take a row in the rebuilt layout.
                var hidden = new PluggableFormViewElement(new ReflectionDataPlugin(new DataReference(form.Person), "Phone"),
                    new TextEditorPlugin(new TextControl(), new TextBox()), null) { Visible = false, WindowState = FormWindowState.Maximized };
                form.Model.Elements.Add(hidden);
                form.View.FormViewModel = null;
                form.View.FormViewModel = form.Model;
                Application.DoEvents();
                // The layout matches the original five entries, so the hidden element added
                // nothing.
                Assert.Equal(new[] { "[Where]", "City", "[Who]", "Name", "Phone" }, form.Order());

                // After the view switches to an empty model, making the old hidden element visible
                // must leave the panel empty, so the panel no longer follows the old model's
                // elements.
                form.View.FormViewModel = new FormViewModel();
                hidden.Visible = true;
                Assert.Empty(form.Panel.Controls);
            }
        }

        [Fact]
        public void AggregateValidatorReturnsTheFirstNonValidResult()
        {
            // The chain runs valid, then warning, then error. The aggregate passes over the valid
            // result, returns the warning, and never calls the error validator, so its Calls stays
            // 0.
            var warning = new FixedValidator(new ValidationResult(ValidationResultType.Warning, "w"));
            var error = new FixedValidator(new ValidationResult(ValidationResultType.Error, "e"));
            var aggregate = new AggregateValidatorPlugin(new PluggableFormViewElement.IValidatorPlugin[] {
                new FixedValidator(ValidationResult.ValidInstance), warning, error });
            // A null category leaves the Category attribute unset.
            PluggableFormViewElement element = Field(new Person { Name = "x" }, "Name", null, aggregate);

            Assert.Equal("w", element.ValidateEditorValue().Message);
            Assert.Equal(0, error.Calls);
            // An aggregate with no validators returns Valid.
            Assert.Equal(ValidationResultType.Valid, new AggregateValidatorPlugin(new PluggableFormViewElement.IValidatorPlugin[0]).ValidateEditorValue(element).Type);
        }

        [Fact]
        public void RangeDataPluginReadsAndStoresARange()
        {
            var person = new Person { From = new DateTime(2026, 1, 1), To = new DateTime(2026, 2, 1) };
            // Combines the From and To property plugins into one Range value read from and written
            // to the same Person.
            var range = new RangeDataPlugin<DateTime?>(
                new ReflectionDataPlugin(new Cytera.Mesa.Gui.DataReference.DataReference(person), "From"),
                new ReflectionDataPlugin(new Cytera.Mesa.Gui.DataReference.DataReference(person), "To"));

            Assert.Equal(new Range<DateTime?>(person.From, person.To), range.Value);
            // Storing a range writes its start to From and its null end to To.
            range.StoreValue(new Range<DateTime?>(new DateTime(2025, 5, 5), null));
            Assert.Equal(new DateTime(2025, 5, 5), person.From);
            Assert.Null(person.To);
            // Storing a null range clears From as well.
            range.StoreValue(null);
            Assert.Null(person.From);
        }
    }
}
