/*
 * Exercises the action framework from raising to handling. Actions built by CreateAction are bound
 * to RecordingStrategy instances through an ActionHandler, then reached by raising an event
 * source, by calling DispatchAction with an ActionScope registered on a control, by key chords fed
 * through the application message filter, and by state formulas evaluated over facts from a state
 * source. The tests also cover ActionGroup's single checked model and the KeyChord text converter.
 * Handlers, scopes and chords are registered on shared Instance singletons, and tests using real
 * controls pump messages with Application.DoEvents before checking results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Cytera.Mesa.Gui;
using Cytera.Mesa.Gui.Action;
using Cytera.Mesa.Gui.Action.Handle;
using Cytera.Mesa.Gui.Action.Source;
using Cytera.Mesa.Gui.Action.State;
using Cytera.Mesa.Gui.Action.State.Formula;
using Cytera.Mesa.Gui.Action.State.Source;
using Xunit;
using Action = Cytera.Mesa.Gui.Action.Action;

namespace Cytera.Mesa.Tests
{
    public class ActionTests
    {
        /// <summary>
        /// Builds an Action whose command and action texts all reuse name; whether it is checkable
        /// and its shortcut chords are the only other inputs a test controls.
        /// </summary>
        internal static Action CreateAction(string name, bool checkable = false, params KeyChord[] shortcuts)
        {
            var command = new Command(name, name, name, name, name, null, null, true, null, null);
            return new Action(command, null, checkable, true, name, name, null, null, shortcuts);
        }

        /// <summary>The caller's strategy: records the requests it handles.</summary>
        internal class RecordingStrategy : IActionStrategy
        {
            /// <summary>
            /// Every request passed to Invoke, in arrival order; tests count the entries and
            /// inspect the handler control and event source of the first.
            /// </summary>
            public readonly List<ActionRequest> Requests = new List<ActionRequest>();

            /// <summary>
            /// Records the request and always reports success, so any dispatch result the tests see
            /// as Succeeded comes from reaching this strategy.
            /// </summary>
            public ActionResponse Invoke(ActionRequest actionRequest)
            {
                Requests.Add(actionRequest);
                return ActionResponse.Succeeded;
            }
        }

        /// <summary>The caller's event source, raised as a button would raise it.</summary>
        private class ClickSource : ActionModelActionEventSource
        {
            public ClickSource(object eventSource, ActionModel actionModel) : base(eventSource, actionModel) { }

            /// <summary>
            /// Exposes the protected OnActionPerformed so a test can fire the action as if the
            /// wrapped button had been clicked.
            /// </summary>
            public void Raise() { OnActionPerformed(); }
        }

        /// <summary>
        /// The strategy is bound on the panel but the event is raised from its child button. The
        /// test expects the dispatcher to climb from the button to the panel, reporting the panel
        /// as HandlerControl and the button as EventSource.
        /// </summary>
        [Fact]
        public void RaisedActionReachesTheStrategyBoundOnAParentControl()
        {
            var action = CreateAction("save");
            var model = new ActionModel(action);
            using (var panel = new Panel())
            {
                var button = new Button();
                panel.Controls.Add(button);
                var strategy = new RecordingStrategy();
                var handler = new ActionHandler();
                handler.BindActionStrategy(action, strategy);
                ActionDispatcher.Instance.BindActionHandler(panel, handler);
                var source = new ClickSource(button, model);
                ActionDispatcher.Instance.RegisterActionEventSource(source);
                try
                {
                    source.Raise();
                    Assert.Single(strategy.Requests);
                    Assert.Same(panel, strategy.Requests[0].HandlerControl);
                    Assert.Same(button, strategy.Requests[0].EventSource);

                    // With the model disabled the second raise must not reach the strategy, so the
                    // request count stays at one.
                    model.Enabled = false;
                    source.Raise();
                    Assert.Single(strategy.Requests);
                }
                finally { ActionDispatcher.Instance.UnregisterActionEventSource(source); }
            }
        }

        /// <summary>
        /// With a handler bound but no scope registered, the request comes back NotHandled. Once a
        /// scope holding the model is registered on the panel, the same request succeeds, fires
        /// Performed once and reaches the strategy once.
        /// </summary>
        [Fact]
        public void DispatchActionFindsTheModelThroughTheRegisteredScope()
        {
            var action = CreateAction("print");
            var model = new ActionModel(action);
            int performed = 0;
            model.Performed += (s, e) => performed++;
            using (var panel = new Panel())
            {
                var inner = new TextBox();
                panel.Controls.Add(inner);
                var strategy = new RecordingStrategy();
                var handler = new ActionHandler();
                handler.BindActionStrategy(action, strategy);
                ActionDispatcher.Instance.BindActionHandler(panel, handler);

                // The request uses a separate Action instance built with the same name; the later
                // assertions expect it to resolve to the model and strategy bound to the first
                // instance.
                var request = new ActionRequest(CreateAction("print"), inner, null, EventArgs.Empty);
                Assert.Same(ActionResponse.NotHandled, ActionDispatcher.Instance.DispatchAction(request));

                var scope = new ActionScope();
                scope.AddActionModel(model);
                // The request's control is the inner TextBox, so this lookup succeeds only by
                // reaching the scope registered on its parent panel.
                ActionScopeManager.Instance[panel] = scope;

                Assert.Equal(ActionResult.Succeeded, ActionDispatcher.Instance.DispatchAction(request).Result);
                Assert.Equal(1, performed);
                Assert.Single(strategy.Requests);
                // A fresh panel with no parent and no registration has no scope, while a panel
                // inside the form finds the scope registered on the form.
                Assert.Null(ActionScopeManager.Instance.FindActionScope(new Panel()));
                using (var form = new Form())
                {
                    form.Controls.Add(new Panel());
                    ActionScopeManager.Instance[form] = scope;
                    Assert.Same(scope, ActionScopeManager.Instance.FindActionScope(form.Controls[0]));
                }
            }
        }

        /// <summary>
        /// Converts the text "Control+K, C" into a two-step chord and feeds keys to
        /// ApplicationMessageFilter with the TextBox focused. The form is shown, the TextBox
        /// focused, messages pumped and Idle raised before FocusChangeNotifier is checked.
        /// </summary>
        [Fact]
        public void TwoKeyChordOnAFocusedControlPerformsItsAction()
        {
            var chord = (KeyChord)TypeDescriptor.GetConverter(typeof(KeyChord)).ConvertFromString("Control+K, C");
            var action = CreateAction("comment", false, chord);
            var model = new ActionModel(action);
            var strategy = new RecordingStrategy();
            using (var form = new Form())
            {
                var textBox = new TextBox();
                var panel = new Panel { Dock = DockStyle.Fill };
                panel.Controls.Add(textBox);
                form.Controls.Add(panel);
                var scope = new ActionScope();
                scope.AddActionModel(model);
                ActionScopeManager.Instance[panel] = scope;
                var handler = new ActionHandler();
                handler.BindActionStrategy(action, strategy);
                ActionDispatcher.Instance.BindActionHandler(form, handler);
                // Registers the action's chord with the shared chord processor so the message
                // filter can match it.
                ActionKeyChordProcessor.Instance.RegisterActionKeyChords(action);
                FocusChangeNotifier focus = FocusChangeNotifier.Instance;
                form.Show();
                textBox.Focus();
                Application.DoEvents();
                Application.RaiseIdle(EventArgs.Empty);
                Assert.Same(textBox, focus.FocusedControl);

                Func<Keys, bool> press = keys =>
                {
                    // The modifier travels in the key code, as no real Control key is held here.
                    Message message = Message.Create(textBox.Handle, 0x100, (IntPtr)(int)keys, IntPtr.Zero);
                    return ((IMessageFilter)ApplicationMessageFilter.Instance).PreFilterMessage(ref message);
                };

                // First Control+K is consumed; X breaks the pending chord and is not consumed; a
                // lone C then matches nothing; a fresh Control+K followed by C completes the chord
                // and both are consumed.
                Assert.True(press(Keys.Control | Keys.K));
                Assert.False(press(Keys.X));
                Assert.False(press(Keys.C));
                Assert.True(press(Keys.Control | Keys.K));
                Assert.True(press(Keys.C));
                // Lets the request arrive after PreFilterMessage returns by polling up to 50 times
                // at 10 ms, about half a second, with message pumping between checks.
                for (int i = 0; i < 50 && strategy.Requests.Count == 0; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    Application.DoEvents();
                }
                Assert.Single(strategy.Requests);
            }
        }

        /// <summary>
        /// Checking the second model unchecks the first and moves CheckedAction to it. After first
        /// is moved to index 1 and removed, checking it again leaves second checked and still the
        /// group's choice.
        /// </summary>
        [Fact]
        public void ActionGroupKeepsOneCheckedModelAndForgetsRemovedOnes()
        {
            var group = new ActionGroup("g", "g", "g", "g", "g", null, null, true, ActionGroupSeparationDisplayStyle.None, true);
            var first = new ActionModel(CreateAction("first", true));
            var second = new ActionModel(CreateAction("second", true));
            group.Elements.Add(first, null);
            group.Elements.Add(second, null);

            first.Checked = true;
            second.Checked = true;
            Assert.Same(second, group.CheckedAction);
            Assert.False(first.Checked);

            group.Elements.SetIndex(first, 1);
            group.Elements.Remove(first);
            first.Checked = true;
            Assert.Same(second, group.CheckedAction);
            Assert.True(second.Checked);
        }

        /// <summary>
        /// Each row gives a formula over numbered facts, the facts that are true and the expected
        /// result. For "1 and not (2 or 3)" with facts {1, 3}: 1 is true, (2 or 3) is true, not
        /// makes it false, so the and gives false. For "not (1) and 2" with no facts the result is
        /// false, so not applies to (1) alone and not to the whole and.
        /// </summary>
        [Theory]
        [InlineData("1 and not (2 or 3)", new[] { 1 }, true)]
        [InlineData("1 and not (2 or 3)", new[] { 1, 3 }, false)]
        [InlineData("not (1) and 2", new int[0], false)]
        [InlineData("not (1) and 2", new[] { 2 }, true)]
        [InlineData("not (1 or 2) and 3", new int[0], false)]
        [InlineData("not (1 or 2) and 3", new[] { 3 }, true)]
        [InlineData("not 1 or 2", new[] { 1 }, false)]
        public void ActionStateFormulaEvaluatesFacts(string formula, int[] facts, bool expected)
        {
            var stateFormula = new ActionStateFormula(CreateAction("a"), ActionStateProperty.Enabled, formula);
            Assert.Equal(expected, stateFormula.Evaluate(facts));
        }

        /// <summary>
        /// An operand following an operand, a trailing operator and an unmatched closing
        /// parenthesis are each rejected with FormatException when the formula is constructed.
        /// </summary>
        [Fact]
        public void MalformedFormulaIsRefused()
        {
            Assert.Throws<FormatException>(() => new ActionStateFormula(CreateAction("a"), ActionStateProperty.Enabled, "1 2"));
            Assert.Throws<FormatException>(() => new ActionStateFormula(CreateAction("a"), ActionStateProperty.Enabled, "1 and"));
            Assert.Throws<FormatException>(() => new ActionStateFormula(CreateAction("a"), ActionStateProperty.Enabled, "1)"));
        }

        /// <summary>
        /// The enum values are the numbers formulas use, so "1 and 2" refers to Selected and
        /// Editable.
        /// </summary>
        private enum Fact { Selected = 1, Editable = 2 }

        private class SelectionStateSource : ConfigurableStateSource
        {
            /// <summary>
            /// Declares the facts this source tracks.
            /// </summary>
            protected override IList GetFactList() { return new object[] { Fact.Selected, Fact.Editable }; }

            public void Set(Fact fact, bool on)
            {
                // A set fact takes its enum number as value and a cleared fact takes null.
                // NotifyIfFactsChanged then publishes the change, and the test reads the model
                // right after each call.
                SetFactValue(fact, on ? (int?)(int)fact : null);
                NotifyIfFactsChanged();
            }
        }

        /// <summary>The caller's processor: its models come from one scope.</summary>
        private class ScopeStateFactsProcessor : AbstractStateFactsProcessor
        {
            private readonly ActionScope _Scope;
            private readonly IStateSource _Source;

            public ScopeStateFactsProcessor(ActionScope scope, IStateSource source) { _Scope = scope; _Source = source; }

            /// <summary>
            /// Always reports the one source passed in as active.
            /// </summary>
            public override IStateSource ActiveStateSource { get { return _Source; } }

            /// <summary>
            /// Resolves every action through the one scope, whichever source asks.
            /// </summary>
            protected override ActionModel GetActionModel(Action action, IStateSource stateSource) { return _Scope.GetActionModel(action); }
        }

        /// <summary>
        /// Enabled follows "1 and 2", so it is true only while Selected and Editable are both set.
        /// </summary>
        [Fact]
        public void StateFactsProcessorEnablesModelsWhenFactsChange()
        {
            var action = CreateAction("delete");
            var model = new ActionModel(action);
            var scope = new ActionScope();
            scope.AddActionModel(model);
            var source = new SelectionStateSource();
            var processor = new ScopeStateFactsProcessor(scope, source);
            processor.RegisterStateSource(source, new[] { new ActionStateFormula(action, ActionStateProperty.Enabled, "1 and 2") });

            source.Set(Fact.Selected, true);
            Assert.False(model.Enabled);
            source.Set(Fact.Editable, true);
            Assert.True(model.Enabled);
            source.Set(Fact.Selected, false);
            Assert.False(model.Enabled);

            // After disposal, Selected is set again while Editable is still set, so the formula
            // would hold. The model is still expected to stay disabled, showing the disposed
            // source no longer drives it.
            source.Dispose();
            source.Set(Fact.Selected, true);
            Assert.False(model.Enabled);
        }

        /// <summary>
        /// "Control+K, C" parses into two key steps. The chord's own ToString text parses back to
        /// an equal chord, and an empty chord's text parses to an empty chord.
        /// </summary>
        [Fact]
        public void KeyChordTextRoundTrips()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(KeyChord));
            var chord = (KeyChord)converter.ConvertFromString("Control+K, C");

            Assert.Equal(new KeyChord(new[] { Keys.Control | Keys.K, Keys.C }), chord);
            Assert.Equal(chord, converter.ConvertFromString(chord.ToString()));
            Assert.Empty((KeyChord)converter.ConvertFromString(new KeyChord().ToString()));
        }
    }
}
