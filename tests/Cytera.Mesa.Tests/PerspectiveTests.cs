/*
 * Drives the perspective layer. A PerspectiveModel with a Left pane and a Main document pane is
 * bound to a caller's PerspectiveControl subclass inside a shown PerspectiveWindow, and views are
 * opened through AddView with a preferred pane. TextViewControlFactory creates a TextBox-backed
 * ViewControl per view model and remembers it. Tests can therefore find the control a view got,
 * check that it moved rather than being recreated, and count creations. The tests cover pane
 * placement, activation events, maximizing panes, hiding emptied panes and strips, status-driven
 * title changes, cancellable closing, and a data view's title and disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cytera.Mesa.Gui;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Controls.Perspective;
using Cytera.Mesa.Gui.Controls.Perspective.DataView;
using Cytera.Mesa.Gui.DataReference;
using Xunit;
using View = Cytera.Mesa.Gui.Controls.Perspective.View;

namespace Cytera.Mesa.Tests
{
    public class PerspectiveTests
    {
        /// <summary>The caller's view control factory: a text box per view.</summary>
        internal class TextViewControlFactory : IViewControlFactory
        {
            /// <summary>
            /// Maps each view model to the last control made for it; GetCreated returns null for a
            /// view that never got one, and RemoveCreated forgets an entry.
            /// </summary>
            private readonly Dictionary<ViewModel, ViewControl> _Created = new Dictionary<ViewModel, ViewControl>();
            public int CreatedCount;

            public ViewControl Create(ViewModel viewModel)
            {
                // Counts every call, including a repeat for the same view model, so
                // TransferredViewKeepsItsViewControl can prove a transfer made no second control.
                CreatedCount++;
                var viewControl = new ViewControl { ContentControl = new TextBox { Text = viewModel.Name }, ViewModel = viewModel };
                _Created[viewModel] = viewControl;
                return viewControl;
            }

            public ViewControl GetCreated(ViewModel viewModel)
            {
                ViewControl viewControl;
                return _Created.TryGetValue(viewModel, out viewControl) ? viewControl : null;
            }

            public void RemoveCreated(ViewModel viewModel) { _Created.Remove(viewModel); }
        }

        internal static readonly Pane Left = new Pane(PaneType.Vertical, 0, "Left");
        internal static readonly Pane Main = new Pane(PaneType.Document, 0, "Main");

        /// <summary>
        /// Passes name for all five string arguments, and passes true as the eleventh argument only
        /// when the preferred pane is Main.
        /// </summary>
        internal static View CreateView(string name, Pane pane)
        {
            return new View(name, name, name, name, name, null, null, true, pane, false, pane == Main, 1);
        }

        /// <summary>A caller's subclass, in another assembly and namespace than the library.</summary>
        private class CallerPerspectiveControl : PerspectiveControl
        {
            public CallerPerspectiveControl(IViewControlFactory factory) : base(factory, null) { }
        }

        private class Window : IDisposable
        {
            public readonly TextViewControlFactory Factory = new TextViewControlFactory();
            public readonly PerspectiveModel Model = new PerspectiveModel(new Perspective("p", "P", "P", "P", "P", null, null, true), Orientation.Horizontal);
            public readonly PaneModel LeftPane = new PaneModel(Left), MainPane = new PaneModel(Main);
            public readonly PerspectiveControl Control;
            public readonly PerspectiveWindow Form;

            public Window()
            {
                // Each pane is both added to the model's elements and bound with BindToPaneModel
                // before the control receives the model.
                foreach (PaneModel pane in new[] { LeftPane, MainPane })
                {
                    Model.Elements.Add(pane);
                    Model.BindToPaneModel(pane);
                }
                Control = new CallerPerspectiveControl(Factory) { PerspectiveModel = Model };
                // BaseTitleText is the fixed part of the window title;
                // AddViewPutsViewsIntoTheirPreferredPanes checks that the active view's title also
                // appears in it.
                Form = new PerspectiveWindow(Control, null, null) { BaseTitleText = "App" };
                Form.Show();
                Application.DoEvents();
            }

            /// <summary>
            /// Wraps a new View in a ViewModel, lets AddView place it by its preferred pane, and
            /// pumps messages before returning.
            /// </summary>
            public ViewModel Open(string name, Pane pane)
            {
                var viewModel = new ViewModel(CreateView(name, pane));
                Model.AddView(viewModel);
                Application.DoEvents();
                return viewModel;
            }

            public void Dispose() { Form.Dispose(); }
        }

        [Fact]
        public void AddViewPutsViewsIntoTheirPreferredPanes()
        {
            using (var window = new Window())
            {
                var opened = new List<ViewModel>();
                window.Model.ViewOpened += (s, e) => opened.Add(e.ViewModel);

                ViewModel tree = window.Open("Tree", Left);
                ViewModel doc = window.Open("Doc", Main);

                // ViewOpened fires once per AddView, in call order.
                Assert.Equal(new[] { tree, doc }, opened);
                Assert.Same(window.LeftPane, window.Model.FindViewPane(tree));
                Assert.Same(window.MainPane, window.Model.FindViewPane(doc));
                // The view's control is looked up only after FullyActivate and DoEvents. The test
                // then finds it inside the Main pane control and the view's title in the window
                // text.
                doc.FullyActivate();
                Application.DoEvents();
                ViewControl docControl = window.Factory.GetCreated(doc);
                Assert.NotNull(docControl);
                Assert.True(window.MainPane.PaneControl.Contains(docControl));
                Assert.Contains(doc.Title, window.Form.Text);
            }
        }

        [Fact]
        public void ActivatingViewsAndPanesRaisesTheirEvents()
        {
            using (var window = new Window())
            {
                ViewModel tree = window.Open("Tree", Left);
                ViewModel doc = window.Open("Doc", Main);
                int paneChanges = 0, viewChanges = 0;
                window.Model.ActivePaneChanged += (s, e) => paneChanges++;
                window.Model.ActiveViewChanged += (s, e) => viewChanges++;

                // Activating tree makes Left the active pane. Activating doc moves both the active
                // pane and the active view to Main and leaves Left inactive. The event counts are
                // only bounded below.
                tree.FullyActivate();
                Assert.Same(window.LeftPane, window.Model.ActivePane);
                doc.FullyActivate();
                Assert.Same(window.MainPane, window.Model.ActivePane);
                Assert.Same(doc, window.Model.ActiveView);
                Assert.True(paneChanges >= 2);
                Assert.True(viewChanges >= 2);
                Assert.False(window.LeftPane.Active);
            }
        }

        [Fact]
        public void MaximizingOnePaneMinimizesTheOthers()
        {
            using (var window = new Window())
            {
                window.Open("Doc", Main);
                // Maximizing Main minimizes Left, and restoring Main to Normal brings Left back to
                // Normal.
                window.MainPane.WindowState = FormWindowState.Maximized;
                Assert.Equal(FormWindowState.Minimized, window.LeftPane.WindowState);

                window.MainPane.WindowState = FormWindowState.Normal;
                Assert.Equal(FormWindowState.Normal, window.LeftPane.WindowState);
            }
        }

        [Fact]
        public void PanesAndStripsHideOnceEmptied()
        {
            using (var window = new Window())
            {
                window.Open("Tree", Left);
                Assert.True(window.LeftPane.Visible);
                // Clearing the Left pane's views hides that pane.
                window.LeftPane.Views.Clear();
                Assert.False(window.LeftPane.Visible);
            }

            // Checks a strip without any window: it is visible while it holds a pane and hidden
            // once its last element is removed.
            var strip = new PaneStripModel(Orientation.Vertical);
            var document = new PaneModel(Main);
            strip.Elements.Add(document);
            Assert.True(strip.Visible);
            strip.Elements.Remove(document);
            Assert.False(strip.Visible);
        }

        [Fact]
        public void StatusChangesRetitleTheShortTitle()
        {
            var viewModel = new ViewModel(CreateView("Doc", Main));
            int changes = 0;
            viewModel.ShortTitleWithStatusIndicatorsChanged += (s, e) => changes++;
            // Each of the two status changes raises ShortTitleWithStatusIndicatorsChanged once,
            // giving exactly 2.
            viewModel.Modified = true;
            viewModel.ReadOnly = true;
            Assert.Equal(2, changes);
        }

        [Fact]
        public void WindowWithoutPerspectiveCloses()
        {
            // A window whose control has no PerspectiveModel still shows, closes and raises
            // FormClosed.
            var form = new PerspectiveWindow(new CallerPerspectiveControl(new TextViewControlFactory()), null, null);
            bool closed = false;
            form.FormClosed += (s, e) => closed = true;
            form.Show();
            Application.DoEvents();
            form.Close();
            Assert.True(closed);
        }

        [Fact]
        public void ClosingAViewCanBeCancelled()
        {
            using (var window = new Window())
            {
                ViewModel doc = window.Open("Doc", Main);
                var closed = new List<ViewModel>();
                window.Model.ViewClosed += (s, e) => closed.Add(e.ViewModel);
                bool cancel = true;
                // The handler reads cancel at close time, so the same subscription first vetoes
                // the close and then allows it.
                doc.Closing += (s, e) => e.Cancel = cancel;

                // A vetoed close surfaces as AbortedException from CloseView; the view stays in
                // Main and ViewClosed is not raised.
                Assert.Throws<AbortedException>(() => window.Model.CloseView(doc));
                Assert.Same(window.MainPane, window.Model.FindViewPane(doc));
                Assert.Empty(closed);

                cancel = false;
                // The allowed close raises ViewClosed once and detaches the view, so FindViewPane
                // returns null.
                window.Model.CloseView(doc);
                Assert.Equal(new[] { doc }, closed);
                Assert.Null(window.Model.FindViewPane(doc));
            }
        }

        [Fact]
        public void TransferredViewKeepsItsViewControl()
        {
            using (var window = new Window())
            {
                ViewModel doc = window.Open("Doc", Main);
                doc.FullyActivate();
                Application.DoEvents();
                ViewControl viewControl = window.Factory.GetCreated(doc);

                // Moves doc from Main's pane control to Left's. The same ViewControl ends up
                // inside Left, and the factory was called only once.
                window.MainPane.PaneControl.TransferView(doc, window.LeftPane.PaneControl);
                Application.DoEvents();

                Assert.Same(window.LeftPane, window.Model.FindViewPane(doc));
                Assert.Same(viewControl, window.Factory.GetCreated(doc));
                Assert.True(window.LeftPane.PaneControl.Contains(viewControl));
                Assert.Equal(1, window.Factory.CreatedCount);
            }
        }

        private class Item
        {
            public string Name;
            public override string ToString() { return Name; }
        }

        /// <summary>
        /// Builds the title from Prefix, a space and the data's ToString. Rename changes the prefix
        /// and raises the change event, so the model picks up the new title.
        /// </summary>
        private class NameTitleProvider : DefaultDataViewTitleProvider
        {
            public string Prefix = "Item";
            public override string DataViewTitle { get { return Prefix + " " + DataViewModel.Data; } }
            public void Rename(string prefix) { Prefix = prefix; OnDataViewTitleChanged(EventArgs.Empty); }
        }

        /// <summary>The caller's reference factory, keeping the last reference it made.</summary>
        private class RecordingReferenceFactory : IDataReferenceFactory
        {
            /// <summary>
            /// Keeps the last reference so the test can dispose the data's reference directly.
            /// </summary>
            public IDataReference Last;
            public IDataReference CreateDataReference(object data) { return Last = new DataReference(data); }
            public IDataReference[] CreateDataReferenceArray(int size) { return new IDataReference[size]; }
        }

        [Fact]
        public void DataViewTitleFollowsDataAndProviderAndDisposesWithItsData()
        {
            var factory = new RecordingReferenceFactory();
            // DataReferenceFactory is set before Data, so the item's reference comes from the
            // recording factory and is left in Last.
            var model = new DataViewModel(CreateView("Detail", Main), typeof(Item)) { DataReferenceFactory = factory };
            model.Data = new Item { Name = "pump" };
            // With no provider set, the title is the data's ToString, " - " and the view title,
            // giving "pump - Detail".
            Assert.Equal("pump - Detail", model.Title);

            var provider = new NameTitleProvider();
            model.DataViewTitleProvider = provider;
            // The provider's "Item pump" replaces the data part, and Rename alone turns the title
            // into "Part pump - Detail".
            Assert.Equal("Item pump - Detail", model.Title);
            provider.Rename("Part");
            Assert.Equal("Part pump - Detail", model.Title);

            int providerDisposals = 0;
            provider.Disposed += (s, e) => providerDisposals++;
            // Disposing the data's reference disposes the model, disposes the provider exactly
            // once, and clears the model's provider.
            factory.Last.Dispose();

            Assert.True(model.IsDisposed);
            Assert.Equal(1, providerDisposals);
            Assert.Null(model.DataViewTitleProvider);
        }
    }
}
