using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Controls
{
  public class TextControl : StripControl
  {
    #region Private Member Variables

    private TextBox _TextBox;
    private TextBoxSubclass _TextBoxSubclass;
    private LabelControl _IconControl;
    private Rectangle _IconDragStartRectangle;
    private bool _IconDragStarted;
    private DataDisplayItem _DataDisplayItem;
    private IDataDisplayItemFactory _DataDisplayItemFactory;
    private bool _ApplyingDataDisplayItem;

    #endregion

    #region Non-Designer Generated Code

    /// <summary>
    /// Construct a new instance.
    /// </summary>
    public TextControl()
      : base()
    {
      _TextBox = new TextBox();
      _IconControl = new LabelControl();
      _TextBoxSubclass = new TextBoxSubclass(this);

      // Layout is suspended while children and spring settings are added; ResumeLayout(false)
      // defers the pass to the next natural layout.
      SuspendLayout();

      BackColor = SystemColors.Window;
      this.Border = new Border(1, Color.FromArgb(127, 157, 185));
      this.Padding = new Padding(1);

      // The icon is a virtual control drawn by the strip rather than a window child, so only the
      // text box is in Controls.
      VirtualControls.Add(_IconControl);

      Controls.Add(_TextBox);
      
      this.Size = new System.Drawing.Size(322, 20);
      // Tab focus goes to the inner box; OnEnter forwards focus there as well.
      this.TabStop = false;
      // 
      // _TextBox
      // 
      _TextBox.TabIndex = 0;
      _TextBox.Text = "";
      // Zero here is the WinForms text box maximum, not a lock on input.
      _TextBox.MaxLength = 0;
      _TextBox.BorderStyle = BorderStyle.None;

      //
      // Configure event handlers
      //
      _TextBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
      _TextBox.KeyUp += new KeyEventHandler(TextBox_KeyUp);
      _TextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
      _TextBox.TextChanged += new EventHandler(TextBox_TextChanged);

      _TextBox.MouseDown += new MouseEventHandler(TextBox_MouseDown);
      _TextBox.MouseUp += new MouseEventHandler(TextBox_MouseUp);
      _TextBox.Click += new EventHandler(TextBox_Click);
      _TextBox.DoubleClick += new EventHandler(TextBox_DoubleClick);
      _TextBox.HandleCreated += new EventHandler(TextBox_HandleCreated);
      _TextBox.HandleDestroyed += new EventHandler(TextBox_HandleDestroyed);
      _TextBox.ReadOnlyChanged += new EventHandler(TextBox_ReadOnlyChanged);
      _TextBox.Enter += new EventHandler(TextBox_Enter);
      _TextBox.Leave += new EventHandler(TextBox_Leave);
      _TextBox.GotFocus += new EventHandler(TextBox_GotFocus);
      _TextBox.LostFocus += new EventHandler(TextBox_LostFocus);
      _TextBox.HideSelectionChanged += new EventHandler(TextBox_HideSelectionChanged);

      //
      // _TextBox
      //
      _TextBox.Multiline = false;
      _TextBox.ReadOnly = false;
      _TextBox.ScrollBars = ScrollBars.Vertical;
      _TextBox.WordWrap = true;
      _TextBox.Margin = new Padding(3, 2, 2, 2);

      // The text box springs in both directions to take the space left beside the fixed 16x16
      // icon.
      SetWidthSpring(_TextBox, true);
      SetHeightSpring(_TextBox, true);

      //
      // _IconControl
      //
      _IconControl.HorizontalAlignment = HorizontalAlignment.Center;
      _IconControl.Size = new System.Drawing.Size(16, 16);
      _IconControl.Margin = new Padding(3, 0, 2, 0);
      SetHeightSpring(_IconControl, true);
      // The icon starts hidden; applying an item with an image shows it.
      this.IconVisible = false;

      //
      // Configure event handlers
      //
      _IconControl.Click += new EventHandler(Icon_Click);
      _IconControl.VisibleChanged += new EventHandler(Icon_VisibleChanged);
      _IconControl.EnabledChanged += new EventHandler(Icon_EnabledChanged);
      _IconControl.MouseEnter += new EventHandler(Icon_MouseEnter);
      _IconControl.MouseHover += new EventHandler(Icon_MouseHover);
      _IconControl.MouseUp += new MouseEventHandler(Icon_MouseUp);
      _IconControl.DoubleClick += new EventHandler(Icon_DoubleClick);
      _IconControl.MouseMove += new MouseEventHandler(Icon_MouseMove);
      _IconControl.MouseLeave += new EventHandler(Icon_MouseLeave);
      _IconControl.MouseDown += new MouseEventHandler(Icon_MouseDown);

      ResumeLayout(false);

      //
      // Initialize other members
      //
      _IconDragStartRectangle = Rectangle.Empty;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the contained <see cref="TextBox"/> control.
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual TextBox InnerTextBox
    {
      get { return _TextBox; }
    }

    /// <remarks>Overriden.</remarks>
    [
    Bindable(true),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
    EditorBrowsable(EditorBrowsableState.Always)
    ]
    public override string Text
    {
      get { return this.InnerTextBox.Text; }
      set { this.InnerTextBox.Text = value; }
    }

    /// <summary>
    /// Gets or sets the object describing the data this control contains.
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual object Data
    {
      // This reads through the lazy property, so reading Data can create and attach an item from
      // the current text and raise DataChanged.
      get
      {
        DataDisplayItem ddi = this.DataDisplayItem;

        if (ddi != null)
        {
          return ddi.Data;
        }

        return null;
      }
      set
      {
        // A value that equals the current item's data is kept without creating a new item. Any
        // other value replaces the item with one from the factory; with no factory the item
        // becomes null, so the data is not kept.
        if (value != null)
        {
          // The inner null check is redundant after the first test but harmless.
          if (_DataDisplayItem == null ||
              (_DataDisplayItem != null && _DataDisplayItem.Data != value))
          {
            this.DataDisplayItem = this.CreateDataDisplayItem(value);
          }
        }
        else
        {
          this.DataDisplayItem = null;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether or not a data object is present.  Note that this object
    /// will not be able to provide the data object itself.  The data object returned will be provided
    /// by the IDataDisplayItemFactory.
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual bool DataPresent
    {
      // This reads the field, so unlike Data it never creates an item.
      get
      {
        if (_DataDisplayItem != null && this._DataDisplayItem.Data != null)
        {
          return true;
        }
      
        return false;
      }
    }

    /// <summary>
    /// Gets or sets the object used to create <see cref="DataDisplayItem"/>s for this
    /// control.
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual IDataDisplayItemFactory DataDisplayItemFactory
    {
      get { return _DataDisplayItemFactory; }
      set { _DataDisplayItemFactory = value; }
    }

    [
    Category("Behavior")
    ]
    public virtual bool Modified
    {
      get { return this.InnerTextBox.Modified; }
      set { this.InnerTextBox.Modified = value; }
    }

    [
    Bindable(true),
    Browsable(true),
    Category("Behavior"),
    DefaultValue(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
    EditorBrowsable(EditorBrowsableState.Always)
    ]
    public virtual bool Multiline
    {
      get { return this.InnerTextBox.Multiline; }
      set { this.InnerTextBox.Multiline = value; }
    }

    /// <summary>
    /// Gets or sets a flag indicating where or not the user may edit the textbox.
    /// </summary>
    [
    Bindable(true),
    Browsable(true),
    Category("Behavior"),
    DefaultValue(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
    EditorBrowsable(EditorBrowsableState.Always)
    ]
    public virtual bool ReadOnly
    {
      get { return this.InnerTextBox.ReadOnly; }
      set
      {
        this.InnerTextBox.ReadOnly = value;
        // Re-copying the back colour keeps a read-only box from turning grey.
        this.InnerTextBox.BackColor = this.BackColor;
      }
    }

    /// <summary>
    /// Gets a value indicating whether or not the selected text can be cut to the
    /// clipboard.
    /// </summary>
    [
    Category("Behavior"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual bool CanCut
    {
      // Cut needs both a writable box and a non-empty selection; copy needs only the selection.
      get { return (!this.ReadOnly) && (this.SelectionLength > 0); }
    }

    /// <summary>
    /// Gets a value indicating whether or not the selected text can be copied to the
    /// clipboard.
    /// </summary>
    [
    Category("Behavior"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual bool CanCopy
    {
      get { return this.SelectionLength > 0; }
    }

    /// <summary>
    /// Gets a value indicating whether or not the last text operation can be undone.
    /// </summary>
    [
    Category("Behavior"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual bool CanUndo
    {
      get { return this.InnerTextBox.CanUndo; }
    }

    [
    DefaultValue(""),
    Category("Appearance"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual string SelectedText
    {
      get { return this.InnerTextBox.SelectedText; }
      set { this.InnerTextBox.SelectedText = value; }
    }

    [
    Category("Appearance"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual int SelectionLength
    {
      get { return this.InnerTextBox.SelectionLength; }
      set { this.InnerTextBox.SelectionLength = value; }
    }

    [
    Category("Appearance"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual int SelectionStart
    {
      get { return this.InnerTextBox.SelectionStart; }
      set { this.InnerTextBox.SelectionStart = value; }
    }

    [
    Category("Appearance"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual bool HideSelection
    {
      get { return this.InnerTextBox.HideSelection; }
      set { this.InnerTextBox.HideSelection = value; }
    }

    [
    Category("Text"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual string[] Lines
    {
      get { return this.InnerTextBox.Lines; }
      set { this.InnerTextBox.Lines = value; }
    }

    [
    Bindable(true),
    Browsable(true),
    Category("Behavior"),
    DefaultValue(CharacterCasing.Normal),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
    EditorBrowsable(EditorBrowsableState.Always)
    ]
    public virtual CharacterCasing CharacterCasing
    {
      get { return this.InnerTextBox.CharacterCasing; }
      set { this.InnerTextBox.CharacterCasing = value; }
    }

    [
    Bindable(true),
    Browsable(true),
    Category("Behavior"),
    DefaultValue('0'),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
    EditorBrowsable(EditorBrowsableState.Always)
    ]
    public virtual char PasswordChar
    {
      get { return this.InnerTextBox.PasswordChar; }
      set { this.InnerTextBox.PasswordChar = value; }
    }

    /// <summary>
    /// Gets or sets the maximum number of characters that may be input in to the text box.
    /// </summary>
    /// <remarks>This value is used in preference to any other mechamism for determining a
    /// maximum number of characters.  A value of zero effectively disables text input.</remarks>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    DefaultValue(32767),
    Category("Behavior")
    ]
    public virtual int MaxLength
    {
      get { return this.InnerTextBox.MaxLength; }
      set { this.InnerTextBox.MaxLength = value; }
    }

    /// <summary>
    /// Gets the total number of characters in the text inside the text box.
    /// </summary>
    [
    Category("Behavior"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public virtual int TextLength
    {
      get { return this.InnerTextBox.TextLength; }
    }

    /// <summary>
    /// Gets or sets the icon image to display.
    /// </summary>
    [
    Category("Icon"),
    DefaultValue(null),
    Bindable(true),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
    EditorBrowsable(EditorBrowsableState.Always)
    ]
    public virtual Image Icon
    {
      get { return this.IconControl.Image; }
      set { this.IconControl.Image = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the icon is enabled.
    /// </summary>
    [
    Category("Icon"),
    DefaultValue(true)
    ]
    public virtual bool IconEnabled
    {
      get { return this.IconControl.Enabled; }
      set { this.IconControl.Enabled = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the icon is shown.
    /// </summary>
    [
    Category("Icon"),
    DefaultValue(false)
    ]
    public virtual bool IconVisible
    {
      get { return this.IconControl.Visible; }
      set { this.IconControl.Visible = value; }
    }

    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    Browsable(false),
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public override Orientation Orientation
    {
      get { return base.Orientation; }
      set { base.Orientation = value; }
    }

    #endregion

    #region Protected Properties

    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    protected LabelControl IconControl
    {
      get { return _IconControl; }
    }

    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    protected virtual DataDisplayItem DataDisplayItem
    {
      // The getter is lazy. With no current item it asks the factory for one built from the
      // current text and stores it through the setter, which applies it, hooks its events and
      // raises DataChanged. With no factory it returns null and stores nothing.
      get
      {
        DataDisplayItem item = null;

        if (_DataDisplayItem != null)
        {
          item = _DataDisplayItem;
        }
        else
        {
          item = this.CreateDataDisplayItem();
          if (item != null)
          {
            this.DataDisplayItem = item;
          }
        }

        return item;
      }

      set
      {
        // Assigning the same instance again does nothing, so the item is neither disposed nor
        // re-applied. A different value first unhooks and disposes the old item, which this
        // control owns.
        if (object.ReferenceEquals(_DataDisplayItem, value) == false)
        {
          if (_DataDisplayItem != null)
          {
            UnregisterDataDisplayItem();
            _DataDisplayItem.Dispose();
          }

          _DataDisplayItem = value;

          // The new item is applied before its events are hooked, so changes it raises while being
          // applied are not handled twice.
          this.ApplyDataDisplayItem();

          RegisterDataDisplayItem();

          this.OnDataChanged(EventArgs.Empty);
        }
      }
    }

    protected bool ApplyingDataDisplayItem
    {
      get { return _ApplyingDataDisplayItem; }
      set { _ApplyingDataDisplayItem = value; }
    }

    #endregion

    #region Public Events

    /// <summary>
    /// Occurs when the mouse button is pressed down on the <see cref="IconControl"/>.
    /// </summary>
    [
    Category("Icon")
    ]
    public event MouseEventHandler IconMouseDown;

    /// <summary>
    /// Occurs when the mouse cursor enters the <see cref="IconControl"/>.
    /// </summary>
    [
    Category("Icon")
    ]
    public event EventHandler IconMouseEnter;

    /// <summary>
    /// Occurs when the mouse cursor hovers over the <see cref="IconControl"/>.
    /// </summary>
    [
    Category("Icon")
    ]
    public event EventHandler IconMouseHover;

    /// <summary>
    /// Occurs when the mouse cursor leaves the <see cref="IconControl"/>.
    /// </summary>
    [
    Category("Icon")
    ]
    public event EventHandler IconMouseLeave;

    /// <summary>
    /// Occurs when the mouse cursor moves over the <see cref="IconControl"/>.
    /// </summary>
    [
    Category("Icon")
    ]
    public event MouseEventHandler IconMouseMove;

    /// <summary>
    /// Occurs when the mouse button is released over the <see cref="IconControl"/>.
    /// </summary>
    [
    Category("Icon")
    ]
    public event MouseEventHandler IconMouseUp;

    /// <summary>
    /// Occurs when the <see cref="IconControl"/> is clicked.
    /// </summary>
    [
    Category("Icon")
    ]
    public event EventHandler IconClick;

    /// <summary>
    /// Occurs when the <see cref="IconControl"/> is double clicked.
    /// </summary>
    [
    Category("Icon")
    ]
    public event EventHandler IconDoubleClick;

    /// <summary>
    /// Occurs when the left mouse button is depressed and the cursor is moved over the <see cref="IconControl"/>.
    /// </summary>
    /// <remarks>This event exists because the framework event DragDrop is not fired when dragging
    /// over a textual object.</remarks>
    [
    Category("Icon")
    ]
    public event EventHandler IconDrag;

    /// <summary>
    /// Occurs when the <see cref="IconControl.Visible"/> property value has changed.
    /// </summary>
    [
    Category("Icon")
    ]
    public event EventHandler IconVisibleChanged;

    /// <summary>
    /// Occurs when the <see cref="IconControl.Enabled"/> property value has changed.
    /// </summary>
    [
    Category("Icon")
    ]
    public event EventHandler IconEnabledChanged;

    /// <summary>
    /// Occurs when a mouse button is pressed down on the text box portion of the TextControl.
    /// </summary>
    [
    Category("Text")
    ]
    public event MouseEventHandler TextMouseDown;

    /// <summary>
    /// Occurs when a mouse button is released over the text box portion of the TextControl.
    /// </summary>
    [
    Category("Text")
    ]
    public event MouseEventHandler TextMouseUp;

    /// <summary>
    /// Occurs when the text box portion of the TextControl is clicked.
    /// </summary>
    [
    Category("Text")
    ]
    public event EventHandler TextClick;

    /// <summary>
    /// Occurs when the text box portion of the TextControl is double clicked.
    /// </summary>
    [
    Category("Text")
    ]
    public event EventHandler TextDoubleClick;

    /// <summary>
    /// Occurs when a key is pressed while the text box portion of the TextControl has focus.
    /// </summary>
    [
    Category("Text")
    ]
    public event KeyEventHandler TextKeyDown;

    /// <summary>
    /// Occurs when a key is released while the text box portion of the TextControl has focus.
    /// </summary>
    [
    Category("Text")
    ]
    public event KeyEventHandler TextKeyUp;

    /// <summary>
    /// Occurs when a key is pressed while the text box protion of the TextControl has focus.
    /// </summary>
    [
    Category("Text")
    ]
    public event KeyPressEventHandler TextKeyPress;

    /// <summary>
    /// Occurs after the text contained in the textbox has changed.
    /// </summary>
    [
    Category("Text")
    ]
    public new event EventHandler TextChanged;

    /// <summary>
    /// Occurs when the textbox selection may have changed in a way the host might be interested in.
    /// </summary>
    [
    Category("Text")
    ]
    public event EventHandler TextSelectionPossiblyChanged;

    /// <summary>
    /// Occurs when the read only status of the textbox has changed.
    /// </summary>
    [
    Category("Text")
    ]
    public event EventHandler ReadOnlyChanged;

    /// <summary>
    /// Occurs when the data item is changed during an interactive operation.
    /// </summary>
    /// <remarks>Programmatic changes do not cause this event to occur.</remarks>
    [
    Category("Data")
    ]
    public event EventHandler DataChanged;

    /// <summary>
    /// Occurs when the data item is cleared programmatically.
    /// </summary>
    [
    Category("Data")
    ]
    public event EventHandler DataCleared;

    /// <summary>
    /// Occurs when the contained data is changed programmatically (generally on request from an interactive operation).
    /// </summary>
    [
    Category("Data")
    ]
    public event DataChangedEventHandler ContainedDataChanged;

    /// <summary>
    /// Occurs when the <see cref="HideSelection"/> property value has changed.
    /// </summary>
    [
    Category("Appearance")
    ]
    public event EventHandler HideSelectionChanged;

    #endregion

    #region Internal Class TextBoxSubclass

    /// <summary>
    /// Subclass for text box in case custom message handling typical of text control
    /// functions is necessary.
    /// </summary>
    private class TextBoxSubclass : NativeWindow
    {
      internal TextBoxSubclass(TextControl owner)
      {
        _TextControl = owner;
      }

      /// <summary>
      /// The owner sees each message first; returning true stops the text box's default processing
      /// of that message.
      /// </summary>
      protected override void WndProc(ref Message m)
      {
        if (_TextControl.TextBoxWndProc(ref m) == false)
        {
          base.WndProc (ref m);
        }
      }

      /// <summary>
      /// TextControl instance for calling back to the TextControl message handler function.
      /// </summary>
      private TextControl _TextControl = null;
    }

    #endregion

    #region Wrapped Methods

    /// <summary>
    /// Appends text to the contained text box.
    /// </summary>
    public void AppendText(string text)
    {
      this.InnerTextBox.AppendText(text);
    }

    /// <summary>
    /// Clears all text from the contained text box.
    /// </summary>
    public void Clear()
    {
      this.InnerTextBox.Clear();
    }

    /// <summary>
    /// Clears the undo buffer of the contained text box.
    /// </summary>
    public void ClearUndo()
    {
      this.InnerTextBox.ClearUndo();
    }

    /// <summary>
    /// Copies text from the contained text box to the clipboard.
    /// </summary>
    public void Copy()
    {
      this.InnerTextBox.Copy();
    }

    /// <summary>
    /// Cuts text from the contained text box to the clipboard.
    /// </summary>
    public void Cut()
    {
      this.InnerTextBox.Cut();
    }

    /// <summary>
    /// Pastes contents from the clipboard to the control.
    /// </summary>
    public void Paste()
    {
      this.InnerTextBox.Paste();
    }

    /// <summary>
    /// Scrolls the contained text box to the current caret position.
    /// </summary>
    public void ScrollToCaret()
    {
      this.InnerTextBox.ScrollToCaret();
    }

    /// <summary>
    /// Selects a range of characters in the contained text box.
    /// </summary>
    /// <param name="start"></param>
    /// <param name="length"></param>
    public void Select(int start, int length)
    {
      this.InnerTextBox.Select(start, length);
    }

    /// <summary>
    /// Selects all the characters in the contained text box.
    /// </summary>
    public void SelectAll()
    {
      this.InnerTextBox.SelectAll();
    }

    /// <summary>
    /// Deselects all the characters in the contained text box.
    /// </summary>
    public void DeselectAll()
    {
      this.InnerTextBox.DeselectAll();
    }

    /// <summary>
    /// Undoes the last text operation in the contained text box.
    /// </summary>
    public void Undo()
    {
      this.InnerTextBox.Undo();
    }

    /// <summary>
    /// Removes the icon currently being displayed.
    /// </summary>
    public void ResetIcon()
    {
      this.Icon = null;
    }

    /// <summary>
    /// Refreshes the display from the data source for this control.
    /// </summary>
    public void RefreshDisplay()
    {
      // With no item nothing is refreshed; this does not ask the factory to create one.
      if (_DataDisplayItem != null)
      {
        _DataDisplayItem.RefreshDisplay();
        this.ApplyDataDisplayItem();
      }
    }

    /// <summary>
    /// Returns the <see cref="DataDisplayItem"/> being displayed.
    /// </summary>
    /// <returns>The <see cref="DataDisplayItem"/> being displayed.</returns>
    public IDataDisplayItem GetDataDisplayItem()
    {
      // This returns the field directly, so unlike the DataDisplayItem property it never creates
      // an item.
      return _DataDisplayItem;
    }

    /// <summary>
    /// Replaces the currently selected text in the contained text box and optionally
    /// allows an <b>Undo</b> operation.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="allowUndo"></param>
    public void SetSelectedText(string text, bool allowUndo)
    {
      TextBoxUtils.SetSelectedText(this.InnerTextBox, text, allowUndo);
    }

    /// <summary>
    /// Displays a balloon tip in the contained text box.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <param name="icon"></param>
    public void ShowBalloonTip(string text, string title, TextBoxBalloonTipIcon icon)
    {
      TextBoxUtils.ShowBalloonTip(this.InnerTextBox, text, title, icon);
    }

    /// <summary>
    /// Hides any displayed balloon tip in the contained text box.
    /// </summary>
    public void HideBalloonTip()
    {
      TextBoxUtils.HideBalloonTip(this.InnerTextBox);
    }

    #endregion

    #region Virtual Methods - Other

    /// <summary>
    /// Handles messages for the contained NativeTextField object.
    /// </summary>
    /// <param name="m">The message to be decoded and reacted to.</param>
    /// <returns>True of the message was handled; otherwise, false.</returns>
    protected virtual bool TextBoxWndProc(ref Message m)
    {
      return false;
    }

    /// <remarks>Overriden.</remarks>
    protected override void OnEnter(EventArgs e)
    {
      this.InnerTextBox.Focus();

      base.OnEnter(e);
    }

    /// <remarks>Overriden.</remarks>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      this.InnerTextBox.Focus();

      base.OnMouseDown(e);
    }

    #endregion

    #region Virtual Event Raisers

    protected virtual void OnIconVisibleChanged(EventArgs e)
    {
      if (this.IconVisibleChanged != null)
      {
        this.IconVisibleChanged(this, e);
      }
    }

    protected virtual void OnIconEnabledChanged(EventArgs e)
    {
      if (this.IconEnabledChanged != null)
      {
        this.IconEnabledChanged(this, e);
      }
    }

    /// <summary>
    /// Focus and select-all come before the drag box is set and before IconMouseDown subscribers
    /// run, so handlers see the whole text selected.
    /// </summary>
    protected virtual void OnIconMouseDown(MouseEventArgs e)
    {
      this.InnerTextBox.Focus();

      // Select the text to emulate the appearance of drag/drop operation
      this.SelectAll();

      // Calculate the rectangle for a "drag start" operation
      Size dragSize = SystemInformation.DragSize;
      // The box is centred on the press point. For example, a press at (8, 8) with a 4x4 system
      // drag size gives a box at (6, 6) with size 4x4.
      _IconDragStartRectangle = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
      _IconDragStarted = false;

      if (this.IconMouseDown != null)
      {
        this.IconMouseDown(this, e);
      }
    }

    protected virtual void OnIconMouseEnter(EventArgs e)
    {
      if (this.IconMouseEnter != null)
      {
        this.IconMouseEnter(this, e);
      }
    }

    protected virtual void OnIconMouseHover(EventArgs e)
    {
      if (this.IconMouseHover != null)
      {
        this.IconMouseHover(this, e);
      }
    }

    protected virtual void OnIconMouseLeave(EventArgs e)
    {
      if (this.IconMouseLeave != null)
      {
        this.IconMouseLeave(this, e);
      }
    }

    /// <summary>
    /// A drag is reported once per press, when the pointer leaves the drag box centred on the press
    /// point. The box is empty before any press and after release, so moves without a pressed icon
    /// never raise IconDrag.
    /// </summary>
    protected virtual void OnIconMouseMove(MouseEventArgs e)
    {
      if (_IconDragStarted == false && _IconDragStartRectangle != Rectangle.Empty)
      {
        Point dragStartPoint = new Point(e.X, e.Y);

        if (_IconDragStartRectangle.Contains(dragStartPoint) == false)
        {
          _IconDragStarted = true;
          this.OnIconDrag(EventArgs.Empty);
        }
      }

      if (this.IconMouseMove != null)
      {
        this.IconMouseMove(this, e);
      }
    }

    /// <summary>
    /// Clearing both fields ends the gesture, so the next drag needs a new mouse-down.
    /// </summary>
    protected virtual void OnIconMouseUp(MouseEventArgs e)
    {
      _IconDragStarted = false;
      _IconDragStartRectangle = Rectangle.Empty;

      if (this.IconMouseUp != null)
      {
        this.IconMouseUp(this, e);
      }
    }

    protected virtual void OnIconClick(EventArgs e)
    {
      if (this.IconClick != null)
      {
        this.IconClick(this, e);
      }
    }

    protected virtual void OnIconDoubleClick(EventArgs e)
    {
      if (this.IconDoubleClick != null)
      {
        this.IconDoubleClick(this, e);
      }
    }

    protected virtual void OnIconDrag(EventArgs e)
    {
      if (this.IconDrag != null)
      {
        this.IconDrag(this, e);
      }
    }

    protected virtual void OnTextMouseDown(MouseEventArgs e)
    {
      if (this.TextMouseDown != null)
      {
        this.TextMouseDown(this, e);
      }
    }

    protected virtual void OnTextMouseUp(MouseEventArgs e)
    {
      if (this.TextMouseUp != null)
      {
        this.TextMouseUp(this, e);
      }
    }

    protected virtual void OnTextClick(EventArgs e)
    {
      if (this.TextClick != null)
      {
        this.TextClick(this, e);
      }
    }

    protected virtual void OnTextDoubleClick(EventArgs e)
    {
      if (this.TextDoubleClick != null)
      {
        this.TextDoubleClick(this, e);
      }
    }

    protected virtual void OnTextKeyDown(KeyEventArgs e)
    {
      if (this.TextKeyDown != null)
      {
        this.TextKeyDown(this, e);
      }
    }

    protected virtual void OnTextKeyUp(KeyEventArgs e)
    {
      if (this.TextKeyUp != null)
      {
        this.TextKeyUp(this, e);
      }
    }

    protected virtual void OnTextKeyPress(KeyPressEventArgs e)
    {
      if (this.TextKeyPress != null)
      {
        this.TextKeyPress(this, e);
      }
    }

    protected override void OnTextChanged(EventArgs e)
    {
      if (this.TextChanged != null)
      {
        this.TextChanged(this, e);
      }
    }

    protected virtual void OnTextSelectionPossiblyChanged(EventArgs e)
    {
      if (this.TextSelectionPossiblyChanged != null)
      {
        this.TextSelectionPossiblyChanged(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="DataChanged"/> event.
    /// </summary>
    /// <param name="e">EventArgs structure containing information about the event.</param>
    protected virtual void OnDataChanged(EventArgs e)
    {
      if (this.DataChanged != null)
      {
        this.DataChanged(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="DataCleared"/> event.
    /// </summary>
    /// <param name="e">EventArgs structure containing information about the event.</param>
    protected virtual void OnDataCleared(EventArgs e)
    {
      if (this.DataCleared != null)
      {
        this.DataCleared(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="ContainedDataChanged"/> event.
    /// </summary>
    /// <param name="e">DataChangedEventArgs structure containing information about the event.</param>
    protected virtual void OnContainedDataChanged(DataChangedEventArgs e)
    {
      if (this.ContainedDataChanged != null)
      {
        this.ContainedDataChanged(this, e);
      }
    }

    /// <remarks>Overriden.</remarks>
    protected override void OnEnabledChanged(EventArgs e)
    {
      this.InnerTextBox.BackColor = this.BackColor;

      base.OnEnabledChanged(e);
    }

    protected virtual void OnReadOnlyChanged(EventArgs e)
    {
      if (this.ReadOnlyChanged != null)
      {
        this.ReadOnlyChanged(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="HideSelectionChanged"/> event.
    /// </summary>
    /// <param name="e">EventArgs structure containing information about the event.</param>
    private void OnHideSelectionChanged(EventArgs e)
    {
      if (this.HideSelectionChanged != null)
      {
        this.HideSelectionChanged(this, e);
      }
    }

    #endregion

    #region Protected and Overriden Methods - Data

    /// <summary>
    /// This applies the current field, not the lazy property, so it never creates an item.
    /// </summary>
    protected void ApplyDataDisplayItem()
    {
      DataDisplayItem item = _DataDisplayItem;
      // This flag makes the TextChanged raised by writing the item's text leave the current item
      // in place. If it were not set first, applying an item would dispose that same item through
      // ResetDataDisplayItem.
      this.ApplyingDataDisplayItem = true;
      this.ApplyDataDisplayItem(item);
      this.ApplyingDataDisplayItem = false;
    }

    /// <summary>
    /// Null clears the text and icon and turns off fading, but it never hides the icon; only a
    /// non-null image changes IconVisible, and only to true.
    /// </summary>
    protected virtual void ApplyDataDisplayItem(DataDisplayItem item)
    {
      // Rephrase item information into something the control can digest
      string text = null;
      Image icon = null;
      bool fadeIcon = false;

      if (item != null)
      {
        text = item.Text;
        icon = item.Image;
        fadeIcon = item.IsCut;
      }

      Text = text;
      this.Icon = icon;

      if (icon != null)
      {
        this.IconVisible = true;
      }

      this.IconControl.DrawImageFaded = fadeIcon;
    }

    /// <summary>
    /// Register and unregister are paired around every replacement, reset and dispose, so an item
    /// is hooked only while it is current.
    /// </summary>
    protected virtual void RegisterDataDisplayItem()
    {
      if (_DataDisplayItem != null)
      {
        _DataDisplayItem.DataChanged += new DataChangedEventHandler(DataDisplayItem_DataChanged);
        _DataDisplayItem.Disposed += new EventHandler(DataDisplayItem_Disposed);
        _DataDisplayItem.IsCutChanged += new EventHandler(DataDisplayItem_IsCutChanged);
      }
    }

    protected virtual void UnregisterDataDisplayItem()
    {
      if (_DataDisplayItem != null)
      {
        _DataDisplayItem.DataChanged -= new DataChangedEventHandler(DataDisplayItem_DataChanged);
        _DataDisplayItem.Disposed -= new EventHandler(DataDisplayItem_Disposed);
        _DataDisplayItem.IsCutChanged -= new EventHandler(DataDisplayItem_IsCutChanged);
      }
    }

    /// <summary>
    /// Creates a new <see cref="DataDisplayItem"/> based on the text contained within the control.
    /// </summary>
    /// <returns>A newly created <see cref="DataDisplayItem"/> that can be used to retreive additional
    /// information about the data item represented by text within this control.</returns>
    protected virtual DataDisplayItem CreateDataDisplayItem()
    {
      // If no data display item factory exists, do nothing
      if (this.DataDisplayItemFactory == null)
      {
        return null;
      }

      return this.DataDisplayItemFactory.CreateDataDisplayItem(this.Text);
    }

    /// <summary>
    /// Creates a new <see cref="DataDisplayItem"/> based on the data passed in.
    /// </summary>
    /// <returns>A newly created <see cref="DataDisplayItem"/> that can be used to retreive additional
    /// information about the data item represented.</returns>
    /// <param name="data">The data object for which a new item should be created.</param>
    protected virtual DataDisplayItem CreateDataDisplayItem(object data)
    {
      // If no data display item factory exists, do nothing
      if (this.DataDisplayItemFactory == null)
      {
        return null;
      }

      return this.DataDisplayItemFactory.CreateDataDisplayItem(data);
    }

    /// <summary>
    /// This does nothing while an item is being applied. Otherwise it unhooks and disposes the
    /// current item, clears the field and raises DataCleared only if there was an item, so clearing
    /// twice raises the event once.
    /// </summary>
    protected virtual void ResetDataDisplayItem()
    {
      // This check is skipped while the control is writing an item's own text.
      if (this.ApplyingDataDisplayItem == false)
      {
        bool dataCleared = false;

        if (_DataDisplayItem != null)
        {
          UnregisterDataDisplayItem();
          _DataDisplayItem.Dispose();
          dataCleared = true;
        }

        _DataDisplayItem = null;

        if (dataCleared == true)
        {
          this.OnDataCleared(EventArgs.Empty);
        }
      }
    }

    #endregion

    #region Protected and Overriden Methods

    /// <remarks>Overriden.</remarks>
    protected override void OnContextMenuChanged(EventArgs e)
    {
      // The inner box covers almost the whole surface, so it gets the same menu or right clicks on
      // the text would show none.
      this.InnerTextBox.ContextMenu = this.ContextMenu;
      base.OnContextMenuChanged(e);
    }

    /// <remarks>Overriden.</remarks>
    protected override void OnDragOver(DragEventArgs e)
    {
      // Base DragOver implementation should always be called if possible.
      base.OnDragOver(e);

      // Accept file lists as copies.
      if ((e.Effect != DragDropEffects.Copy) && (e.Data.GetDataPresent(DataFormats.FileDrop) == true))
      {
        e.Effect = DragDropEffects.Copy;
      }
    }

    /// <remarks>Overriden.</remarks>
    protected override void Dispose(bool disposing)
    {
      // Releasing the subclass and disposing the owned item happen only once and only on explicit
      // disposal. Base disposal still always runs.
      if (this.IsDisposed == false)
      {
        if (disposing == true)
        {
          _TextBoxSubclass.ReleaseHandle();

          if (_DataDisplayItem != null)
          {
            // The item is unhooked before it is disposed, so its Disposed event does not run
            // DataDisplayItem_Disposed and raise DataChanged during teardown.
            UnregisterDataDisplayItem();
            _DataDisplayItem.Dispose();
            _DataDisplayItem = null;
          }
        }
      }

      base.Dispose(disposing);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Showing or hiding the icon changes the space left for the text box, so layout is redone.
    /// </summary>
    private void Icon_VisibleChanged(object sender, EventArgs e)
    {
      this.PerformLayout();
      this.OnIconVisibleChanged(e);
    }

    private void Icon_EnabledChanged(object sender, EventArgs e)
    {
      this.OnIconEnabledChanged(e);
    }

    private void Icon_Click(object sender, EventArgs e)
    {
      this.OnIconClick(e);
    }

    private void Icon_DoubleClick(object sender, EventArgs e)
    {
      this.OnIconDoubleClick(e);
    }

    private void Icon_MouseDown(object sender, MouseEventArgs e)
    {
      this.OnIconMouseDown(e);
    }

    private void Icon_MouseEnter(object sender, EventArgs e)
    {
      this.OnIconMouseEnter(e);
    }

    private void Icon_MouseHover(object sender, EventArgs e)
    {
      this.OnIconMouseHover(e);
    }

    private void Icon_MouseLeave(object sender, EventArgs e)
    {
      this.OnIconMouseLeave(e);
    }

    private void Icon_MouseMove(object sender, MouseEventArgs e)
    {
      this.OnIconMouseMove(e);
    }

    private void Icon_MouseUp(object sender, MouseEventArgs e)
    {
      this.OnIconMouseUp(e);
    }

    /// <summary>
    /// A left press is left to the text box's own focus and caret handling. Other buttons, such as
    /// a right click for the context menu, do not focus the box by themselves, so focus is set
    /// here.
    /// </summary>
    private void TextBox_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
      {
        this.InnerTextBox.Focus();
      }

      this.OnTextMouseDown(e);
      // Mouse and key activity may move the caret or selection, so listeners are told after each
      // such event rather than on a real selection change.
      this.OnTextSelectionPossiblyChanged(EventArgs.Empty);
    }

    private void TextBox_MouseUp(object sender, MouseEventArgs e)
    {
      this.OnTextMouseUp(e);
      this.OnTextSelectionPossiblyChanged(EventArgs.Empty);
    }

    private void TextBox_Click(object sender, EventArgs e)
    {
      this.OnTextClick(e);
      this.OnTextSelectionPossiblyChanged(EventArgs.Empty);
    }

    private void TextBox_DoubleClick(object sender, EventArgs e)
    {
      this.OnTextDoubleClick(e);
      this.OnTextSelectionPossiblyChanged(EventArgs.Empty);
    }

    private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
      this.OnTextKeyPress(e);
    }

    /// <summary>
    /// Ctrl+A is handled here because the single-line text box does not provide select-all on that
    /// key. Subscribers to TextKeyDown run after the selection is made and may still set Handled or
    /// SuppressKeyPress.
    /// </summary>
    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Obey the Select All key combination
      const Keys selectAllKeys = Keys.A | Keys.Control;
      if (e.KeyData == selectAllKeys)
      {
        this.SelectAll();
      }

      this.OnTextKeyDown(e);
      this.OnTextSelectionPossiblyChanged(EventArgs.Empty);

      // In single-line mode, Enter and Escape still reach TextKeyDown handlers, but their
      // character is suppressed afterward so the text box does not beep or insert anything.
      if (this.InnerTextBox.Multiline == false)
      {
        if ((e.KeyData == Keys.Enter) || (e.KeyData == Keys.Escape))
        {
          e.SuppressKeyPress = true;
        }
      }
    }

    private void TextBox_KeyUp(object sender, KeyEventArgs e)
    {
      this.OnTextKeyUp(e);
      this.OnTextSelectionPossiblyChanged(EventArgs.Empty);
    }

    private void TextBox_TextChanged(object sender, EventArgs e)
    {
      // Typing invalidates any data item built from earlier text, so the item is dropped and
      // DataCleared is raised before TextChanged listeners run. While ApplyDataDisplayItem is
      // writing the item's own text, ResetDataDisplayItem skips the reset so the item being
      // applied is kept.
      this.ResetDataDisplayItem();
      this.OnTextChanged(e);
    }

    /// <summary>
    /// The subclass is attached to each new native handle and released when the handle is
    /// destroyed, because recreating the handle, for example when Multiline changes, gives a new
    /// window.
    /// </summary>
    private void TextBox_HandleCreated(object sender, EventArgs e)
    {
      _TextBoxSubclass.AssignHandle(this.InnerTextBox.Handle);
    }

    private void TextBox_HandleDestroyed(object sender, EventArgs e)
    {
      _TextBoxSubclass.ReleaseHandle();
    }

    private void TextBox_ReadOnlyChanged(object sender, EventArgs e)
    {
      this.OnReadOnlyChanged(e);
    }

    /// <summary>
    /// These handlers call the base raisers directly rather than this control's overrides, so the
    /// inner box's focus events surface on this control without OnEnter refocusing the box again.
    /// </summary>
    private void TextBox_Enter(object sender, EventArgs e)
    {
      base.OnEnter(e);
    }

    private void TextBox_Leave(object sender, EventArgs e)
    {
      base.OnLeave(e);
    }

    private void TextBox_GotFocus(object sender, EventArgs e)
    {
      base.OnGotFocus(e);
    }

    private void TextBox_LostFocus(object sender, EventArgs e)
    {
      base.OnLostFocus(e);
    }

    private void TextBox_HideSelectionChanged(object sender, EventArgs e)
    {
      this.OnHideSelectionChanged(e);
    }

    /// <summary>
    /// Handles the <see cref="DataDisplayItem.DataChanged"/> event.
    /// </summary>
    /// <param name="sender">Object sending the event.</param>
    /// <param name="e">EventArgs structure containing information about the event.</param>
    private void DataDisplayItem_DataChanged(object sender, DataChangedEventArgs e)
    {
      // The item's new values are written to the text and icon before ContainedDataChanged is
      // raised, so handlers read current state. ApplyingDataDisplayItem stops the text write from
      // dropping the item.
      this.ApplyDataDisplayItem();
      this.OnContainedDataChanged(e);
    }

    /// <summary>
    /// Handles the <see cref="DataDisplayItem.Disposed"/> event.
    /// </summary>
    /// <param name="sender">Object sending the event.</param>
    /// <param name="e">EventArgs structure containing information about the event.</param>
    private void DataDisplayItem_Disposed(object sender, EventArgs e)
    {
      // The setter disposes the outgoing item; this handler runs when the item disposes itself.
      // Because the field is cleared here and the setter unhooks the item before disposing it,
      // this path does not run again for the same item.
      this.DataDisplayItem = null;
    }

    /// <summary>
    /// Handles the <see cref="DataDisplayItem.IsCutChanged"/> event.
    /// </summary>
    /// <param name="sender">Object sending the event.</param>
    /// <param name="e">EventArgs structure containing information about the event.</param>
    private void DataDisplayItem_IsCutChanged(object sender, EventArgs e)
    {
      // With no current item, fading is turned off rather than left in its previous state.
      bool isCut = false;

      if (_DataDisplayItem != null)
      {
        isCut = _DataDisplayItem.IsCut;
      }

      this.IconControl.DrawImageFaded = isCut;
    }

    #endregion
  }
}
