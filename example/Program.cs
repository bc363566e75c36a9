/*
 * Builds a Windows Forms window split into an explorer pane and a document pane, with two tool bar
 * actions and a status bar. The explorer is a folder tree whose selected folder drives a streamed
 * file list through FolderFiles. The document view is a form, grouped by category, that edits a
 * Contact through reflection. ViewFactory builds each view's content by calling the delegate given
 * in Main. Tool bar buttons raise their actions through ButtonActionSource, and the actions are
 * bound to Strategy instances that write the action's name into the status label named
 * StatusLabelControl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Cytera.Mesa.Gui;
using Cytera.Mesa.Gui.Action;
using Cytera.Mesa.Gui.Action.Handle;
using Cytera.Mesa.Gui.Action.Source;
using Cytera.Mesa.Gui.Controls;
using Cytera.Mesa.Gui.Controls.DataListView;
using Cytera.Mesa.Gui.Controls.DataTreeView;
using Cytera.Mesa.Gui.Controls.FormView;
using Cytera.Mesa.Gui.Controls.FormView.Pluggable;
using Cytera.Mesa.Gui.Controls.FormView.Pluggable.Data;
using Cytera.Mesa.Gui.Controls.FormView.Pluggable.Editor;
using Cytera.Mesa.Gui.Controls.Perspective;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.DataReference.Collections;
using Cytera.Mesa.Io;
using Action = Cytera.Mesa.Gui.Action.Action;
using View = Cytera.Mesa.Gui.Controls.Perspective.View;

namespace Cytera.Mesa.Example
{
    /// <summary>The data the form edits.</summary>
    public class Contact
    {
        /// <summary>
        /// Each Field in CreateContactForm loads these starting values into its editor when the
        /// form is built.
        /// </summary>
        public string Name { get; set; } = "Ada";
        public int? Age { get; set; } = 36;
        public string Country { get; set; } = "Norway";
        public string Photo { get; set; } = "";
    }

    /// <summary>A folder of the explorer: its sub-folders load when it expands, its files list on the right.</summary>
    public class Folder
    {
        public string Name { get; set; }
        /// <summary>
        /// A field, not a property; the root folders keep 0.
        /// </summary>
        public int Depth;
        /// <summary>
        /// Built anew on each read, with new Folder objects every time. A folder at Depth 2 or less
        /// gets three children named from its own name: A at depth 0 gives A.1, A.2 and A.3, down
        /// to A.1.1.1 at depth 3, which has none. So a root has three levels under it.
        /// </summary>
        public Folder[] Children { get { return Depth > 2 ? new Folder[0] : Enumerable.Range(1, 3).Select(i => new Folder { Name = Name + "." + i, Depth = Depth + 1 }).ToArray(); } }
        public override string ToString() { return Name; }
    }

    /// <summary>
    /// One row of the file list, whose Name and Size are read by the list's two reflection columns.
    /// </summary>
    public class FileEntry
    {
        public string Name { get; set; }
        public int Size { get; set; }
    }

    /// <summary>Edits a text field's value: its data where it has a display item factory, else its text.</summary>
    internal class TextFieldEditor : AbstractTextEditorPlugin
    {
        public TextFieldEditor(TextControl textControl) : base(textControl) { }
        /// <summary>
        /// Editors with a display item factory, such as ComboBoxControl, which sets one in its
        /// constructor, hold the value as Data. The others take it as text, so their value must
        /// then be a string or null.
        /// </summary>
        public override void SetEditorValue(object value) { if (TextControl.DataDisplayItemFactory != null) TextControl.Data = value; else TextControl.Text = (string)value; }
        /// <summary>
        /// Reads from the same place SetEditorValue writes to, so a value read back matches what
        /// the editor holds.
        /// </summary>
        public override object GetEditorValue() { return TextControl.DataDisplayItemFactory != null ? TextControl.Data : TextControl.Text; }
    }

    /// <summary>Raises a button's action when it is clicked.</summary>
    internal class ButtonActionSource : ReflectionActionModelActionEventSource
    {
        /// <summary>
        /// Each click reports the action through OnActionPerformed; the base class is given the
        /// button and its action model.
        /// </summary>
        public ButtonActionSource(ButtonControl button, ActionModel model) : base(button, model) { button.Click += (s, e) => OnActionPerformed(); }
    }

    /// <summary>
    /// Action strategy that runs a delegate for the request and shows the text the delegate returns
    /// in the status bar.
    /// </summary>
    internal class Strategy : IActionStrategy
    {
        private readonly Func<ActionRequest, string> _Run;
        public Strategy(Func<ActionRequest, string> run) { _Run = run; }
        public ActionResponse Invoke(ActionRequest request)
        {
            // The first argument matches the Name given to the status label in Main; a delegate
            // returning "Save" shows as "Ran: Save".
            PerspectiveWindow.UpdateStatusBarLabelControl("StatusLabelControl", "Ran: " + _Run(request), null, null);
            // Reports success whatever the delegate returned, as long as it did not throw.
            return ActionResponse.Succeeded;
        }
    }

    /// <summary>
    /// Creates each view's ViewControl with content from the delegate and keeps it per ViewModel,
    /// so GetCreated and RemoveCreated can find it later.
    /// </summary>
    internal class ViewFactory : IViewControlFactory
    {
        private readonly Dictionary<ViewModel, ViewControl> _Created = new Dictionary<ViewModel, ViewControl>();
        private readonly Func<View, Control> _Content;
        public ViewFactory(Func<View, Control> content) { _Content = content; }
        /// <summary>
        /// Creating again for the same ViewModel replaces the stored control with a new one built
        /// from fresh content.
        /// </summary>
        public ViewControl Create(ViewModel viewModel) { return _Created[viewModel] = new ViewControl { ContentControl = _Content(viewModel.View), ViewModel = viewModel }; }
        /// <summary>
        /// Null when no control was created for this model, or it has been removed.
        /// </summary>
        public ViewControl GetCreated(ViewModel viewModel) { ViewControl v; return _Created.TryGetValue(viewModel, out v) ? v : null; }
        public void RemoveCreated(ViewModel viewModel) { _Created.Remove(viewModel); }
    }

    internal class NameStrategies : IDataDisplayStrategyFactory
    {
        /// <summary>
        /// Each data reference gets its own strategy that displays its data's Name property.
        /// </summary>
        public IDataDisplayStrategy Create(IDataReference dataReference) { return new ReflectionDataTreeNodeDisplayStrategy(new[] { "Name" }, null, -1, -1, -1, -1, ""); }
    }

    /// <summary>
    /// One class plays three parts: a descriptor holding one Folder, the tree's factory that makes
    /// such a descriptor from the tree's selection, and the stream factory that turns a descriptor
    /// into file rows.
    /// </summary>
    internal class FolderFiles : AbstractDataListDescriptor, IDataTreeViewDataListDescriptorFactory, IObjectStreamFactory
    {
        public Folder Folder;
        public FolderFiles() : base(true) { }
        /// <summary>
        /// Accepts every data object.
        /// </summary>
        public override bool? ShouldContainData(object data) { return true; }
        /// <summary>
        /// Null unless the tree's selected data is a Folder, for example when nothing is selected.
        /// </summary>
        public IDataListDescriptor CreateDataListDescriptor(DataTreeView tree) { return tree.SelectedData is Folder ? new FolderFiles { Folder = (Folder)tree.SelectedData } : null; }
        public IObjectStream CreateObjectStream(object descriptor, object sortField, object sortOrder)
        {
            // The descriptor is cast to FolderFiles, so it must be one this class made.
            Folder folder = ((FolderFiles)descriptor).Folder;
            // Forty rows named after the folder, such as A.1-file3. Size is (i * 37) % 101, so
            // file1 is 37 and file3 is 111 % 101 = 10, always within 0 to 100.
            return new MemoryObjectStream(Enumerable.Range(1, 40).Select(i => (object)new FileEntry { Name = folder.Name + "-file" + i, Size = (i * 37) % 101 }).ToArray());
        }
    }

    internal static class Program
    {
        /// <summary>
        /// Shared by the pane models and the views in Main. Views name their pane by this instance,
        /// and SpringPercentage is chosen by comparing against it.
        /// </summary>
        private static readonly Pane Left = new Pane(PaneType.Vertical, 0, "Explorer");
        private static readonly Pane Document = new Pane(PaneType.Document, 0, "Document");

        /// <summary>
        /// Binds one Contact property to an editor through a reflection data plugin, tags it with a
        /// category, and loads the property's current value into the editor.
        /// </summary>
        private static PluggableFormViewElement Field(Contact contact, string property, string category, TextControl editor)
        {
            var data = new ReflectionDataPlugin(new DataReference(contact), property);
            // The attribute name must match the form model's CategoryAttribute, which
            // CreateContactForm sets to Category; that is how the elements are grouped.
            data.SetAttributeValue("Category", category);
            var element = new PluggableFormViewElement(data, new TextFieldEditor(editor));
            // Runs before the element joins a model, so the editor already shows the Contact's
            // value, such as 36 for Age.
            element.LoadValue();
            return element;
        }

        private static Control CreateContactForm()
        {
            // A new Contact on each call, so each form built here edits its own object.
            var contact = new Contact();
            // Text can be typed as well as chosen from the four items added next.
            var country = new ComboBoxControl(new DropDownWindow()) { TextEditable = true };
            country.Items.AddRange(new object[] { "Norway", "Sweden", "Finland", "Denmark" });
            // Grouping by the Category attribute gives three categories: Person, Address and
            // Files.
            var model = new FormViewModel { CategoryAttribute = "Category" };
            model.Elements.AddRange(new IFormViewElement[] {
                Field(contact, "Name", "Person", new TextControl()),
                Field(contact, "Age", "Person", new Int32TextControl { Minimum = 0, Maximum = 150 }),
                Field(contact, "Country", "Address", country),
                Field(contact, "Photo", "Files", new FileBrowserTextControl()) });
            return new FormViewControl { FormViewModel = model };
        }

        /// <summary>
        /// Builds the folder tree and the file list beside it; selecting a folder lets FolderFiles
        /// make that folder's descriptor and stream its files.
        /// </summary>
        private static Control CreateExplorer()
        {
            var tree = new DataTreeView();
            // Sub-folders are taken from each Folder's Children property.
            var provider = new DataTreeNodeSubDataProvider(new ISubDataProvider[] { new ReflectionSubDataProvider("Children", null, "Children") });
            // The map applies the provider only to data of type Folder; node names come from
            // NameStrategies.
            var nodes = new DataTreeNodeFactory(tree, new NameStrategies(), new DataTreeNodeSubDataProviderMap(new Hashtable { { typeof(Folder), provider } }), true);
            // The tree's data list writes its references into tree.Nodes through the node factory.
            tree.DataList = new DataSet(new DefaultDataReferenceList(tree.Nodes), nodes);
            // Two root folders, A and B, both at Depth 0.
            tree.DataList.AddRange(new object[] { new Folder { Name = "A" }, new Folder { Name = "B" } });
            var files = new FolderFiles();
            // The same FolderFiles instance serves as the tree's descriptor factory and, next, as
            // the list's stream factory.
            tree.DataListDescriptorFactory = files;

            var list = new StreamingDataListView(files, 10);
            foreach (string property in new[] { "Name", "Size" })
            {
                // Size gets the Int32 compare strategy and Name the string one; both columns read
                // their property by reflection.
                var column = new DataListViewColumnHeader(new ReflectionDataDisplayStrategy(new[] { property }, null, -1, null, ""),
                    property == "Size" ? (IDataListViewColumnDataCompareStrategy)new Int32ColumnDataCompareStrategy() : new AsStringColumnDataCompareStrategy()) { Name = property, Text = property, Width = 140 };
                list.AllColumns.Add(column);
                list.SetColumnVisiblility(column, true);
            }
            // The tree and the list are handed together to one control, which becomes the explorer
            // view's content.
            return new DataExplorerControl(tree, list);
        }

        /// <summary>
        /// Makes an Action whose texts all use the one name; a null shortcut gives no key chords.
        /// </summary>
        private static Action CreateAction(string name, string shortcut)
        {
            var command = new Command(name, name, name, name, name, null, null, true, null, null);
            // The shortcut string is parsed by KeyChord's type converter into a single chord.
            KeyChord[] chords = shortcut == null ? null : new[] { (KeyChord)TypeDescriptor.GetConverter(typeof(KeyChord)).ConvertFromString(shortcut) };
            return new Action(command, null, false, true, name, name, null, null, chords);
        }

        /// <summary>
        /// Windows Forms runs its UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();

            // Actions: two tool bar buttons, and "Control+K, S" for Save.
            Action save = CreateAction("Save", "Control+K, S"), refresh = CreateAction("Refresh", null);
            // The models, not the bare actions, go to the buttons and to the scope below.
            var saveModel = new ActionModel(save);
            var refreshModel = new ActionModel(refresh);
            var toolStrip = new ToolStripControl();
            // Pairs each action model with its button caption.
            foreach (var pair in new[] { Tuple.Create(saveModel, "Save"), Tuple.Create(refreshModel, "Refresh") })
            {
                var button = new ButtonControl(pair.Item2) { AutoSize = true };
                toolStrip.AddButtonControl(button);
                // Each button's action source is registered with the shared dispatcher.
                ActionDispatcher.Instance.RegisterActionEventSource(new ButtonActionSource(button, pair.Item1));
            }

            var statusStrip = new ToolStripControl { Name = "StatusBar" };
            // Its Name must stay StatusLabelControl, the name Strategy passes when it updates the
            // status bar.
            var statusLabel = new LabelControl("Ready") { Name = "StatusLabelControl" };
            statusStrip.VirtualControls.Add(statusLabel);
            statusStrip.SetWidthSpring(statusLabel, true);
            var statusBar = new StatusBarControl();
            statusBar.ToolStripControlContainer.AddToolStripControls(new[] { statusStrip });

            // The perspective: an explorer pane on the left and a document pane.
            var model = new PerspectiveModel(new Perspective("Main", "Main", "Main", "Main", "Main", null, null, true), Orientation.Horizontal);
            foreach (Pane pane in new[] { Left, Document })
            {
                // The two shares add up to 1: 0.35 for the explorer and 0.65 for the document.
                var paneModel = new PaneModel(pane) { SpringPercentage = pane == Left ? 0.35f : 0.65f };
                model.Elements.Add(paneModel);
                // Each pane model is added to the perspective's elements and bound to it.
                model.BindToPaneModel(paneModel);
            }
            // Each view names the pane it opens in: the explorer uses Left, and the contact view
            // uses Document.
            View explorerView = new View("Explorer", "Explorer", "Explorer", "Folders and files", "Folders and files", null, null, true, Left, true, false, 1);
            View contactView = new View("Contact", "Contact", "Contact", "A contact", "A contact", null, null, true, Document, true, true, 1);
            // Any view other than the explorer gets a fresh contact form, so each call makes new
            // content with a new Contact.
            var views = new ViewFactory(view => view == explorerView ? CreateExplorer() : CreateContactForm());
            var perspective = new PerspectiveControl(views, null) { PerspectiveModel = model };
            // The window holds the tool strip with the two buttons and the status bar with the
            // label that Strategy updates.
            var window = new PerspectiveWindow(perspective, new[] { toolStrip }, statusBar) { BaseTitleText = "Cytera.Mesa example" };

            // The actions' models in the window's scope, their handler on the window, the chord registered.
            var scope = new ActionScope();
            scope.AddActionModel(saveModel);
            scope.AddActionModel(refreshModel);
            // The scope is stored under the perspective control, so its models belong to that
            // control's subtree.
            ActionScopeManager.Instance[perspective] = scope;
            var handler = new ActionHandler();
            // Each action is bound to a Strategy that reports the action's name; neither delegate
            // reads the request.
            handler.BindActionStrategy(save, new Strategy(request => "Save"));
            handler.BindActionStrategy(refresh, new Strategy(request => "Refresh"));
            // The handler is bound on the window.
            ActionDispatcher.Instance.BindActionHandler(window, handler);
            // Only Save has chords; Refresh was made with none.
            ActionKeyChordProcessor.Instance.RegisterActionKeyChords(save);

            model.AddView(new ViewModel(explorerView));
            // The contact view's model is kept so it can be activated once the window shows.
            var contact = new ViewModel(contactView);
            model.AddView(contact);
            // Activation waits until the window has been shown.
            window.Shown += (s, e) => contact.FullyActivate();
            Application.Run(window);
        }
    }
}
