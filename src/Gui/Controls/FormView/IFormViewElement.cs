using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// Specifies a 'slot' in the <see cref="DataFormViewModel" />; representing
    /// part of the <see cref="DataFormViewModel" />'s data.  A turned-on 
    /// <see cref="IFormViewElement" /> may have its value modified; propagated
    /// its state to its editor; and respond to its editor's change in state.
    /// </summary>
    public interface IFormViewElement : IDisposeNotifier
    {
        /// <summary>
        /// Gets/Sets the <see cref="FormViewModel" /> that contains this element.
        /// </summary>
        FormViewModel FormViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets whether the element has been modified.
        /// </summary>
        bool Modified
        {
            get;
            set;
        }


        /// <summary>
        /// Turns the <see cref="IFormViewElement"/> on or off.  Element must stop all
        /// interaction with its followers and its editor when turned off.
        /// </summary>
        bool Active
        {
            // Turning an element off must end all interaction with its followers and its editor,
            // not just hide it.
            get;
            set;
        }

        #region DataProperities

        /// <summary>
        /// The name of the underlying data attribute that the <see cref="IFormViewElement" /> implements.
        /// </summary>
        string Name
        {
            get;
        }


        /// <summary>
        /// The identity of the data
        /// </summary>
        object Id
        {
            get;
        }



		/// <summary>
		/// The value of the data attribute.
        /// The value of the editor is reflected in this value after the form is saved.
		/// </summary>
        object Value
        {
            // Read-only here: edits in the editor reach Value only when the form is saved, through
            // StoreValue.
            get;
        }
        #endregion 'Data Setting' Properities

        #region GuiSpecification

        /// <summary>
        /// The description found in the <see cref="ToolTip" /> of the 
        /// <see cref="DataFormViewModel" /> when the user mouses over this 
        /// <see cref="IFormViewElement" />'s editor.
        /// </summary>
        string Description
        {
            get;
        }


        /// <summary>
        /// Icon displayed by the form view if icons are being shown.
        /// </summary>
        Image Icon
        {
            get;
        }


        /// <summary>
        /// Gets/sets whether the data behind this element can be modified
        /// in the Gui.
        /// </summary>
        bool ReadOnly
        {
            // ReadOnly governs the data and EditorReadOnly governs the editor, so the two can
            // differ.
            get;
            set;
        }


        /// <summary>
        /// Gets/sets whether the element should show up in a form view.
        /// </summary>
        bool Visible
        {
            get;
            set;
        }


        ///<summary>
        ///Gets/sets the current window state of the control
        ///</summary>
        FormWindowState WindowState
        {
            // Check WindowStateSupported before setting this. CurrentEditor is the editor that
            // GetWindowStateEditor returns for the current state.
            get;
            set;
        }


        ///<summary>
        ///Returns the control used by the current windowstate
        ///</summary>
        Control CurrentEditor
        {
            get;
        }


        /// <summary>
        /// Owned editor should be sensitive to this attribute.  An element 
        /// may itself be read-only but lazily allow edits on its editor.
        /// </summary>
        bool EditorReadOnly
        {
            get;
            set;
        }
        #endregion 'Gui Specification' Properities

        #region GuiUsage

        /// <summary>
        /// Specifies whether this field is required to have a value.
        /// </summary>
        bool ValueRequired
        {
            // Read-only; together with ValueExists and EditorValueExists, it lets validation flag
            // a required field that is empty.
            get;
        }


        /// <summary>
        /// Gets a flag that indicates whether the value exists
        /// </summary>
        bool ValueExists
        {
            // ValueExists reports on the stored value and EditorValueExists on the editor. They
            // can differ until the editor value is stored or a value is loaded.
            get;
        }


        /// <summary>
        /// Gets a flag that indicates if the editor has a value
        /// </summary>
        bool EditorValueExists
        {
            get;
        }

        /// <summary>
        /// Specifies whether this field is clearable.
        /// </summary>
        bool EditorValueClearable
        {
            get;
        }
        #endregion 'Gui Usage' Properties

        #region Events

        /// <summary>
        /// Each change event below is named after the property or action it reports, so listeners
        /// can subscribe only to what they need.
        /// </summary>
        event EventHandler ActiveChanged;

        event EventHandler ModifiedChanged;


        event EventHandler NameChanged;

        /// <summary>
        /// Raised when the element value has changed.
        /// </summary>
        event EventHandler ValueChanged;
        event EventHandler DescriptionChanged;
        event EventHandler IconChanged;
        event EventHandler ReadOnlyChanged;
        event EventHandler ValueRequiredChanged;
        event EventHandler VisibleChanged;

        ///<summary>
        ///Raised when the window state of the control has changed
        ///</summary>
        event WindowStateChangedEventHandler WindowStateChanged;


        /// <summary>
        /// Raised when the value of the editor has changed as an Applied edit.
        /// </summary>
        event EventHandler EditorValueChanged;
        
        /// <summary>
        /// Raised when the value of the editor has changed as a Programmatic edit.
        /// </summary>
        event EventHandler EditorValueProgrammaticallyChanged;


        event EventHandler EditorValidationResultChanged;

        event EventHandler EditorEnter;
        event EventHandler EditorLeave;
        event EventHandler EditorReadOnlyChanged;

        /// <summary>
        /// Raised when the value has been loaded.
        /// </summary>
        event EventHandler ValueLoaded;

        /// <summary>
        /// Raised when the value has been stored.
        /// </summary>
        event EventHandler ValueStored;

        #endregion 'Events' Properties

        #region Methods

        ///<summary>
        ///Returns if the form supports this window state.  Standard form supports that 
        ///the normal window state requires an edit control.
        ///</summary>
        bool WindowStateSupported(FormWindowState windowState);

        ///<summary>
        ///The editor that should be used when a given window state is being used
        ///</summary>
        Control GetWindowStateEditor(FormWindowState windowState);


        /// <summary>
        /// Reads a named attribute of the underlying data attribute that this element implements.
        /// </summary>
        string GetAttributeValue(string attributeName);


        /// <summary>
        /// Gets the value of element's editor.
        /// </summary>
        object GetEditorValue();


        /// <summary>
        /// Sets the value of the element's editor.
        /// </summary>
        /// <param name="value">The value to set the editor to.</param>
        void SetEditorValue(object value, bool isModification);


        /// <summary>
        /// Clears the value of the element's editor.
        /// </summary>
        void ClearEditorValue();


        /// <summary>
        /// Checks the datastore for a value and sets the local editors
        /// to that new value.
        /// </summary>
        void LoadValue();


        /// <summary>
        /// Takes the value of the element's editor and stores it to
        /// the datastore.
        /// </summary>
        void StoreValue();


        /// <summary>
        /// Returns a bool so callers can decide whether there is anything to store.
        /// </summary>
        bool EditorValueDiffers();


        /// <summary>
        /// Runs the element against a collection of validators registered
        /// with this element.
        /// </summary>
        ValidationResult ValidateValue();


        /// <summary>
        /// Validates the value of the element's editor.
        /// </summary>
        ValidationResult ValidateEditorValue();


        void ResolveEditorValue();

        void HandleDoubleClick(MouseEventArgs e);
        #endregion 'Data Manipulator' methods
    }
}
