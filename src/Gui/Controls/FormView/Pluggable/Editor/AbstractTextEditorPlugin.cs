using System;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable.Editor
{
	/// <summary>
	/// Base for editors whose minimized-state editor is a TextControl; text changes on it are
	/// reported as editor value changes.
	/// </summary>
	public abstract class AbstractTextEditorPlugin : AbstractEditorPlugin
	{

		#region Constructors
		
		public AbstractTextEditorPlugin(TextControl windowStateMinimizedEditor)
			: this(windowStateMinimizedEditor, null)
		{
		}


		public AbstractTextEditorPlugin(TextControl windowStateMinimizedEditor, Control windowStateNormalEditor)
			: this(windowStateMinimizedEditor, windowStateNormalEditor, null)
		{
		}


		public AbstractTextEditorPlugin(TextControl windowStateMinimizedEditor,
			Control windowStateNormalEditor,
			Control windowStateMaximizedEditor)
			: this(windowStateMinimizedEditor, windowStateNormalEditor, windowStateMaximizedEditor, FormWindowState.Minimized)
		{
		}

		public AbstractTextEditorPlugin(TextControl windowStateMinimizedEditor,
			Control windowStateNormalEditor,
			Control windowStateMaximizedEditor,
			FormWindowState windowState)
			: base(windowStateMinimizedEditor, windowStateNormalEditor, windowStateMaximizedEditor, windowState)
		{
			// Make sure the border is empty always, we do not
			// want the standard border as it is already being taken
			// care of by the group border
			windowStateMinimizedEditor.PaddingBorder = Border.Empty;
		}

		#endregion // Constructors


		#region Properties

		protected virtual TextControl TextControl
		{
			get
			{
				// The cast throws if the minimized-state editor is not a TextControl, so
				// subclasses must always pass one as the first constructor argument.
				return (TextControl) GetWindowStateEditor(FormWindowState.Minimized);
			}
		}

		#endregion // Properties


		#region Methods

		/// <summary>
		/// A read-only field is cleared only when it is a DropDownTextControl marked Clearable;
		/// otherwise the call does nothing.
		/// </summary>
		public override void ClearEditorValue()
		{
			DropDownTextControl ddtc = this.TextControl as DropDownTextControl;

			// Our text control is not read only or it is and it has a drop down that
			// is clearable
			if (!this.TextControl.InnerTextBox.ReadOnly || (ddtc != null && ddtc.Clearable))
			{
				// Let the base clear the value so everything is
				// marked dirty and what not.
				base.ClearEditorValue();
				TextControl.Text = null;
			}
		}


		public override void HandleDoubleClick(MouseEventArgs e)
		{
			TextControl textControl = this.TextControl;
			// Disabled or read-only controls ignore double-clicks, so the value cannot change
			// through this path.
			if (!textControl.Enabled || textControl.ReadOnly)
				return;

			// ComboBoxControl is checked before DropDownTextControl, so a control matching both
			// steps to its next item instead of opening the drop-down.
			ComboBoxControl cbc = textControl as ComboBoxControl;
			if (cbc != null)
			{
				// We need to toggle the index in the text box
				// to the next selected value
				cbc.SelectNextItem();
			}
			else
			{
				DropDownTextControl ddtc = textControl as DropDownTextControl;
				if (ddtc != null)
				{
					ddtc.ShowDropDown();
				}
			}
		}

		protected override void RegisterWithWindowStateMinimizedEditor(Control windowStateMinimizedEditor)
		{
			base.RegisterWithWindowStateMinimizedEditor(windowStateMinimizedEditor);

			TextControl.TextChanged += new EventHandler(TextControl_TextChanged);
		}

		protected override void UnregisterFromWindowStateMinimizedEditor(Control windowStateMinimizedEditor)
		{
			base.UnregisterFromWindowStateMinimizedEditor(windowStateMinimizedEditor);
			// Removing a fresh delegate works because delegates to the same method on the same
			// instance compare equal.
			TextControl.TextChanged -= new EventHandler(TextControl_TextChanged);
		}

		protected virtual void TextControl_TextChanged(object sender, EventArgs e)
		{
			OnEditorValueChanged(e);
		}
		#endregion // Methods
	}
}
