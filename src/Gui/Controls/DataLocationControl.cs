using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.DataContainer;
using Cytera.Mesa.Gui.DataReference;
using Cytera.Mesa.Gui.Util;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// Text box plus numeric ID box; Id and Text are kept in step, and _LastEdit records which one
	/// the user touched last so the display item is built from that one.
	/// </summary>
	public class DataLocationControl : HistoryListComboBoxControl
	{
		/// <summary>
		/// Compared against KeyEventArgs.KeyData, so the whole combination must match exactly;
		/// extra modifiers mean no match.
		/// </summary>
		public const Keys ShowDataBrowserDropDownFormKeys = Keys.Back | Keys.Space | Keys.Control;
		public const Keys HideDataBrowserDropDownFormKeys = Keys.RButton | Keys.MButton | Keys.Space | Keys.Control;
		
		private const int DefaultIdTextBoxWidth = 45;
		private static Image DataBrowserDropDownArrowImage = ImageUtils.LoadImageResource(typeof(DataLocationControl), "Resources.Images.DataLocationControl.ArrowDownSmall.png");

		private TextBox _IdTextBox;
		private int _IdTextBoxWidth;
		private LabelControl _IdLabelControl;
		private int? _Id;
		private LastEdit _LastEdit;

		private DropDownForm _DataBrowserDropDownForm;
		private Rectangle _DataBrowserDropDownArrowImageBounds;

		protected enum LastEdit { Text, Id };

		public DataLocationControl(DropDownWindow dropDownWindow, DropDownForm dataBrowserDropDownForm)
			: base(dropDownWindow)
		{
			_DataBrowserDropDownForm = dataBrowserDropDownForm;

			SuspendLayout();

			_IdTextBox = new TextBox();
			_IdLabelControl = new LabelControl("ID: ");

			// Fixed position of the browse arrow overlay; OnClick hit-tests against the same
			// rectangle, so moving the image means moving the click area too.
			_DataBrowserDropDownArrowImageBounds = new Rectangle(new Point(14, 10), DataBrowserDropDownArrowImage.Size);

			VirtualControls.Add(_IdLabelControl);
			Controls.Add(_IdTextBox);

			_IdLabelControl.AutoSize = true;
			_IdLabelControl.ForeColor = SystemColors.ControlDark;
			// top right bottom left
			_IdLabelControl.Margin = new Padding(3, 2, 2, 2);
			_IdLabelControl.MouseDown += new MouseEventHandler(IdLabelControl_MouseDown);			
			
			// Id
			_IdTextBox.Multiline = false;
			_IdTextBox.ReadOnly = false;
			_IdTextBox.ScrollBars = ScrollBars.None;
			_IdTextBox.WordWrap = false;
			_IdTextBox.TabIndex = 1;
			_IdTextBox.Text = "";
			_IdTextBox.BorderStyle = BorderStyle.None;
			_IdTextBox.TextChanged += new EventHandler(IdTextBox_TextChanged);
			_IdTextBox.KeyDown += new KeyEventHandler(IdTextBox_KeyDown);
			_IdTextBox.KeyPress += new KeyPressEventHandler(IdTextBox_KeyPress);
			_IdTextBox.KeyUp += new KeyEventHandler(IdTextBox_KeyUp);
			// top right bottom left
			_IdTextBox.Margin = new Padding(2, 2, 2, 2);
			// Sets the spring maximum, not a fixed width: the ID box grows up to 45 pixels (65
			// when read-only).
			UpdateIdTextBoxWidth(DefaultIdTextBoxWidth);

			SetWidthSpring(_IdTextBox, true);
			SetHeightSpring(_IdTextBox, true);
			
			// order matters since it'd otherwise effect what the edit is in the context of
			SetChildIndex(_IdLabelControl, 2);
			SetChildIndex(_IdTextBox, 3);

			// Keeps the text part at least 10 pixels wide so the ID box cannot squeeze it out.
			SetMinimumSpringSize(InnerTextBox, new Size(10, 0));
			
			// Sets the ID box text and raises IdChanged only if _Id is not already null, so this
			// may do nothing at construction.
			Id = null;
			// Set after Id because the Id setter marks the last edit as Id.
			_LastEdit = LastEdit.Text;
			
			IconVisible = true;
			
			ResumeLayout(false);
		}

		#region Public Properties

		[DefaultValue(0)]
		public int? Id
		{
			get { return _Id; }
			set
			{
				// Equal values return early, so setting the same ID raises no IdChanged and does
				// not reset the display item.
				if (!_Id.Equals(value))
				{
					_Id = value;

					if (value == null)
					{
						_IdTextBox.Text = "";
					}
					else
					{
						// Writing the box text re-enters IdTextBox_TextChanged; it parses back to
						// the same value, so the Equals check stops the recursion.
						_IdTextBox.Text = _Id.ToString();
					}
					
					_LastEdit = LastEdit.Id;
					ResetDataDisplayItem();
					// Set before ResetDataDisplayItem so the rebuilt display item is chosen by
					// ID, and again after it in case the rebuild changed Text.
					_LastEdit = LastEdit.Id;
					OnIdChanged(EventArgs.Empty);
				}
			}
		}

		public DropDownForm DataBrowserDropDownForm
		{
			get { return _DataBrowserDropDownForm; }
		}
		
		/// <summary>
		/// Convenience property that returns the content of the data browser drop down form, or null if there is no
		/// drop down form.
		/// </summary>
		public Control DataBrowserControl
		{
			get {
				if (DataBrowserDropDownForm != null)
				{
					return DataBrowserDropDownForm.Content;
				}
				return null;
			}
		}

		public DataContainer.DataContainer DataBrowserControlDataContainer
		{
			get
			{
				if (DataBrowserControl != null)
				{
					return DataContainerManager.Instance[DataBrowserControl];
				}
				return null;
			}
		}

		public TextBox IdTextBox
		{
			get { return _IdTextBox; }
		}

		public override bool ReadOnly
		{
			get
			{
				return base.ReadOnly;
			}

			set
			{
				base.ReadOnly = value;
				IdTextBox.ReadOnly = value;
				IdTextBox.BackColor = BackColor;
			}
		}

		protected virtual Size DataBrowserDropDownFormContentPreferredSize
		{
			// Throws if there is no drop-down form; the size callback calls it only when Content
			// is non-null.
			get { return DataBrowserDropDownForm.Content.Size; }
		}

		protected virtual bool DataBrowserDropDownArrowImageVisible
		{
			get { return !ReadOnly && DataBrowserDropDownForm != null && IconControl.Image != null && IconVisible; }
		}
		
		#endregion

		#region Public Events

		public event CancelEventHandler BeforeShowDataBrowserDropDownForm;

		public event EventHandler AfterShowDataBrowserDropDownForm;

		public event CancelEventHandler BeforeHideDataBrowserDropDownForm;

		public event EventHandler AfterHideDataBrowserDropDownForm;

		public event EventHandler IdChanged;

		public event KeyEventHandler IdTextKeyDown;

		public event KeyEventHandler IdTextKeyUp;

		public event KeyPressEventHandler IdTextKeyPress;
		
		#endregion

		#region Public Methods

		/// <summary>
		/// This method attempts to show the drop down for the data browser. This performs the required steps, including
		/// creating a new drop down if needed, registering and unregistering it, etc. Will return true if the drop down
		/// was successfully shown and false otherwise.
		/// </summary>
		/// <returns>
		/// Will return true if the drop down was successfully shown and false otherwise.
		/// </returns>
		public virtual bool ShowDataBrowserDropDownForm()
		{
			if (DataBrowserDropDownForm == null)
			{
				return false;
			}

			// Closes the history drop-down first so the two drop-downs are never open together.
			HideDropDown();

			// we do this here because it's simpler and means we don't need to worry about registering the drop down on control creation and worry 
			// about timing issues with other code. This will also allow us to change the drop down at runtime which might be a nice feature to have.
			RegisterWithDataBrowserDropDownForm();

			bool showResult = DataBrowserDropDownForm.ShowDropDown(this);

			// A failed show would otherwise leave handlers attached, and the next show would
			// attach them a second time.
			if (!showResult)
			{
				// can this even happen?
				UnregisterFromDataBrowserDropDownForm();
			}

			return showResult;
		}

		/// <summary>
		/// This will attempt to hide the data browser drop down form. This handles the situation around registering and
		/// unregistering the drop down. Will return true if the drop down is shown and then is successfully hidden and
		/// false if the drop down fails to hide.
		/// </summary>
		/// <returns>
		/// Will return true if the drop down is shown and then successfully hidden and false if the drop down fails to
		/// hide.
		/// </returns>
		public virtual bool HideDataBrowserDropDownForm()
		{
			// Returns true when this control does not own a visible browser, so callers treat
			// "already hidden" as success.
			if (!IsVisibleDataBrowserDropDownFormOwner())
			{
				return true;
			}

			// IMPORTANT: this doesn't trigger AfterHideDropDownForm! you need to do that if it's visible and this comes
			// back true i.e. that indicates the drop down was visible and it is now actually hidden. May seem counter 
			// intuitive, but we otherwise have re-entrancy issues with this.
			return DataBrowserDropDownForm.HideDropDown();
		}
		
		public virtual bool IsVisibleDataBrowserDropDownFormOwner()
		{
			return DataBrowserDropDownForm != null && DataBrowserDropDownForm.IsVisibleOwner(this);
		}

		public override bool ShowDropDown()
		{
			// Mirror of ShowDataBrowserDropDownForm: opening history closes the browser.
			HideDataBrowserDropDownForm();
			return base.ShowDropDown();
		}

		public virtual void SetDataFromId(int? id)
		{
			if (id == null)
			{
				Data = null;
				Id = null;
			
				// Text is cleared after Id, so OnTextChanged sees empty text and keeps Id null.
				Text = null;

				DataDisplayItem = null;
			}
			else
			{
				DataDisplayItem item = CreateDataDisplayItem(id);

				if (item != null)
				{
					DataDisplayItem = item;
				}
				else
				{
					// With no display item for the ID, only the ID box is set and the text is left
					// as it is.
					Id = id;
				}
			}
		}

		public override void AddDataToHistory()
		{
			// Entries without an ID are never added to history.
			if (Id != null)
			{
				base.AddDataToHistory();
			}
		}

		/// <summary>
		/// Call this method to indicate that the dropdown should be hidden and currently selected value, if any, should
		/// be selected. This method includes logic so that it doesn't accept the value if the combobox part of the
		/// control currently has the focus.
		/// </summary>
		protected void AcceptDataBrowserDropDownValue()
		{
			HideDataBrowserDropDownForm();

			// The form is hidden even when the value is rejected because the control is disabled
			// or read-only.
			if (Enabled && !ReadOnly)
			{
				AcceptDataBrowserDropDownValueHook();
			}
		}

		protected virtual void AcceptDataBrowserDropDownValueHook()
		{
			// Throws if the browser has no data container; this is reached only through the
			// handlers attached at registration.
			object selectedData = DataBrowserControlDataContainer.SelectedData;

			if (selectedData == null)
			{
				return;
			}

			object data = null;
			// For a multi-selection only the first item is taken; an empty array sets Data to
			// null.
			if (selectedData is object[])
			{
				object[] arrayData = (object[])selectedData;

				if (arrayData.Length > 0)
				{
					data = arrayData[0];
				}
			}
			else
			{
				data = selectedData;
			}

			Data = data;
		}

		#region Handling the DropDown (via a DropDownForm)

		/// <summary>
		/// Every handler added here must be removed in UnregisterFromDataBrowserDropDownForm, or
		/// repeated shows attach it again and it fires more than once.
		/// </summary>
		protected virtual void RegisterWithDataBrowserDropDownForm()
		{
			DataBrowserDropDownForm.BeforeShowDropDown += new CancelEventHandler(DataBrowserDropDownForm_BeforeShowDropDown);
			DataBrowserDropDownForm.AfterShowDropDown += new EventHandler(DataBrowserDropDownForm_AfterShowDropDown);
			DataBrowserDropDownForm.BeforeHideDropDown += new CancelEventHandler(DataBrowserDropDownForm_BeforeHideDropDown);
			DataBrowserDropDownForm.AfterHideDropDown += new EventHandler(DataBrowserDropDownForm_AfterHideDropDown);
			DataBrowserDropDownForm.ContentPreferredSizeCallback += new SizeEventHandler(DataBrowserDropDownForm_ContentPreferredSizeCallback);
			DataBrowserDropDownForm.EscapeKeyDown += new EventHandler(DataBrowserDropDownForm_EscapeKeyDown);
			DataBrowserDropDownForm.EnterKeyDown += new EventHandler(DataBrowserDropDownForm_EnterKeyDown);
			DataBrowserDropDownForm.VisibleChanged += new EventHandler(DataBrowserDropDownForm_VisibleChanged);
			DataBrowserControlDataContainer.SelectedDataActivated += new EventHandler(DataBrowserControlDataContainer_SelectedDataActivated);
		}

		protected virtual void UnregisterFromDataBrowserDropDownForm()
		{
			DataBrowserDropDownForm.BeforeShowDropDown -= new CancelEventHandler(DataBrowserDropDownForm_BeforeShowDropDown);
			DataBrowserDropDownForm.AfterShowDropDown -= new EventHandler(DataBrowserDropDownForm_AfterShowDropDown);
			DataBrowserDropDownForm.BeforeHideDropDown -= new CancelEventHandler(DataBrowserDropDownForm_BeforeHideDropDown);
			DataBrowserDropDownForm.AfterHideDropDown -= new EventHandler(DataBrowserDropDownForm_AfterHideDropDown);
			DataBrowserDropDownForm.ContentPreferredSizeCallback -= new SizeEventHandler(DataBrowserDropDownForm_ContentPreferredSizeCallback);
			DataBrowserDropDownForm.EscapeKeyDown -= new EventHandler(DataBrowserDropDownForm_EscapeKeyDown);
			DataBrowserDropDownForm.EnterKeyDown -= new EventHandler(DataBrowserDropDownForm_EnterKeyDown);
			DataBrowserDropDownForm.VisibleChanged -= new EventHandler(DataBrowserDropDownForm_VisibleChanged);
			DataBrowserControlDataContainer.SelectedDataActivated -= new EventHandler(DataBrowserControlDataContainer_SelectedDataActivated);
		}
		
		protected virtual bool HandleBeforeShowDataBrowserDropDownForm()
		{
			if (Data != null)
			{
				// this allows the data to "pretend" it has been selected which should then allow it to be scrolled to
				// (providing it's visible, of course)
				DataBrowserControlDataContainer.SelectedData = Data;
			}

			// Returning false cancels the show.
			return true;
		}

		protected virtual void HandleAfterHideDataBrowserDropDownForm()
		{
			// do nothing by default
		}

		protected virtual void OnBeforeShowDataBrowserDropDownForm(CancelEventArgs e)
		{
			if (BeforeShowDataBrowserDropDownForm != null)
			{
				BeforeShowDataBrowserDropDownForm(this, e);
			}
		}

		protected virtual void OnAfterShowDataBrowserDropDownForm(EventArgs e)
		{
			if (AfterShowDataBrowserDropDownForm != null)
			{
				AfterShowDataBrowserDropDownForm(this, e);
			}
		}

		protected virtual void OnBeforeHideDataBrowserDropDownForm(CancelEventArgs e)
		{
			if (BeforeHideDataBrowserDropDownForm != null)
			{
				BeforeHideDataBrowserDropDownForm(this, e);
			}
		}

		protected virtual void OnAfterHideDataBrowserDropDownForm(EventArgs e)
		{
			if (AfterHideDataBrowserDropDownForm != null)
			{
				AfterHideDataBrowserDropDownForm(this, e);
			}
		}

		protected virtual void OnIdChanged(EventArgs e)
		{
			if (IdChanged != null)
			{
				IdChanged(this, e);
			}
		}

		protected virtual void OnIdTextKeyDown(KeyEventArgs e)
		{
			HandleDropDownVisibilityToggleKeys(e);
			HandleDataBrowserDropDownFormVisibilityToggleKeys(e);

			if (IdTextKeyDown != null)
			{
				IdTextKeyDown(this, e);
			}
		}

		protected virtual void OnIdTextKeyUp(KeyEventArgs e)
		{
			if (IdTextKeyUp != null)
			{
				IdTextKeyUp(this, e);
			}
		}

		protected virtual void OnIdTextKeyPress(KeyPressEventArgs e)
		{
			if (IdTextKeyPress != null)
			{
				IdTextKeyPress(this, e);
			}
		}

		/// <summary>
		/// Called from both the text and ID key handlers, so the shortcuts work in either box.
		/// </summary>
		protected virtual void HandleDataBrowserDropDownFormVisibilityToggleKeys(KeyEventArgs e)
		{
			if (e.KeyData == ShowDataBrowserDropDownFormKeys)
			{
				ShowDataBrowserDropDownForm();
			}
			else if (e.KeyData == HideDataBrowserDropDownFormKeys)
			{
				HideDataBrowserDropDownForm();
			}
		}

		#endregion

		protected override void OnTextKeyDown(KeyEventArgs e)
		{
			HandleDataBrowserDropDownFormVisibilityToggleKeys(e);

			base.OnTextKeyDown(e);
		}
		
		protected override void OnIconDrag(EventArgs e)
		{
			// the user is starting to drag...go ahead and get the dropdown out of the way
			HideDataBrowserDropDownForm();

			base.OnIconDrag(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// draw our shiny custom overlay...
			if (DataBrowserDropDownArrowImageVisible)
			{
				Graphics graphics = e.Graphics;
				graphics.DrawImage(DataBrowserDropDownArrowImage, _DataBrowserDropDownArrowImageBounds);
			}
		}

		protected override void OnIconVisibleChanged(EventArgs e)
		{
			// Repaints at once so the arrow overlay, whose visibility depends on IconVisible,
			// matches the icon.
			Refresh();
			base.OnIconVisibleChanged(e);
		}
		
		protected override void OnIconClick(EventArgs e)
		{
			base.OnIconClick(e);

			DataBrowserDropDownIconClick();
		}
		
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);

			Point point = PointToClient(Cursor.Position);
			// Clicks on the icon are skipped here because OnIconClick already opens the browser;
			// this avoids opening it twice.
			if (!IconControl.Bounds.Contains(point) && _DataBrowserDropDownArrowImageBounds.Contains(point))
			{
				DataBrowserDropDownIconClick();
			}
		}
		
		protected override void OnTextChanged(EventArgs e)
		{
			// Clearing the text also clears the ID; the last edit is then Text.
			if (string.IsNullOrEmpty(Text))
			{
				Id = null;
			}
			
			_LastEdit = LastEdit.Text;

			base.OnTextChanged(e);
		}

		protected override void OnContextMenuChanged(EventArgs e)
		{
			// pass the context menu on down to our inner text box...
			IdTextBox.ContextMenu = ContextMenu;

			base.OnContextMenuChanged(e);
		}

		protected override void OnReadOnlyChanged(EventArgs e)
		{
			base.OnReadOnlyChanged(e);

			if (_IdTextBox != null)
			{
				int width = DefaultIdTextBoxWidth;
				if (ReadOnly)
				{
					// A read-only ID has no caret or editing room, so it gets a wider maximum.
					width = 65;
				}

				UpdateIdTextBoxWidth(width);
			}

			if (Visible)
			{
				Invalidate(_DataBrowserDropDownArrowImageBounds);
			}
		}

		protected override DataDisplayItem CreateDataDisplayItem()
		{
			// we always try to choose between Id, Text, or both appropriately....
			bool idIsLastEdit = false;
			// A focused ID box counts as the last edit even if Text changed after it.
			if (IdTextBox.Focused || _LastEdit == LastEdit.Id)
			{
				idIsLastEdit = true;
			}

			DataDisplayItem dataDisplayItem = null;
			
			if (idIsLastEdit)
			{
				dataDisplayItem = CreateDataDisplayItem(Id);

				if (dataDisplayItem == null)
				{
					// even if the id appeared to be the last edit you don't want to clear what the user explicitly asked
					// for in the text field...i.e. this way you only get nulling the text onto the thing if you had an empty id
					if (Id == null)
					{
						dataDisplayItem = base.CreateDataDisplayItem();
					}
				}
			}
			else
			{
				dataDisplayItem = base.CreateDataDisplayItem();

				// With empty text and nothing matched, fall back to the ID.
				if (dataDisplayItem == null && string.IsNullOrEmpty(Text))
				{
					dataDisplayItem = CreateDataDisplayItem(Id);
				}
			}
			
			return dataDisplayItem;
		}

		protected virtual IdDataDisplayItem CreateDataDisplayItem(int? id)
		{
			if (DataDisplayItemFactory is IIdDataDisplayItemFactory)
			{
				return ((IIdDataDisplayItemFactory)DataDisplayItemFactory).CreateDataDisplayItem(id);
			}
			return null;
		}
		
		protected override void ApplyDataDisplayItem(DataDisplayItem item)
		{
			base.ApplyDataDisplayItem(item);

			if (item is IdDataDisplayItem)
			{
				// Goes through the Id setter, so IdChanged fires only if the value really changed.
				Id = ((IdDataDisplayItem)item).Id;
			}
			else
			{
				Id = null;
			}
		}

		protected virtual void UpdateIdTextBoxWidth(int width)
		{
			_IdTextBoxWidth = width;
			SetMaximumSpringSize(_IdTextBox, new Size(_IdTextBoxWidth, 0));
		}

		#endregion

		private void DataBrowserDropDownIconClick()
		{
			if (DataBrowserDropDownArrowImageVisible)
			{
				ShowDataBrowserDropDownForm();
			}
		}

		private void DataBrowserDropDownForm_BeforeShowDropDown(object sender, CancelEventArgs e)
		{
			OnBeforeShowDataBrowserDropDownForm(e);
			if (!e.Cancel)
			{
				e.Cancel = !HandleBeforeShowDataBrowserDropDownForm();
			}
		}

		private void DataBrowserDropDownForm_AfterShowDropDown(object sender, EventArgs e)
		{
			OnAfterShowDataBrowserDropDownForm(e);
		}

		private void DataBrowserDropDownForm_BeforeHideDropDown(object sender, CancelEventArgs e)
		{
			OnBeforeHideDataBrowserDropDownForm(e);
		}

		private void DataBrowserDropDownForm_AfterHideDropDown(object sender, EventArgs e)
		{
			OnAfterHideDataBrowserDropDownForm(e);
		}

		private void DataBrowserDropDownForm_ContentPreferredSizeCallback(object sender, SizeEventArgs e)
		{
			if (DataBrowserDropDownForm.Content != null)
			{
				e.Size = DataBrowserDropDownFormContentPreferredSize;
			}
		}

		private void DataBrowserDropDownForm_EscapeKeyDown(object sender, EventArgs e)
		{
			HideDataBrowserDropDownForm();
		}

		private void DataBrowserDropDownForm_EnterKeyDown(object sender, EventArgs e)
		{
			AcceptDataBrowserDropDownValue();
		}

		private void DataBrowserDropDownForm_VisibleChanged(object sender, EventArgs e)
		{
			// Unregister only when the form has really been hidden. Windows can show it again
			// during a hide (focus restore causing BeforeShow -> Show -> VisibleChanged), which
			// cancels the hide.
			if (!DataBrowserDropDownForm.Visible)
			{
				// kind of lame, but make SURE we don't unregister if the form has somehow found it's way back to visible
				// again. This could happen with the age old question of "why does Windows sometimes work the way it does?"
				// such as when hiding a form restores focus to the last child i.e. causing a BeforeShow -> Show -> VisibleChanged
				// all in the context of the Before*Hide event which ends up canceling it.
				UnregisterFromDataBrowserDropDownForm();
 
				// Done here, not in HideDataBrowserDropDownForm, to avoid re-entrancy while
				// hiding.
				HandleAfterHideDataBrowserDropDownForm();
			}
		}
		
		private void DataBrowserControlDataContainer_SelectedDataActivated(object sender, EventArgs e)
		{
			// default to selecting the value when you double click or press enter...
			AcceptDataBrowserDropDownValue();
		}

		private void IdTextBox_TextChanged(object sender, EventArgs e)
		{
			String text = IdTextBox.Text;

			if (text != null)
			{
				text = text.Trim();

				if (text.Length > 0)
				{
					// Starts at the current Id so a parse failure keeps it; the value is reached
					// only when parsing succeeds.
					int? id = Id;
					bool valid = true;

					try
					{
						id = int.Parse(text);
					} 
					catch (Exception)
					{
						valid = false;
					}

					// Negative numbers are rejected like text that is not a number, e.g. "-5"
					// restores the previous ID text.
					if (valid && id < 0)
					{
						valid = false;
					}
					
					if (valid)
					{
						Id = id;
					}
					else
					{
						// Rejected input is undone by restoring the box text; that edit re-enters
						// this handler with valid text or empty text.
						if (Id == null)
						{
							IdTextBox.Text = "";
						}
						else
						{
							IdTextBox.Text = Id.ToString();
						}
					}
					
					return;
				}

				Id = null;
				return;
			}

			Id = null;
		}

		private void IdTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			OnIdTextKeyDown(e);
		}

		private void IdTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			OnIdTextKeyUp(e);
		}

		private void IdTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			OnIdTextKeyPress(e);
		}

		private void IdLabelControl_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicking the "ID: " label acts like clicking into the ID box with its contents
			// selected.
			IdTextBox.SelectAll();
			IdTextBox.Focus();
		}

		public interface IIdDataDisplayItemFactory : IDataDisplayItemFactory
		{
			IdDataDisplayItem CreateDataDisplayItem(int? id);
		}

		public abstract class IdDataDisplayItem : DataDisplayItem
		{
			public IdDataDisplayItem(Object data, IDataDisplayStrategy dataDisplayStrategy)
				: base(data, dataDisplayStrategy)
			{
			}

			public abstract int? Id
			{
				get;
			}
		}
	}
}
