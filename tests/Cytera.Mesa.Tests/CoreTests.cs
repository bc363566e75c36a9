/*
 * Tests for the non-GUI parts of the library: change events on the observable list and dictionary,
 * stream opening by URL protocol, an in-memory object stream, deep cloning, unique-name
 * generation, set comparison, logging of console output to a file with pruning of old logs, and
 * path handling and copying in the configuration store. Each test builds its own objects. The
 * configuration tests supply an in-memory store whose branches share one node table, so a write
 * through a branch is visible from the store that made it. The logger test redirects the
 * process-wide console and puts the writers back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cytera.Mesa.Collections;
using Cytera.Mesa.ConfigurationStore;
using Cytera.Mesa.Io;
using Cytera.Mesa.Util;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void BetterListRaisesChangeEvents()
        {
            var list = new BetterList<string>();
            var log = new List<string>();
            // Each handler appends a line, so the log records both the order of events and the
            // index and value each one reports.
            list.Inserted += (s, e) => log.Add("inserted " + e.Index + " " + e.Value);
            list.Removed += (s, e) => log.Add("removed " + e.Index + " " + e.Value);
            list.Set += (s, e) => log.Add("set");
            list.Cleared += (s, e) => log.Add("cleared");

            list.Add("a");
            list.Insert(0, "b");
            // After Add("a") and Insert(0, "b") the list is b, a, so index 1 holds "a". Replacing
            // it must raise only Set, not Removed followed by Inserted.
            list[1] = "c";
            // "b" is still at index 0, so the Removed event reports index 0.
            list.Remove("b");
            list.Clear();

            Assert.Equal(new[] { "inserted 0 a", "inserted 0 b", "set", "removed 0 b", "cleared" }, log);
        }

        [Fact]
        public void BetterDictionaryRaisesEventsAndDropsDisposedEntries()
        {
            var dictionary = new BetterDictionary<string, DisposeNotifier>();
            var log = new List<string>();
            dictionary.Added += (s, e) => log.Add("added " + e.Key);
            dictionary.Set += (s, e) => log.Add("set " + e.Key);
            dictionary.Removed += (s, e) => log.Add("removed " + e.Key);
            var first = new DisposeNotifier();
            var second = new DisposeNotifier();

            dictionary.Add("a", first);
            // Assigning an absent key through the indexer is expected to raise Set, not Added.
            dictionary["b"] = second;
            // Only the value is disposed and the dictionary is not touched, yet the test expects
            // key "a" to disappear and Removed to be raised for it.
            first.Dispose();

            Assert.False(dictionary.ContainsKey("a"));
            Assert.Same(second, dictionary["b"]);
            Assert.Equal(new[] { "added a", "set b", "removed a" }, log);
        }

        [Fact]
        public void DisposedValueLeavesEveryKeyStillHoldingIt()
        {
            var dictionary = new BetterDictionary<string, DisposeNotifier>();
            var shared = new DisposeNotifier();
            // One value is stored under three keys, so a single dispose can affect several
            // entries.
            foreach (string key in new[] { "a", "b", "c" }) dictionary.Add(key, shared);
            // This removal and the replacement of "b" happen before the Removed handler is
            // attached, so neither shows up in the recorded keys.
            dictionary.Remove("a");
            dictionary["b"] = new DisposeNotifier();
            var removed = new List<string>();
            dictionary.Removed += (s, e) => removed.Add(e.Key);

            // At this point only "c" still maps to the shared value: "a" was removed and "b" now
            // holds a different notifier.
            shared.Dispose();

            Assert.Equal(new[] { "c" }, removed);
            Assert.Equal(new[] { "b" }, dictionary.Keys);
        }
    }

    public class IoTests
    {
        /// <summary>
        /// A fresh factory is built for each call. It dispatches a URL to either the file handler
        /// or the resource handler.
        /// </summary>
        private static UrlStreamFactory CreateFactory()
        {
            return new UrlStreamFactory(new IProtocolStreamFactory[] { new FileStreamFactory(), new ResourceStreamFactory() });
        }

        [Fact]
        public void UrlStreamFactoryReadsFilesAndResourcesByProtocol()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "hello");
            try
            {
                // The protocol is written in upper case, so the test expects the prefix to match
                // regardless of case.
                using (var reader = new StreamReader(CreateFactory().CreateStream("FILE:" + path)))
                    Assert.Equal("hello", reader.ReadToEnd());

                // A resource URL names the assembly, then '#', then the manifest resource name.
                using (Stream stream = CreateFactory().CreateStream("resource:Cytera.Mesa#Cytera.Mesa.Gui.Controls.Resources.Images.UpDownTextControl.ArrowUp.png"))
                {
                    var header = new byte[4];
                    stream.Read(header, 0, 4);
                    // These four bytes start the PNG file signature, which shows that the embedded
                    // image was read as it is stored.
                    Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, header);
                }
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void UrlStreamFactoryErrorPaths()
        {
            // A missing file gives null rather than an exception.
            Assert.Null(CreateFactory().CreateStream("file:" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".none")));
            // Text without a protocol prefix is rejected as an argument error.
            Assert.Throws<ArgumentException>(() => CreateFactory().CreateStream("no-protocol"));
            // A syntactically valid protocol with no registered handler is also an argument error.
            Assert.Throws<ArgumentException>(() => CreateFactory().CreateStream("http:x"));
            // A missing resource in an existing assembly throws IOException, unlike a missing
            // file.
            Assert.Throws<IOException>(() => CreateFactory().CreateStream("resource:Cytera.Mesa#Missing.png"));
            // A factory with no protocol handlers is refused when it is constructed.
            Assert.Throws<ArgumentException>(() => new UrlStreamFactory(new IProtocolStreamFactory[0]));
        }

        [Fact]
        public void MemoryObjectStreamReadsToTheEnd()
        {
            var stream = new MemoryObjectStream(new object[] { 1, "two" });
            var read = new List<object>();
            while (!stream.IsEnd()) read.Add(stream.ReadObject());

            // Count reports the total number of objects, the same two that the loop read until
            // IsEnd.
            Assert.Equal(2, stream.Count);
            Assert.Equal(new object[] { 1, "two" }, read);
        }
    }

    public class UtilTests
    {
        [Serializable]
        private class Node
        {
            public string Name;
            public Node Next;
        }

        [Fact]
        public void ObjectGraphClonerMakesADeepCopy()
        {
            var original = new Node { Name = "a", Next = new Node { Name = "b" } };
            // This closes a cycle, original to b and back to original, so a copy that followed
            // references blindly would never finish.
            original.Next.Next = original;

            var copy = (Node)ObjectGraphCloner.CloneObjectGraph(original);

            Assert.NotSame(original, copy);
            Assert.NotSame(original.Next, copy.Next);
            Assert.Equal("b", copy.Next.Name);
            // The cycle is rebuilt inside the copy: b's Next points to the copied root, not to the
            // original.
            Assert.Same(copy, copy.Next.Next);
        }

        [Fact]
        public void UniqueNameGeneratorNumbersTakenNames()
        {
            var taken = new HashSet<string> { "Report", "Report (2)" };
            var generator = new UniqueNameGenerator();

            // The predicate returns true for a free name. "Report" and "Report (2)" are taken, so
            // the first free numbered form is "Report (3)".
            Assert.Equal("Report (3)", generator.GenerateUniqueName("Report", (name, args) => !taken.Contains(name)));
            // A name that is already free comes back unchanged, with no number added.
            Assert.Equal("Other", generator.GenerateUniqueName("Other", (name, args) => !taken.Contains(name)));
        }

        [Fact]
        public void CompareSetsLooksPastDuplicates()
        {
            // The duplicates in B collapse to {x}, which is a proper subset of {x, y}.
            Assert.Equal(SetUtils.SetComparisonType.BSubsetOfA, SetUtils.CompareSets(new[] { "x", "y" }, new[] { "x", "x" }).Type);
            // Duplicates in A do not stop the two sets from comparing as equal.
            Assert.Equal(SetUtils.SetComparisonType.Equal, SetUtils.CompareSets(new[] { "x", "x", "y" }, new[] { "x", "y" }).Type);
        }

        /// <summary>
        /// NoInlining keeps this body out of the test method, so Logger is first referenced only
        /// when this method runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitLogger(string path)
        {
            // The final assertion expects two files matching the pattern to remain after pruning.
            Logger.Init(path, 2, "app-*.log");
        }

        [Fact]
        public void LoggerCopiesConsoleToFileAndConsoleAndPrunesOldLogs()
        {
            TextWriter originalOut = Console.Out, originalError = Console.Error;
            var console = new StringWriter();
            string directory = Path.Combine(Path.GetTempPath(), "mesa-log-" + Guid.NewGuid());
            Directory.CreateDirectory(directory);
            // With these two older logs plus app-3.log there are three matching files, one more
            // than the limit of 2, so one must be pruned.
            File.WriteAllText(Path.Combine(directory, "app-1.log"), "old");
            File.WriteAllText(Path.Combine(directory, "app-2.log"), "old");
            string logPath = Path.Combine(directory, "app-3.log");
            try
            {
                Console.SetOut(console);
                // Logger keeps the console writer it finds when its type is first used, so the
                // first use sits in a method compiled only after the console is redirected.
                InitLogger(logPath);
                Console.WriteLine("first line");
                // the same path again: the old logger lets go of the file
                Logger.Init(logPath, 2, "app-*.log");
                Console.WriteLine("second line");
                // This moves logging to a file that does not match the pattern, away from
                // app-3.log, before that file is read below.
                Logger.Init(Path.Combine(directory, "other.txt"), 2, "app-*.log");
            }
            finally
            {
                // Both writers are restored, so later tests in the same process write to the real
                // console again.
                Console.SetOut(originalOut);
                Console.SetError(originalError);
            }

            string logged = File.ReadAllText(logPath);
            Assert.True(logged.Contains("first line"), "log: [" + logged + "]");
            Assert.Contains("second line", logged);
            // Output still reaches the console writer, not only the file.
            Assert.True(console.ToString().Contains("first line"), "console: [" + console + "]");
            // app-1.log is the one pruned. other.txt does not match the pattern and is not
            // counted.
            Assert.Equal(new[] { "app-2.log", "app-3.log" },
                Directory.GetFiles(directory, "app-*.log").Select(Path.GetFileName).OrderBy(n => n).ToArray());
        }
    }

    public class ConfigurationStoreTests
    {
        /// <summary>The caller's backend: nodes held in memory, shared by a store and its branches.</summary>
        private class MemoryStore : ConfigurationStore.ConfigurationStore
        {
            private class Node
            {
                public string Value;
                public Dictionary<string, string> Attributes = new Dictionary<string, string>();
            }

            /// <summary>
            /// Keys are canonical absolute paths. The same dictionary is passed to every branch, so
            /// all branches see each other's nodes.
            /// </summary>
            private readonly Dictionary<string, Node> _Nodes;
            private readonly string _RootPath;

            public MemoryStore(string rootPath) : this(rootPath, new Dictionary<string, Node>()) { }

            private MemoryStore(string rootPath, Dictionary<string, Node> nodes)
            {
                _RootPath = rootPath;
                _Nodes = nodes;
            }

            private Node GetNode(string path, bool create)
            {
                // Canonicalizing first makes "opts", "opts/" and "./opts" resolve to one key.
                path = CanonicalizePath(path);
                Node node;
                // When a node is missing and create is false, null is returned and nothing is
                // added.
                if (!_Nodes.TryGetValue(path, out node) && create) _Nodes[path] = node = new Node();
                return node;
            }

            /// <summary>
            /// Takes the text after the last '/', so "/app/ui" gives "ui".
            /// </summary>
            public override string Name { get { return _RootPath.Substring(_RootPath.LastIndexOf('/') + 1); } }
            public override string RootPath { get { return _RootPath; } }
            public override string[] SubPaths
            {
                get
                {
                    // Keys below the root give their first segment after it. For root "/src", the
                    // key "/src/window/size" gives "window". Distinct removes repeats from deeper
                    // keys.
                    return _Nodes.Keys.Where(k => k.StartsWith(_RootPath + "/"))
                        .Select(k => k.Substring(_RootPath.Length + 1).Split('/')[0]).Distinct().ToArray();
                }
            }
            public override string GetValue(string path) { Node n = GetNode(path, false); return n == null ? null : n.Value; }
            public override void SetValue(string path, string val) { GetNode(path, true).Value = val; }
            public override void Delete(string path) { _Nodes.Remove(CanonicalizePath(path)); }
            public override string[] GetAttributeNames(string path) { Node n = GetNode(path, false); return n == null ? null : n.Attributes.Keys.ToArray(); }
            public override string GetAttributeValue(string path, string attributeName) { return GetNode(path, false).Attributes[attributeName]; }
            public override void SetAttributeValue(string path, string attributeName, string attributeValue) { GetNode(path, true).Attributes[attributeName] = attributeValue; }
            public override bool PathExists(string path) { return GetNode(path, false) != null; }
            /// <summary>
            /// The branch reuses the same node table and only changes the root used to resolve
            /// relative paths.
            /// </summary>
            public override IConfigurationStore GetBranch(string path) { return new MemoryStore(CanonicalizePath(path), _Nodes); }
            /// <summary>
            /// This store raises no change events, so registration does nothing.
            /// </summary>
            public override void RegisterValueChangedEventHandler(string path, ConfigurationValueChangedEventHandler handler) { }
            public override void UnregisterValueChangedEventHandler(string path, ConfigurationValueChangedEventHandler handler) { }
        }

        [Fact]
        public void CanonicalizePathResolvesRelativeAndParentPaths()
        {
            var store = new MemoryStore("/app/ui");

            Assert.Equal("/app/ui/x", store.CanonicalizePath("x"));
            Assert.Equal("/app/ui/x", store.CanonicalizePath("./x"));
            Assert.Equal("/app/ui", store.CanonicalizePath("."));
            // An absolute "/" resolves to "/app", and ".." cannot climb above it, as the "/app/.."
            // case also shows.
            Assert.Equal("/app", store.CanonicalizePath("/"));
            Assert.Equal("/app/y", store.CanonicalizePath("../y"));
            // Doubled delimiters, "." segments and a trailing delimiter are all dropped.
            Assert.Equal("/app/a/b", store.CanonicalizePath("/app//a/./b/"));
            Assert.Equal("/app", store.CanonicalizePath("/app/.."));
            Assert.Null(store.CanonicalizePath(null));
        }

        [Fact]
        public void TrailingDelimiterNamesTheSameNode()
        {
            var store = new MemoryStore("/app/ui");

            // The trailing delimiter is removed during canonicalization, so the value lands on the
            // same node that "opts" names.
            store.SetValue("opts/", "on");

            Assert.Equal("on", store.GetValue("opts"));
            Assert.Equal("/app/x", store.CanonicalizePath("/app/x/"));
        }

        [Fact]
        public void CopyStoreCopiesValuesAttributesAndSubPaths()
        {
            IConfigurationStore source = new MemoryStore("/src");
            source.SetValue("root value");
            // The overloads without a path act on the store's own root node, as the matching reads
            // on the target confirm.
            source.SetAttributeValue("colour", "blue");
            source.SetValue("window/size", "10");
            // The node "window" has no value of its own; setting the attribute creates it.
            source.SetAttributeValue("window", "state", "max");

            IConfigurationStore target = new MemoryStore("/dst");
            target.CopyStore(source);

            Assert.Equal("root value", target.GetValue());
            Assert.Equal("blue", target.GetAttributeValue("colour"));
            Assert.Equal("10", target.GetValue("window/size"));
            Assert.Equal("max", target.GetAttributeValue("window", "state"));
            // The branch shares the target's node table, so it sees the copied value at the
            // relative path "size".
            Assert.Equal("10", target.GetBranch("window").GetValue("size"));
        }
    }
}
