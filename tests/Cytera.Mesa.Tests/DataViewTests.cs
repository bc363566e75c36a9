/*
 * GUI tests for the data-bound WinForms controls: list box, list strip, tree view, streaming list
 * view, and the explorer that joins a tree to a list. Shared helpers build a small Row and Folder
 * model, a descriptor naming one folder's rows, a stream factory that serves those rows from
 * memory and counts how often it is asked, and list views with Name, Size and Date columns, each
 * with its own comparer. Controls are shown inside StripTests.Show using blocks. Asynchronous
 * loads are awaited by WaitFor, which pumps window messages until a condition holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Controls.DataListStrip;
using Cytera.Mesa.Gui.Controls.DataListView;
using Cytera.Mesa.Gui.Controls.DataTreeView;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;
using Cytera.Mesa.Io;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class DataViewTests
    {
        public class Row
        {
            public string Name { get; set; }
            public int Size { get; set; }
            public DateTime Date { get; set; }
            /// <summary>
            /// Returning Name gives the row a readable text wherever a view falls back to ToString.
            /// </summary>
            public override string ToString() { return Name; }
        }

        public class Folder
        {
            public string Name { get; set; }
            public Folder[] Children { get; set; }
            public Row[] Rows { get; set; }
        }

        /// <summary>The caller's descriptor: the rows of one folder.</summary>
        internal class FolderDescriptor : AbstractDataListDescriptor
        {
            public readonly Folder Folder;
            /// <summary>
            /// The second argument is the data to select once a load finishes; the streaming test
            /// passes rows[6] and expects it selected.
            /// </summary>
            public FolderDescriptor(Folder folder, object selected) : base(false, selected) { Folder = folder; }
            /// <summary>
            /// A row belongs to the list only if it is one of this folder's rows.
            /// </summary>
            public override bool? ShouldContainData(object data) { return Folder.Rows.Contains(data); }
        }

        /// <summary>The caller's stream factory: a folder's rows from memory.</summary>
        internal class RowStreamFactory : IObjectStreamFactory
        {
            /// <summary>
            /// Incremented on each stream request; the explorer test uses it to count how many
            /// loads started.
            /// </summary>
            public int Created;
            public IObjectStream CreateObjectStream(object descriptor, object sortField, object sortOrder)
            {
                Created++;
                // Sort field and order are ignored, so rows always arrive in their stored order.
                return new MemoryObjectStream(((FolderDescriptor)descriptor).Folder.Rows);
            }
        }

        /// <summary>The caller's strategy factory: folders by name.</summary>
        internal class FolderStrategyFactory : IDataDisplayStrategyFactory
        {
            public IDataDisplayStrategy Create(IDataReference dataReference)
            {
                // The same strategy is returned for every reference, showing each folder's Name as
                // its node text.
                return new ReflectionDataTreeNodeDisplayStrategy(new[] { "Name" }, null, -1, -1, -1, -1, "");
            }
        }

        internal class FolderDescriptorFactory : IDataTreeViewDataListDescriptorFactory
        {
            public IDataListDescriptor CreateDataListDescriptor(DataTreeView dataTreeView)
            {
                // Anything other than a Folder, including a null selection, yields no descriptor;
                // the explorer test expects the list to empty then.
                Folder folder = dataTreeView.SelectedData as Folder;
                return folder == null ? null : new FolderDescriptor(folder, null);
            }
        }

        /// <summary>Clicks a column as the header does.</summary>
        private class TestListView : StreamingDataListView
        {
            public TestListView(IObjectStreamFactory factory, int bufferSize) : base(factory, bufferSize) { }
            /// <summary>
            /// Calls the protected handler directly, so a column can be sorted without a real
            /// header click.
            /// </summary>
            public void ClickColumn(int column) { OnColumnClick(new ColumnClickEventArgs(column)); }
        }

        internal static DataListViewColumnHeader Column(string property, IDataListViewColumnDataCompareStrategy compare)
        {
            // Each column shows one property found by reflection and sorts with the comparer
            // passed in. Name and Text are both set to the property name.
            return new DataListViewColumnHeader(new ReflectionDataDisplayStrategy(new[] { property }, null, -1, null, ""), compare) { Name = property, Text = property };
        }

        internal static StreamingDataListView CreateRowListView(IObjectStreamFactory factory, int bufferSize)
        {
            var listView = new TestListView(factory, bufferSize);
            foreach (DataListViewColumnHeader column in new[] {
                Column("Name", new AsStringColumnDataCompareStrategy()),
                Column("Size", new Int32ColumnDataCompareStrategy()),
                Column("Date", new DateTimeColumnDataCompareStrategy()) })
            {
                listView.AllColumns.Add(column);
                // Columns are added in this order, so the indices used by the sort tests are 0
                // Name, 1 Size, 2 Date.
                listView.SetColumnVisiblility(column, true);
            }
            return listView;
        }

        internal static Row[] Rows(int count)
        {
            // Size is (i*7) % count, and 7 shares no factor with 5 or 10, so sizes are distinct.
            // For count 5 they run 0, 2, 4, 1, 3. Dates fall as i rises, so ascending date order
            // is the reverse of row order.
            return Enumerable.Range(0, count).Select(i => new Row { Name = "row" + i, Size = (i * 7) % count, Date = new DateTime(2026, 1, 1).AddDays(-i) }).ToArray();
        }

        private static void WaitFor(Func<bool> done)
        {
            // Up to 500 rounds of message pumping with a 5 ms sleep give background work roughly
            // 2.5 seconds or more; the assertion after the loop fails if the condition still does
            // not hold.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(done());
        }

        [Fact]
        public void DataListBoxShowsMovesAndRemovesData()
        {
            var listBox = new DataListBox();
            // The reference list is backed by the list box's own Items, so changes to the data
            // show up as list box items.
            listBox.DataList = new DataSet(new DefaultDataReferenceList(listBox.Items),
                new DefaultDataDisplayItemFactory(new ReflectionDataDisplayStrategy(new[] { "Name" }, null, -1, null, "")));
            Row[] rows = Rows(3);
            listBox.DataList.AddRange(rows);

            Assert.Equal(new[] { "row0", "row1", "row2" }, Enumerable.Range(0, 3).Select(listBox.GetItemText).ToArray());
            // Index 3 equals the count, so rows[0] moves to the end: row1, row2, row0.
            listBox.DataList.Move(3, rows[0]);
            Assert.Equal(new[] { "row1", "row2", "row0" }, Enumerable.Range(0, 3).Select(listBox.GetItemText).ToArray());
            listBox.DataList.Move(0, rows[0]);
            Assert.Same(rows[0], listBox.DataList[0]);
            // Both rows move to the end and keep their given order: row2, row0, row1.
            listBox.DataList.Move(3, new object[] { rows[0], rows[1] });
            Assert.Equal(new object[] { rows[2], rows[0], rows[1] }, listBox.DataList.Cast<object>().ToArray());
            listBox.DataList.Remove(rows[2]);
            Assert.Equal(new[] { "row0", "row1" }, Enumerable.Range(0, 2).Select(listBox.GetItemText).ToArray());
        }

        [Fact]
        public void ReferenceListTracksRangesWithNoHandlers()
        {
            var list = new DefaultDataReferenceList();
            var references = new[] { new DataReference("a"), new DataReference("b"), new DataReference("c") };
            var disposed = new HashSet<object>();
            foreach (DataReference reference in references) reference.Disposed += (s, e) => disposed.Add(s);
            list.AddRange(references);

            // Disposing a reference is expected to remove it from the list, even with no data
            // handlers set up.
            references[0].Dispose();
            Assert.Equal(new object[] { references[1], references[2] }, list.Cast<object>().ToArray());
            list.RemoveRange(new IDataReference[] { references[1], references[2] });
            // One reference was disposed by hand; the other two count as disposed only because
            // RemoveRange dropped them.
            Assert.Equal(3, disposed.Count);
        }

        [Fact]
        public void DataListStripSelectionAndSelectedDataListFollowEachOther()
        {
            var strip = new DataListStripControl();
            strip.DataList = new DataSet(new DefaultDataReferenceList(strip.Items),
                new DataListStripItemFactory(new ReflectionDataDisplayStrategy(new[] { "Name" }, null, -1, null, "")));
            // The selection list maps data to the references already held in the strip's DataList,
            // so it shares their items.
            strip.SelectedDataList = new DataSet(new SelectionDataReferenceList(), new DataListDataReferenceFactory(strip.DataList));
            Row[] rows = Rows(3);
            strip.DataList.AddRange(rows);

            ((ListStripItem)strip.DataList.GetDataReferenceForData(rows[1])).Selected = true;
            Assert.Equal(new object[] { rows[1] }, strip.SelectedDataList.Cast<object>().ToArray());

            strip.SelectedDataList.Add(rows[2]);
            // rows[1] stays selected, and adding rows[2] to the data list selects its item too.
            Assert.Equal(new[] { false, true, true }, strip.Items.GetValues().Select(item => item.Selected).ToArray());
            Assert.Equal(2, strip.SelectedDataList.Count);

            strip.SelectedDataList.Clear();
            Assert.Empty(strip.SelectedItems.GetValues());
        }

        [Fact]
        public void HistoryListKeepsNewestFirstWithinCapacity()
        {
            var history = new HistoryList(new DefaultDataReferenceList(), new DataReferenceFactory()) { MaxCapacity = 3 };
            foreach (string data in new[] { "a", "b", "c", "b", "d" })
            {
                history.Add(data);
            }
            // Trace with capacity 3: a; b a; c b a; re-adding b moves it to the front as b c a; d
            // then pushes a out, leaving d b c.
            Assert.Equal(new object[] { "d", "b", "c" }, history.Cast<object>().ToArray());
        }

        internal static DataTreeView CreateFolderTree(Folder root, SimpleSubDataProviderFilter filter)
        {
            var treeView = new DataTreeView();
            var provider = new DataTreeNodeSubDataProvider(new ISubDataProvider[] {
                new ReflectionSubDataProvider("children", filter == null ? null : new ISubDataProviderFilter[] { filter }, "Children") });
            // The provider is used for nodes whose data is a Folder.
            var map = new DataTreeNodeSubDataProviderMap(new Hashtable { { typeof(Folder), provider } });
            var factory = new DataTreeNodeFactory(treeView, new FolderStrategyFactory(), map, true);
            treeView.DataList = new DataSet(new DefaultDataReferenceList(treeView.Nodes), factory);
            treeView.DataList.Add(root);
            return treeView;
        }

        internal static Folder SampleFolders()
        {
            return new Folder
            {
                Name = "root",
                Rows = Rows(2),
                Children = new[] { new Folder { Name = "a", Rows = Rows(5), Children = new Folder[0] }, new Folder { Name = "b", Rows = Rows(3), Children = new Folder[0] } }
            };
        }

        [Fact]
        public void DataTreeViewLoadsChildrenOnExpandThroughItsFilter()
        {
            Folder root = SampleFolders();
            var filter = new SimpleSubDataProviderFilter("only b");
            filter.AddFilteredSubData(root.Children[1]);
            // The filter starts disabled, so the first expand shows every child.
            filter.Enabled = false;
            DataTreeView treeView = CreateFolderTree(root, filter);
            using (StripTests.Show(treeView, 200, 200))
            {
                TreeNode rootNode = treeView.Nodes[0];
                rootNode.Expand();
                Assert.Equal(new[] { "a", "b" }, rootNode.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());

                // Once the filter is enabled, only the data added to it, folder b, is expected
                // after the next expand.
                filter.Enabled = true;
                rootNode = treeView.Nodes[0];
                rootNode.Expand();
                Assert.Equal(new[] { "b" }, rootNode.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            }
        }

        [Fact]
        public void StreamingListLoadsInBatchesAndSelectsTheInitialData()
        {
            var factory = new RowStreamFactory();
            // A buffer of 4 over 10 rows should report progress at 4, 8 and then 10 items.
            StreamingDataListView listView = CreateRowListView(factory, 4);
            Row[] rows = Rows(10);
            var progress = new List<int>();
            RunWorkerCompletedEventArgs ended = null;
            listView.LoadProgressChanged += (s, e) => progress.Add(listView.Items.Count);
            // Cancelled loads are ignored, so only a finished load ends the wait.
            listView.LoadEnded += (s, e) => { if (!e.Cancelled) ended = e; };
            using (StripTests.Show(listView, 300, 200))
            {
                listView.StartLoad(new FolderDescriptor(new Folder { Rows = rows }, rows[6]));
                WaitFor(() => ended != null);

                Assert.Equal(new[] { 4, 8, 10 }, progress);
                Assert.Equal(10, listView.DataList.Count);
                Assert.Equal("row3", listView.Items[3].Text);
                // Sub-item 1 is the Size column.
                Assert.Equal(rows[6].Size.ToString(), listView.Items[6].SubItems[1].Text);
                Assert.Equal(new object[] { rows[6] }, listView.SelectedDataList.Cast<object>().ToArray());
                Assert.True(listView.Items[6].Selected);

                // Clearing the marker makes the next wait depend on the second load finishing.
                ended = null;
                listView.DataListViewItemSorter.Reset();
                listView.StartLoad(new FolderDescriptor(new Folder { Rows = rows }, null));
                WaitFor(() => ended != null);
                Assert.Equal(10, listView.DataList.Count);
            }
        }

        [Fact]
        public void ColumnClickSortsAndSecondClickReverses()
        {
            var listView = (TestListView)CreateRowListView(new RowStreamFactory(), 4);
            Row[] rows = Rows(5);
            using (StripTests.Show(listView, 300, 200))
            {
                listView.DataList.AddRange(rows);

                listView.ClickColumn(1);
                // The first click on Size sorts ascending: rows 0, 3, 1, 4, 2 by sizes 0, 1, 2, 3,
                // 4.
                Assert.Equal(rows.OrderBy(r => r.Size).ToArray(), listView.Items.Cast<DataListViewItem>().Select(i => i.Data).ToArray());
                listView.ClickColumn(1);
                Assert.Equal(rows.OrderByDescending(r => r.Size).ToArray(), listView.Items.Cast<DataListViewItem>().Select(i => i.Data).ToArray());
                listView.ClickColumn(2);
                // Dates fall with the row index, so ascending date order is rows 4 down to 0.
                Assert.Equal(rows.OrderBy(r => r.Date).ToArray(), listView.Items.Cast<DataListViewItem>().Select(i => i.Data).ToArray());

                // This column has no display or compare strategy. Sorting on it must still keep
                // all five items.
                var none = new DataListViewColumnHeader(null, null) { Name = "none" };
                listView.AllColumns.Add(none);
                listView.DataListViewItemSorter.PrimaryCompareColumnIndex = 3;
                listView.SortData();
                Assert.Equal(5, listView.Items.Count);

                listView.SetColumnVisiblility(none, true);
                listView.DataList.Add(new Row { Name = "extra" });
                Assert.Equal(6, listView.Items.Count);
                // Each item has one sub-item per visible column; the strategy-less column is now
                // the fourth.
                Assert.Equal(4, listView.Items[5].SubItems.Count);
            }
        }

        [Fact]
        public void DeselectingAllLeavesTheDataListWhole()
        {
            StreamingDataListView listView = CreateRowListView(new RowStreamFactory(), 4);
            Row[] rows = Rows(4);
            using (StripTests.Show(listView, 300, 200))
            {
                listView.DataList.AddRange(rows);
                listView.SelectedDataList.AddRange(new object[] { rows[1], rows[2] });
                Assert.Equal(2, listView.SelectedItems.Count);

                listView.SelectedItems.Clear();
                // Messages are pumped before the checks, so any queued selection notifications are
                // handled first.
                Application.DoEvents();

                Assert.Empty(listView.SelectedDataList);
                // Clearing the selection must not remove any data from the list.
                Assert.Equal(4, listView.DataList.Count);
                listView.Items[0].Selected = true;
                Assert.Equal(new object[] { rows[0] }, listView.SelectedDataList.Cast<object>().ToArray());
            }
        }

        [Fact]
        public void DataExplorerReloadsTheListOnTreeSelection()
        {
            Folder root = SampleFolders();
            DataTreeView treeView = CreateFolderTree(root, null);
            treeView.DataListDescriptorFactory = new FolderDescriptorFactory();
            // A delay of 1 keeps the wait between a tree selection and the list reload short.
            treeView.AfterSelectDelayTime = 1;
            var factory = new RowStreamFactory();
            StreamingDataListView listView = CreateRowListView(factory, 3);
            var explorer = new DataExplorerControl(treeView, listView);
            using (StripTests.Show(explorer, 400, 300))
            {
                treeView.Nodes[0].Expand();
                // The tree took the focus with nothing selected, so it drops the next selection
                // (on Windows that one is the automatic selection of the first node).
                treeView.SelectedData = root;
                treeView.SelectedData = root.Children[0];
                // Folder a has 5 rows; the wait also requires the load to have finished.
                WaitFor(() => listView.DataList.Count == 5 && !listView.Loading);

                treeView.SelectedData = root.Children[1];
                WaitFor(() => listView.DataList.Count == 3 && !listView.Loading);

                treeView.SelectedData = null;
                // A null selection gives no descriptor, so the list empties.
                WaitFor(() => listView.Items.Count == 0);
                treeView.SelectedData = root.Children[1];
                WaitFor(() => listView.Items.Count == 3 && !listView.Loading);
                Assert.Equal(3, listView.DataList.Count);
                // Three stream requests: folder a, folder b, and folder b again. The dropped root
                // selection and the null selection requested none.
                Assert.Equal(3, factory.Created);
            }
        }
    }
}
