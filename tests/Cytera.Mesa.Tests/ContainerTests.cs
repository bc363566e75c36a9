/*
 * Runs GUI-level xUnit checks on data containers, data transfers, synchronization, data models and
 * text finders through small test subclasses defined here. Each test builds list boxes bound by
 * Bind, or a store, source or finder subclass, drives the public API and checks the data that
 * results. The clipboard and drag transfers live on the shared DataTransferManager singleton and
 * are installed only by the first test that finds them missing, so tests that use them share that
 * state. The clipboard test needs a shown window and sends WM_DRAWCLIPBOARD by hand to the
 * clipboard viewer's handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Cytera.Mesa.Data;
using Cytera.Mesa.Data.Model;
using Cytera.Mesa.Data.Store;
using Cytera.Mesa.Gui;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.DataContainer;
using Cytera.Mesa.Gui.DataContainer.DataTransfer;
using Cytera.Mesa.Gui.DataContainer.Synchronization;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;
using Cytera.Mesa.Gui.TextFinder;
using Cytera.Mesa.Io;
using Cytera.Verde.Gui.DataContainer.Synchronization;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class ContainerTests
    {
        /// <summary>
        /// Used only to send the clipboard viewer window a WM_DRAWCLIPBOARD, as Windows would on a
        /// clipboard change.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Plain data type for the list tests; ToString returns Text.
        /// </summary>
        public class Note
        {
            public string Text;
            public override string ToString() { return Text; }
        }

        /// <summary>
        /// The data type that containers and transfers match against to accept Notes; its display
        /// strategy also feeds the item factory in Bind.
        /// </summary>
        private static readonly DataType NoteType = new DataType("note", "Note", "Note", "Note", "Note", null, null, true,
            typeof(Note), "note", "notes", new ReflectionDataDisplayStrategy(null, null, -1, null, ""), 1);

        /// <summary>The caller's container: a DataListBox's items and selection.</summary>
        private class ListBoxContainer : DataListContainer
        {
            /// <summary>
            /// GetDataReferenceIndex maps a point to a list index, and the update calls go to the
            /// ListBox; Sort and EnsureDataReferenceVisible do nothing, so item order stays exactly
            /// as each test sets it.
            /// </summary>
            public ListBoxContainer(DataListBox listBox) : base(listBox, NoteType, listBox.DataList, listBox.SelectedDataList) { }
            public override int GetDataReferenceIndex(Point point) { return ((ListBox)Control).IndexFromPoint(point); }
            public override void BeginUpdate() { ((ListBox)Control).BeginUpdate(); }
            public override void EndUpdate() { ((ListBox)Control).EndUpdate(); }
            public override void Sort() { }
            protected override void EnsureDataReferenceVisible(IDataReference dataReference) { }
        }

        private static DataListBox CreateListBox()
        {
            return Bind(new DataListBox());
        }

        /// <summary>
        /// MultiExtended lets several notes be selected, and AllowDrop is needed for the drag test.
        /// DataList must be set before SelectedDataList, whose factory reads listBox.DataList, so
        /// selected references are taken from the list's own references instead of being created
        /// anew.
        /// </summary>
        private static DataListBox Bind(DataListBox listBox)
        {
            listBox.SelectionMode = SelectionMode.MultiExtended;
            listBox.AllowDrop = true;
            listBox.DataList = new DataSet(new DefaultDataReferenceList(listBox.Items), new DefaultDataDisplayItemFactory(NoteType.DataDisplayStrategy));
            listBox.SelectedDataList = new DataSet(new SelectionDataReferenceList(), new DataListDataReferenceFactory(listBox.DataList));
            return listBox;
        }

        /// <summary>
        /// Creates new Note objects on each call, so equal texts still give distinct objects.
        /// </summary>
        private static Note[] Notes(params string[] texts) { return texts.Select(t => new Note { Text = t }).ToArray(); }

        /// <summary>
        /// Installs the clipboard transfer on the shared manager only when none exists, so every
        /// test gets the same instance.
        /// </summary>
        private static ClipboardDataTransfer Clipboard
        {
            get
            {
                if (DataTransferManager.Instance.ClipboardDataTransfer == null)
                    DataTransferManager.Instance.InstallClipboardDataTransfer(new ClipboardDataTransfer(new DataList(new DefaultDataReferenceList(), new DataReferenceFactory())));
                return DataTransferManager.Instance.ClipboardDataTransfer;
            }
        }

        /// <summary>
        /// Walks one source list through select, move, cut, paste and copy into a second list, and
        /// checks the cut mark as the clipboard changes.
        /// </summary>
        [Fact]
        public void ListContainerSelectsMovesCutsCopiesAndPastes()
        {
            DataListBox source = CreateListBox(), target = CreateListBox();
            var sourceContainer = new ListBoxContainer(source);
            var targetContainer = new ListBoxContainer(target);
            // Only the source is registered, so it becomes the focused container once it has
            // focus; the target is used only through its container object.
            DataContainerManager.Instance[source] = sourceContainer;
            Note[] notes = Notes("a", "b", "c");
            var panel = new Panel();
            panel.Controls.Add(source);
            panel.Controls.Add(target);
            // Moves the target clear of the source inside the 300-pixel-wide panel.
            target.Left = 150;
            // The window stays shown only inside the using block; focus and the clipboard viewer
            // depend on it.
            using (StripTests.Show(panel, 300, 200))
            {
                sourceContainer.Data = notes;
                source.Focus();
                // Lets the pending focus messages run before the focused container is checked.
                Application.DoEvents();
                Assert.Same(sourceContainer, DataContainerManager.Instance.FocusedDataContainer);

                sourceContainer.SelectData(notes[0]);
                Assert.True(source.GetSelected(0));
                // Trace: [a, b, c] with a selected; moving to index 3, past the end, gives [b, c,
                // a].
                sourceContainer.MoveSelectedDataTo(3);
                Assert.Equal(new object[] { notes[1], notes[2], notes[0] }, (object[])sourceContainer.Data);
                sourceContainer.SelectAllData();
                Assert.Equal(3, source.SelectedDataList.Count);
                sourceContainer.DeselectAllData();
                // Deselecting keeps all 3 items, because the selection list does not dispose the
                // references it drops.
                Assert.Equal(3, source.DataList.Count);

                Clipboard.SetData(notes[1], new DataTransferDescriptor(sourceContainer, DataTransferActionType.Cut));
                var cutItem = (IDataDisplayItem)source.DataList.GetDataReferenceForData(notes[1]);
                // The cut note's display item in the source is marked as cut while the transfer
                // holds it.
                Assert.True(cutItem.IsCut);

                object pasted = targetContainer.GetAcceptableDataFromDataTransfer(Clipboard);
                targetContainer.AddData(pasted);
                // The target was empty, so the pasted note lands at index 0.
                Assert.Same(notes[1], target.DataList[0]);

                // Windows sends the viewer one WM_DRAWCLIPBOARD for the transfer's own clearing of
                // the clipboard, then one for the outside change.
                IntPtr viewer = ClipboardChangeNotifier.Instance.Handle;
                // 0x308 is the same value as Win32.WM_DRAWCLIPBOARD; after this first message the
                // cut mark is still set.
                SendMessage(viewer, 0x308, IntPtr.Zero, IntPtr.Zero);
                Assert.True(cutItem.IsCut);
                SendMessage(viewer, 0x308, IntPtr.Zero, IntPtr.Zero);
                // The second message counts as an outside change: the cut mark goes and the
                // clipboard transfer holds no data.
                Assert.False(cutItem.IsCut);
                Assert.Null(Clipboard.Data);

                // Copies two notes; the target then has 1 + 2 = 3 items, and a copy marks nothing
                // in the source as cut.
                Clipboard.SetData(new object[] { notes[0], notes[2] }, new DataTransferDescriptor(sourceContainer, DataTransferActionType.Copy));
                targetContainer.AddData(targetContainer.GetAcceptableDataFromDataTransfer(Clipboard));
                Assert.Equal(3, target.DataList.Count);
                Assert.False(((IDataDisplayItem)source.DataList.GetDataReferenceForData(notes[0])).IsCut);
            }
        }

        /// <summary>
        /// Exposes the protected OnDragOver; the data argument is unused and the DataObject is
        /// empty, so the resulting Effect reflects only the shared drag transfer.
        /// </summary>
        private class DropListBox : DataListBox
        {
            public DragEventArgs Over(object data)
            {
                var e = new DragEventArgs(new System.Windows.Forms.DataObject(), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                OnDragOver(e);
                return e;
            }
        }

        [Fact]
        public void DragTransferCarriesDataToAnAcceptingContainer()
        {
            // Installs the drag transfer on the shared manager only when none exists.
            if (DataTransferManager.Instance.DragDataTransfer == null)
                DataTransferManager.Instance.InstallDragDataTransfer(new DragDataTransfer(new DataList(new DefaultDataReferenceList(), new DataReferenceFactory())));
            var target = (DropListBox)Bind(new DropListBox());
            // The container is not kept; the assertions below rely on it reacting to the list
            // box's drag over once built.
            new ListBoxContainer(target);

            // A Note described as typeof(Note) with Copy is accepted as Copy; a string described
            // as typeof(string) gets None.
            DataTransferManager.Instance.DragDataTransfer.SetData(Notes("x")[0], new DataTransferDescriptor(typeof(Note), 0, false, DataTransferActionType.Copy));
            Assert.Equal(DragDropEffects.Copy, target.Over(null).Effect);

            DataTransferManager.Instance.DragDataTransfer.SetData("not a note", new DataTransferDescriptor(typeof(string), 0, false, DataTransferActionType.Copy));
            Assert.Equal(DragDropEffects.None, target.Over(null).Effect);
        }

        /// <summary>The caller's data source: a list in memory that reports its changes.</summary>
        private class ListSource : AbstractDataSource
        {
            /// <summary>
            /// Adds, Moves and Removes count only calls made through the data source API, so they
            /// show whether the synchronizer echoed a change back.
            /// </summary>
            public readonly List<object> Items = new List<object>();
            public int Adds, Moves, Removes;
            public override bool SupportsGetAllData { get { return true; } }
            public override bool SupportsAddData { get { return true; } }
            public override bool SupportsRemoveData { get { return true; } }
            public override bool SupportsMoveData { get { return true; } }
            public override object GetAllData() { return Items.ToArray(); }
            /// <summary>
            /// The context is cast to int, so every caller must pass the insertion index.
            /// </summary>
            public override void AddData(object data, object context) { Adds++; Items.Insert((int)context, data); }
            public override void RemoveData(object data, object context) { Removes++; Items.Remove(data); }
            public override void MoveData(object data, object context) { Moves++; Items.Remove(data); Items.Insert((int)context, data); }
            /// <summary>
            /// Outside changes edit Items directly and raise the event, without touching the
            /// counters.
            /// </summary>
            public void AddFromOutside(object data) { Items.Add(data); OnDataAdded(new DataSourceEventArgs(data, Items.Count - 1)); }
            public void MoveFromOutside(object data, int index) { Items.Remove(data); Items.Insert(index, data); OnDataMoved(new DataSourceEventArgs(data, index)); }
        }

        /// <summary>
        /// Changes from the source must reach the container without coming back as calls, and each
        /// container change must reach the source exactly once.
        /// </summary>
        [Fact]
        public void SynchronizerKeepsContainerAndSourceInStepWithoutEcho()
        {
            DataListBox listBox = CreateListBox();
            var container = new ListBoxContainer(listBox);
            Note[] notes = Notes("a", "b", "c", "d");
            var source = new ListSource();
            source.Items.AddRange(notes.Take(2));

            // Building the synchronizer loads the source's 2 notes into the list.
            new DataListContainerSynchronizer(container, source);
            Assert.Equal(2, listBox.DataList.Count);

            source.AddFromOutside(notes[2]);
            source.MoveFromOutside(notes[2], 0);
            // Trace: adding c gives [a, b, c]; moving c to 0 gives [c, a, b]. All counters stay 0,
            // so nothing was echoed back.
            Assert.Equal(new object[] { notes[2], notes[0], notes[1] }, (object[])container.Data);
            Assert.Equal(0, source.Adds + source.Moves + source.Removes);

            container.AddData(notes[3]);
            container.MoveData(0, notes[1]);
            container.RemoveData(notes[0]);
            // Trace: adding d gives [c, a, b, d]; moving b to index 0 gives [b, c, a, d]; removing
            // a gives [b, c, d]. Each call reached the source once.
            Assert.Equal(new object[] { notes[1], notes[2], notes[3] }, source.Items.ToArray());
            Assert.Equal(1, source.Adds);
            Assert.Equal(1, source.Moves);
            Assert.Equal(1, source.Removes);
        }

        private class Record
        {
            /// <summary>
            /// Nullable so an unsaved record can have no id.
            /// </summary>
            public int? Id;
            public string Name;
        }

        private class RecordIdentifier : IDataIdentifier
        {
            public object Identify(object data) { return ((Record)data).Id; }
        }

        /// <summary>The caller's store: raises its change and delete events.</summary>
        private class RecordStore : ICachingDataStore
        {
            public readonly List<object> Cached = new List<object>();
            public event DataChangedEventHandler DataChanged;
            public event DataDeletedEventHandler DataDeleted;
            /// <summary>
            /// Raises DataChanged from old to new record, as a store does after a save or rename.
            /// </summary>
            public void Change(Record oldRecord, Record newRecord) { DataChanged(this, new DataChangedEventArgs(oldRecord, newRecord)); }
            public void Delete(object id) { if (DataDeleted != null) DataDeleted(this, new DataDeletedEventArgs(id)); }
            public object Cache(object data) { Cached.Add(data); return data; }
            /// <summary>
            /// Drops every cached record whose Id equals the given id.
            /// </summary>
            public void Flush(object id) { Cached.RemoveAll(d => Equals(((Record)d).Id, id)); }
            public bool SupportsCache { get { return true; } }
            public bool SupportsFlush { get { return true; } }
            public bool SupportsRefresh { get { return false; } }
            public object Refresh(object id) { throw new NotSupportedException(); }
            public Type DataType { get { return typeof(Record); } }
            public bool SupportsCreate { get { return false; } }
            public bool SupportsCreateWithArguments { get { return false; } }
            public bool SupportsGetByName { get { return false; } }
            public bool SupportsGetMany { get { return false; } }
            public bool SupportsGetAll { get { return false; } }
            public bool SupportsOpenDataStream { get { return false; } }
            public bool SupportsIdentify { get { return true; } }
            public object Create() { throw new NotSupportedException(); }
            public object Create(object[] arguments) { throw new NotSupportedException(); }
            public object Get(object id) { throw new NotSupportedException(); }
            public object GetByName(string name) { throw new NotSupportedException(); }
            public object[] GetMany(IEnumerable ids) { throw new NotSupportedException(); }
            public object[] GetAll() { throw new NotSupportedException(); }
            public IObjectStream OpenDataStream(object descriptor, object sortField, object sortOrder) { throw new NotSupportedException(); }
            public object Save(object data) { return data; }
            public object Identify(object data) { return ((Record)data).Id; }
        }

        /// <summary>
        /// Shows that the manager shares one model per id, follows the store's change and delete
        /// events, releases a model with its last listener and stops following the store after
        /// Dispose.
        /// </summary>
        [Fact]
        public void DataModelManagerSharesModelsAndFollowsItsStore()
        {
            var store = new RecordStore();
            var manager = new DataModelManager(typeof(Record), new RecordIdentifier(), store, true);
            var first = new Record { Id = 1, Name = "one" };
            DataModel model = manager.GetModelForData(first);
            // A different Record object with the same Id 1 gets the same model.
            Assert.Same(model, manager.GetModelForData(new Record { Id = 1, Name = "one" }));
            var seen = new List<object>();
            DataChangedEventHandler handler = (s, e) => seen.Add(e.NewData);
            model.DataChanged += handler;

            var renamed = new Record { Id = 1, Name = "uno" };
            store.Change(first, renamed);
            Assert.Same(renamed, model.Data);
            Assert.Contains(renamed, seen);

            var unsaved = new Record { Name = "new" };
            DataModel unsavedModel = manager.GetModelForData(unsaved);
            var saved = new Record { Id = 2, Name = "new" };
            // The unsaved record has a null Id; the change to a record with Id 2 makes the same
            // model reachable under id 2.
            store.Change(unsaved, saved);
            Assert.Same(unsavedModel, manager.GetModel(2));

            store.Delete(2);
            Assert.Null(manager.GetModel(2));

            model.DataChanged -= handler;
            // Removing the last handler releases model 1, and the store's cache ends up empty.
            Assert.Null(manager.GetModel(1));
            Assert.Empty(store.Cached);

            manager.Dispose();
            DataModel third = manager.GetModelForData(new Record { Id = 3 });
            store.Delete(3);
            // After Dispose the manager no longer handles the store's delete, so model 3 remains.
            Assert.Same(third, manager.GetModel(3));
        }

        /// <summary>The caller's finder over a text box.</summary>
        private class TextBoxFinder : TextFinder
        {
            public readonly List<bool> WorkingSeen = new List<bool>();
            /// <summary>
            /// Where the next search starts; it moves past each match and goes back to 0 on reset.
            /// </summary>
            private int _Position;
            public TextBoxFinder(TextBox textBox) : base(textBox) { }
            private TextBox Box { get { return (TextBox)Control; } }
            public override bool IsReset { get { return _Position == 0; } }
            protected override bool FindInner(string pattern, bool next, bool ignoreSelection, bool skipReadOnly, TextFinderFlags flags)
            {
                // Records Working during each inner call, so the test can check that it is true
                // while the finder works.
                WorkingSeen.Add(Working);
                var comparison = (flags & TextFinderFlags.MatchCase) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                // MatchCase picks an ordinal search, otherwise case is ignored.
                int index = Box.Text.IndexOf(pattern, _Position, comparison);
                if (index < 0) return false;
                Box.Select(index, pattern.Length);
                _Position = index + pattern.Length;
                return true;
            }
            protected override void ReplaceInner(string pattern, string replacement, bool next, bool ignoreSelection, TextFinderFlags flags) { }
            protected override void ReplaceAllInner(string pattern, string replacement, TextFinderFlags flags)
            {
                WorkingSeen.Add(Working);
                Box.Text = Box.Text.Replace(pattern, replacement);
            }
            protected override void ResetInner() { _Position = 0; }
        }

        /// <summary>
        /// Checks that a finder registered on a panel is found for a child text box, and that
        /// Working is true during each inner call and false afterwards.
        /// </summary>
        [Fact]
        public void TextFinderIsFoundForAChildAndKeepsWorkingRight()
        {
            var panel = new Panel();
            var textBox = new TextBox { Text = "one Two one" };
            panel.Controls.Add(textBox);
            var finder = new TextBoxFinder(textBox);
            TextFinderManager.Instance[panel] = finder;

            // The text box itself has no finder; the lookup finds the one registered on its parent
            // panel.
            Assert.Same(finder, TextFinderManager.Instance.FindTextFinder(textBox));
            // Trace: "two" ignoring case matches "Two" at index 4, and the next search starts at
            // 7.
            Assert.True(finder.Find("two", true, false, false, TextFinderFlags.None));
            // From position 7 only " one" is left, so the second search finds nothing.
            Assert.False(finder.Find("two", true, false, false, TextFinderFlags.None));
            // Expected false for an empty pattern, although FindInner itself would match an empty
            // string at any position.
            Assert.False(finder.Find("", true, false, false, TextFinderFlags.None));
            finder.Reset();
            // After Reset the search starts at 0 again, but an exact-case search for "two" does
            // not match "Two".
            Assert.False(finder.Find("two", true, false, false, TextFinderFlags.MatchCase));
            finder.ReplaceAll("one", "1", TextFinderFlags.None);

            Assert.Equal("1 Two 1", textBox.Text);
            // The failed search left the position at 0, so the finder still counts as reset.
            Assert.True(finder.IsReset);
            Assert.All(finder.WorkingSeen, working => Assert.True(working));
            Assert.False(finder.Working);
            // Wildcards shares no bit with MatchCase or WholeWord.
            Assert.Equal(TextFinderFlags.None, (TextFinderFlags.MatchCase | TextFinderFlags.WholeWord) & TextFinderFlags.Wildcards);
        }
    }
}
