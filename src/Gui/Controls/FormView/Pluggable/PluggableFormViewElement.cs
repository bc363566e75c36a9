/*
 * Composes a form field from a data plugin, an editor plugin and an optional validator plugin. The
 * data plugin holds the stored value and its metadata, and the editor plugin holds the control and
 * the value being edited. The element relays the plugins' change events as its own and tracks
 * Modified and Active state. It moves values between the plugins: LoadValue copies the data value
 * into the editor without counting as a modification, and StoreValue hands the editor value to the
 * data plugin. The editor's read-only flag is derived from both the data plugin and an optional
 * FormViewModel. AbstractDataPlugin gives data plugins change-notifying properties and a string
 * attribute table, and leaves Value and StoreValue to subclasses.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Cytera.Mesa.Util;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable
{
	#region PluggableFormViewElement Class

	public class PluggableFormViewElement : DisposeNotifier, IFormViewElement
	{
		private IDataPlugin _Data;
        private IEditorPlugin _Editor;
        private IValidatorPlugin _Validator;
		
        private FormViewModel _FormViewModel;
        private bool _Modified;
        private bool _Active;
        /// <summary>
        /// True only for the span of a non-modifying SetEditorValue, so editor change events raised
        /// during that call cannot set Modified.
        /// </summary>
        private bool _SuppressModification;

        /// <summary>
        /// Last result recorded by ValidateEditorValue. It starts as the valid instance, so a first
        /// valid result raises no change event.
        /// </summary>
        private ValidationResult _EditorValidationResult;

		public PluggableFormViewElement(IDataPlugin data, IEditorPlugin editor)
            :this(data, editor, null)
		{
		}

        /// <summary>
        /// Data and editor are dereferenced here, so neither may be null; the validator may be
        /// null. Each plugin gets its back-reference to this element before the element subscribes
        /// to the plugins' events.
        /// </summary>
        public PluggableFormViewElement(IDataPlugin data, IEditorPlugin editor, IValidatorPlugin validator)
        {
            _Data = data;
            _Editor = editor;
            _Validator = validator;

            _EditorValidationResult = ValidationResult.ValidInstance;

            _Data.FormViewElement = this;
            _Editor.FormViewElement = this;
            if (_Validator != null)
            {
                _Validator.FormViewElement = this;
            }
            
            _Modified = false;
            _Active = false;
            _SuppressModification = false;
            
            _Data.NameChanged += new EventHandler(Data_NameChanged);
            _Data.ValueChanged += new EventHandler(Data_ValueChanged);
            _Data.DescriptionChanged += new EventHandler(Data_DescriptionChanged);
            _Data.IconChanged += new EventHandler(Data_IconChanged);
            _Data.ReadOnlyChanged += new EventHandler(Data_ReadOnlyChanged);
            _Data.ValueRequiredChanged += new EventHandler(Data_ValueRequiredChanged);
            _Data.VisibleChanged += new EventHandler(Data_VisibleChanged);

            _Editor.WindowStateChanged += new WindowStateChangedEventHandler(Editor_WindowStateChanged);
            _Editor.EditorValueChanged += new EventHandler(Editor_EditorValueChanged);
            _Editor.EditorValueProgrammaticallyChanged += new EventHandler(Editor_EditorValueProgrammaticallyChanged);
            _Editor.EditorEnter += new EventHandler(Editor_EditorEnter);
            _Editor.EditorLeave += new EventHandler(Editor_EditorLeave);
            _Editor.ReadOnlyChanged += new EventHandler(Editor_ReadOnlyChanged);
		}
		
        public virtual FormViewModel FormViewModel
        {
            get
            {
                return _FormViewModel;
            }
            // Detaches from the previous model before attaching to the new one, so only the
            // current model's ReadOnlyChanged reaches this element. Assigning null leaves the
            // editor's read-only flag as it was, because no recomputation runs.
            set
            {
            	if(_FormViewModel!=null) {
                    // A new delegate over the same instance method compares equal, so this removes
                    // the subscription made when that model was assigned.
                    _FormViewModel.ReadOnlyChanged -= new EventHandler(this.FormViewModel_ReadOnlyChanged);
            	}
                _FormViewModel = value;
                if (_FormViewModel != null) {
                    _FormViewModel.ReadOnlyChanged += new EventHandler(this.FormViewModel_ReadOnlyChanged);
                    UpdateEditorReadOnlyState();
                }
            }
		}
		
		public virtual bool Modified
		{
			get
			{
				return _Modified;
			}
			set
			{
                // Setting true is ignored while a non-modifying editor update is in progress or
                // while the data is read-only. Setting false always goes through. ModifiedChanged
                // fires only on an actual change, so assigning the current value is silent.
                if (value && (_SuppressModification || ReadOnly))
				{
					return;
				}

				if (_Modified != value)
				{
					_Modified = value;
					OnModifiedChanged(EventArgs.Empty);
				}
			}
		}

		public virtual bool Active
		{
			get
			{
				return _Active;
			}
			set
			{
				// OnActiveChanged focuses the editor's current control when the element becomes
				// active, before listeners are told.
				if (_Active != value)
				{
					_Active = value;
					OnActiveChanged(EventArgs.Empty);
				}
			}
		}

		#region Plugin Data Properties

		public virtual string Name
		{
			get
			{
				return Data.Name;
			}
		}

        public virtual Object Id
        {
            get
            {
                return Data.Id;
            }
        }

		public virtual Object Value
		{
			get
			{
				return Data.Value;
			}
		}
		
		public virtual string Description
		{
			get
			{
				return Data.Description;
			}
		}

		public virtual Image Icon
		{
			get
			{
				return Data.Icon;
			}
		}

		public virtual bool ReadOnly
		{
			get
			{
				return Data.ReadOnly;
			}
			set
			{
                // AbstractDataPlugin raises ReadOnlyChanged only on a real change. That event
                // reaches Data_ReadOnlyChanged, which recomputes the editor's read-only flag and
                // relays the event.
                Data.ReadOnly = value;
			}
		}
		
		public virtual bool Visible
		{
			get
			{
				return Data.Visible;
			}
			set
			{
                Data.Visible = value;
			}
		}
		
		#endregion

		#region Plugin Editor Properties

		public virtual Control CurrentEditor
		{
			get
			{
				return Editor.CurrentEditor;
			}
		}

		public virtual FormWindowState WindowState
		{
            get
            {
                return Editor.WindowState;
            }
			set
			{
                // A state the editor does not support is dropped without error and without any
                // event.
                if (WindowStateSupported(value))
				{
					Editor.WindowState = value;
				}
			}
        }

        public virtual bool EditorReadOnly
        {
            get
            {
                return Editor.ReadOnly;
            }
            // UpdateEditorReadOnlyState writes this, so a direct assignment is overwritten at the
            // next data or model read-only change.
            set
            {
                Editor.ReadOnly = value;
            }
		}

		#endregion

		#region Plugin Validator Properties

		public virtual bool ValueRequired
		{
			get
			{
				return Data.ValueRequired;
			}
		}
		
		public virtual bool ValueExists
		{
			get
			{
				return Data.ValueExists;
			}
		}
		
		public virtual bool EditorValueExists
		{
			get
			{
				return Editor.ValueExists;
			}
		}
		
        public bool EditorValueClearable
        {
            get
            {
                return Editor.ValueClearable;
            }
        }

		#endregion

		public IDataPlugin Data
		{
			get
			{
				return _Data;
			}
		}
		
		public IEditorPlugin Editor
		{
			get
			{
				return _Editor;
			}
		}
		
        public IValidatorPlugin Validator
        {
            get
            {
                return _Validator;
            }
        }

		#region Events

		public event EventHandler ActiveChanged;
		public event EventHandler ModifiedChanged;
		public event EventHandler NameChanged;
		public event EventHandler ValueChanged;
		public event EventHandler DescriptionChanged;
		public event EventHandler IconChanged;
		public event EventHandler ReadOnlyChanged;
		public event EventHandler ValueRequiredChanged;
		public event EventHandler VisibleChanged;
		public event WindowStateChangedEventHandler WindowStateChanged;
		public event EventHandler EditorValueChanged;
		public event EventHandler EditorValueProgrammaticallyChanged;
		public event EventHandler EditorValidationResultChanged;
		public event EventHandler EditorEnter;
		public event EventHandler EditorLeave;
		public event EventHandler EditorReadOnlyChanged;
        public event EventHandler ValueLoaded;
        public event EventHandler ValueStored;
        
		#endregion

		#region External Method Wrappers

		/// <returns>True if the editor supports the window state.</returns>
		public virtual bool WindowStateSupported(FormWindowState windowState)
		{
			return Editor.WindowStateSupported(windowState);
		}
		
		/// <returns>Control corresponding to the requested window state.</returns>
        public virtual Control GetWindowStateEditor(FormWindowState windowState)
		{
			return Editor.GetWindowStateEditor(windowState);
		}

        public virtual string GetAttributeValue(string attributeName)
        {
            return Data.GetAttributeValue(attributeName);
        }
    
		#region External Value Methods

		public virtual Object GetEditorValue()
		{
			return Editor.GetEditorValue();
		}
		
		public virtual void SetEditorValue(Object value)
		{
			SetEditorValue(value, true);
		}

		/// <summary>
		/// With isModification false, the flag blocks editor change events from turning Modified on
		/// during the update, and Modified keeps its prior value. With true, Modified is set
		/// afterwards, which the Modified setter still ignores while the data is read-only.
		/// </summary>
		public virtual void SetEditorValue(Object value, bool isModification)
		{
            if (!isModification)
            {
                _SuppressModification = true;
            }
			Editor.SetEditorValue(value);
            if (!isModification)
            {
                _SuppressModification = false;
                return;
            }
            Modified = true;
        }

        public virtual void ClearEditorValue()
        {
            Editor.ClearEditorValue();
        }

        /// <summary>
        /// The data value goes into the editor as a non-modification. Modified is then cleared
        /// explicitly, because a Modified value that was already true would otherwise survive the
        /// load. ValueLoaded fires last, so listeners see the reset state.
        /// </summary>
        public virtual void LoadValue()
        {
        	Object value = Data.Value;
        	SetEditorValue(value, false);
        	Modified = false;
            OnValueLoaded(EventArgs.Empty);
        }

        /// <summary>
        /// Passes the editor's current value straight to the data plugin; Modified is not cleared
        /// here.
        /// </summary>
        public virtual void StoreValue()
        {
        	Object value = GetEditorValue();
        	Data.StoreValue(value);
            OnValueStored(EventArgs.Empty);
        }

		#endregion

		#region External Validation Methods

        /// <summary>
        /// Returns true when the editor and data values differ, using the same rules as the data
        /// plugin's change check. The same reference, including both null, gives false. Exactly one
        /// null gives true. Two ILists use ListUtils.ListEquals, and anything else uses Equals. For
        /// example, 5 in the editor and 5 in the data as separate boxed ints are different
        /// references but Equals, so the result is false.
        /// </summary>
        public virtual bool EditorValueDiffers()
        {
			Object editorValue = Editor.GetEditorValue();
			Object dataValue = Data.Value;

			bool eql;
			if (Object.ReferenceEquals(editorValue, dataValue))
			{
				eql = false;
			} 
			else if((editorValue == null && dataValue != null) || (editorValue != null && dataValue == null))
			{
				eql = true;
			}
			else if(editorValue is IList && dataValue is IList)
			{
				eql = !ListUtils.ListEquals((IList)editorValue, (IList)dataValue);
			}
			else
			{
				eql = !editorValue.Equals(dataValue);
			}
			
			return eql;
        }

        public virtual ValidationResult ValidateValue()
        {
            // Unlike ValidateEditorValue, this passes the validator's result through as is, and it
            // neither records the result nor raises an event.
            return (Validator != null) ? Validator.ValidateValue(this) : ValidationResult.ValidInstance;
        }

		/// <returns>ValidationResult</returns>
		public virtual ValidationResult ValidateEditorValue()
		{
			ValidationResult result = null;
			
			if (Validator != null)
			{
				result = Validator.ValidateEditorValue(this);
			}

			// Validators are not required, but it is not legal to return null from one which is provided
			if (result == null)
			{
				result = ValidationResult.ValidInstance;
			}

			// Whatever ValidationResult.Equals reports decides whether the result changed. Only a
			// change is recorded and announced, so repeating the same result fires
			// EditorValidationResultChanged once.
			if (!_EditorValidationResult.Equals(result))
			{
				_EditorValidationResult = result;

				OnEditorValidationResultChanged(EventArgs.Empty);
			}

			return result;
		}

		#endregion
		
		public virtual void ResolveEditorValue()
		{
			Editor.ResolveEditorValue();
		}
		
		#endregion

        public virtual void HandleDoubleClick(MouseEventArgs e)
        {
            Editor.HandleDoubleClick(e);
        }

		#region Event Firing

        protected void OnModifiedChanged(EventArgs e)
        {
            if (ModifiedChanged != null)
                ModifiedChanged(this, e);
        }

		protected void OnActiveChanged(EventArgs e)
		{
			// The focus request runs before ActiveChanged listeners. When becoming active, a null
			// CurrentEditor would throw here.
			if (Active) Editor.CurrentEditor.Focus();
			if (ActiveChanged != null)
				ActiveChanged(this, e);
		}

		protected void OnNameChanged(EventArgs e)
		{
			if (NameChanged != null)
				NameChanged(this, e);
		}

		protected void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		protected void OnDescriptionChanged(EventArgs e)
		{
			if (DescriptionChanged != null)
				DescriptionChanged(this, e);
		}

		protected void OnIconChanged(EventArgs e)
		{
			if (IconChanged != null)
				IconChanged(this, e);
		}

		protected void OnReadOnlyChanged(EventArgs e)
		{
			if (ReadOnlyChanged != null)
				ReadOnlyChanged(this, e);
		}

		protected void OnValueRequiredChanged(EventArgs e)
		{
			if (ValueRequiredChanged != null)
				ValueRequiredChanged(this, e);
		}

		protected void OnVisibleChanged(EventArgs e)
		{
			if (VisibleChanged != null)
				VisibleChanged(this, e);
		}

        protected void OnWindowStateChanged(WindowStateChangedEventArgs e)
        {
            if (WindowStateChanged != null)
                WindowStateChanged(this, e);
        }

		protected void OnEditorValueChanged(EventArgs e)
		{
            // Every user edit marks the element modified before listeners run, so they already see
            // Modified true. The Modified setter ignores this during a non-modifying
            // SetEditorValue or while the data is read-only.
            Modified = true;
            
            if (EditorValueChanged != null)
				EditorValueChanged(this, e);
		}

		protected void OnEditorValueProgrammaticallyChanged(EventArgs e)
        {
            // Unlike OnEditorValueChanged, this leaves Modified untouched.
            if (EditorValueProgrammaticallyChanged != null)
				EditorValueProgrammaticallyChanged(this, e);
		}

        protected void OnEditorValidationResultChanged(EventArgs e)
        {
            if (EditorValidationResultChanged != null)
                EditorValidationResultChanged(this, e);
        }

		protected void OnEditorEnter(EventArgs e)
		{
			if (EditorEnter != null)
				EditorEnter(this, e);
		}

		protected void OnEditorLeave(EventArgs e)
		{
			if (EditorLeave != null)
				EditorLeave(this, e);
		}

        protected void OnEditorReadOnlyChanged(EventArgs e)
        {
			if (EditorReadOnlyChanged != null)
				EditorReadOnlyChanged(this, e);
        }

        protected void OnValueLoaded(EventArgs e)
        {
            if (ValueLoaded != null)
                ValueLoaded(this, e);
        }

        protected void OnValueStored(EventArgs e)
        {
            if (ValueStored != null)
                ValueStored(this, e);
        }

		#endregion

		protected override void DisposeManagedResources()
		{
            // The element disposes all three plugins it was constructed with, so it owns them and
            // they must not be shared with another element.
            Data.Dispose();
            Editor.Dispose();
            if (Validator != null)
            {
                Validator.Dispose();
            }
            base.DisposeManagedResources();
		}
		
		public override string ToString()
		{
			// Returns the data plugin's Name, which may be null if it was never set.
			return this.Name;
		}

		#region Event Handlers

		private void Data_NameChanged(object sender, EventArgs e)
		{
			OnNameChanged(e);
		}

		private void Data_ValueChanged(object sender, EventArgs e)
		{
			OnValueChanged(e);
		}

		private void Data_DescriptionChanged(object sender, EventArgs e)
		{
			OnDescriptionChanged(e);
		}

		private void Data_IconChanged(object sender, EventArgs e)
		{
			OnIconChanged(e);
		}
		
		private void Data_ReadOnlyChanged(object sender, EventArgs e)
		{
        	// The editor is synced before the element's ReadOnlyChanged fires, so listeners
        	// already see the updated editor state.
        	UpdateEditorReadOnlyState();
			OnReadOnlyChanged(e);
		}

		private void Data_ValueRequiredChanged(object sender, EventArgs e)
		{
			OnValueRequiredChanged(e);
		}

		private void Data_VisibleChanged(object sender, EventArgs e)
		{
			OnVisibleChanged(e);
		}
		
        private void Editor_WindowStateChanged(object sender, WindowStateChangedEventArgs e)
        {
            OnWindowStateChanged(e);
        }

		private void Editor_EditorValueChanged(object sender, EventArgs e)
		{
			OnEditorValueChanged(e);
		}

		private void Editor_EditorValueProgrammaticallyChanged(object sender, EventArgs e)
		{
			OnEditorValueProgrammaticallyChanged(e);
		}

		private void Editor_EditorEnter(object sender, EventArgs e)
		{
			OnEditorEnter(e);
		}

		private void Editor_EditorLeave(object sender, EventArgs e)
		{
			OnEditorLeave(e);
		}

		private void Editor_ReadOnlyChanged(object sender, EventArgs e)
		{
			OnEditorReadOnlyChanged(e);
		}

        private void FormViewModel_ReadOnlyChanged(object sender, EventArgs e)
        {
            UpdateEditorReadOnlyState();
        }

        #endregion
        #region Private Implementation Details

        /// <summary>
        /// The editor is read-only when either the model or the data is read-only. For example, a
        /// read-only model with writable data gives true. With no model set, only the data flag
        /// counts.
        /// </summary>
        private void UpdateEditorReadOnlyState()
        {
            bool editorReadOnly = (FormViewModel != null && FormViewModel.ReadOnly) || Data.ReadOnly;
            EditorReadOnly = editorReadOnly;
        }

        #endregion

		#region Plugin Interface Definitions

		#region IPluggableData Interface

		/// <summary>
		/// Contract the element relies on for the stored value and its metadata. The element's
		/// constructor assigns FormViewElement, and the element relays all seven events.
		/// </summary>
		public interface IDataPlugin : IDisposeNotifier
		{
            string Name { get; }
            Object Id { get; }
            Object Value { get; }
            string Description { get; }
            Image Icon { get; }
            bool ReadOnly { get; set; }
            bool ValueRequired { get; }
            bool ValueExists { get; }
            bool Visible { get; set; }
			PluggableFormViewElement FormViewElement { get; set; }

            event EventHandler NameChanged;
            event EventHandler ValueChanged;
            event EventHandler DescriptionChanged;
            event EventHandler IconChanged;
            event EventHandler ReadOnlyChanged;
            event EventHandler ValueRequiredChanged;
            event EventHandler VisibleChanged;
            
            string GetAttributeValue(string attributeName);
            void StoreValue(Object value);
		}

		#endregion

		#region IPluggableEditor Interface

		/// <summary>
		/// The element treats EditorValueChanged as a user edit that sets Modified. It relays
		/// EditorValueProgrammaticallyChanged without touching Modified.
		/// </summary>
		public interface IEditorPlugin : IDisposeNotifier
		{
			FormWindowState WindowState { get; set; }
			Control CurrentEditor { get; }
			bool ReadOnly { get; set; }
            bool ValueExists { get; }
            bool ValueClearable { get; }
            PluggableFormViewElement FormViewElement { get; set; }

			event WindowStateChangedEventHandler WindowStateChanged;
			event EventHandler EditorValueChanged;
			event EventHandler EditorValueProgrammaticallyChanged;
			event EventHandler EditorEnter;
			event EventHandler EditorLeave;
			event EventHandler ReadOnlyChanged;

			/// <returns>True if the editor supports the window state.</returns>
			bool WindowStateSupported(FormWindowState windowState);
			/// <returns>Control corresponding to the requested window state.</returns>
            Control GetWindowStateEditor(FormWindowState windowState);

			void SetEditorValue(Object value);
			Object GetEditorValue();
            void ClearEditorValue();
            
			void ResolveEditorValue();
            
            void HandleDoubleClick(MouseEventArgs e);
		}

		#endregion

        #region IValidatorPlugin Interface

        /// <summary>
        /// Both methods receive the element itself, so a validator can read the data value, the
        /// editor value and the flags through it.
        /// </summary>
        public interface IValidatorPlugin : IDisposeNotifier
        {
            PluggableFormViewElement FormViewElement { get; set; }

            ValidationResult ValidateValue(PluggableFormViewElement element);

            ValidationResult ValidateEditorValue(PluggableFormViewElement element);
        }
        
        #endregion

        #endregion
    }

	#endregion
    
	#region AbstractPluggableData Class

	/// <summary>
	/// Base for data plugins. Each property setter raises its change event only when the stored
	/// value actually changes. Only subclasses raise ValueChanged, through OnValueChanged, since
	/// this class holds no value of its own.
	/// </summary>
	public abstract class AbstractDataPlugin : DisposeNotifier, PluggableFormViewElement.IDataPlugin
	{
		private string _Name;
        private Object _Id;
		private string _Description;
		private Image _Icon;
		private bool _ReadOnly;
		private bool _ValueRequired;
		private bool _Visible;
		private PluggableFormViewElement _FormViewElement;

        private IDictionary _Attributes;
		
		public abstract Object Value
		{
			get;	
		}
		
		/// <summary>
		/// Visible starts true while ReadOnly and ValueRequired start false, and the attribute
		/// table starts empty.
		/// </summary>
		public AbstractDataPlugin()
		{
            _Attributes = new Hashtable();
			_Visible = true;
		}
		
		#region PluggableData Properties
		
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				// String inequality compares content, so assigning an equal string held in a
				// different object raises no event.
				if (_Name != value)
				{
					_Name = value;
					OnNameChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Stores an object identifier representing a pointer back to the underlying data element.  Useful for
		/// determining pre-existing values when dealing with multiple selections.
		/// </summary>
		public Object Id
		{
			get
			{
				return _Id;
			}
			set
			{
                // Unlike the other properties, this raises no event on change.
                _Id = value;
			}
		}

		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				if (_Description != value)
				{
					_Description = value;
					OnDescriptionChanged(EventArgs.Empty);
				}
			}
		}

		public Image Icon
		{
			get
			{
				return _Icon;
			}
			set
			{
				// Image does not overload inequality, so this compares references. A different
				// Image showing the same picture still raises IconChanged.
				if (_Icon != value)
				{
					_Icon = value;
					OnIconChanged(EventArgs.Empty);
				}
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _ReadOnly;
			}
			set
			{
				if (_ReadOnly != value)
				{
					_ReadOnly = value;
					OnReadOnlyChanged(EventArgs.Empty);
				}
			}
		}

		public bool ValueRequired
		{
			get
			{
				return _ValueRequired;
			}
			set
			{
				if (_ValueRequired != value)
				{
					_ValueRequired = value;
					OnValueRequiredChanged(EventArgs.Empty);
				}
			}
		}

        public virtual bool ValueExists
        {
            get
            {
                // Empty values count as missing: null, an empty ICollection, an empty object array
                // or an empty string. For example, a new ArrayList gives false, and a single space
                // gives true because only the length is checked.
                Object val = Value;
                if (val == null)
                {
                    return false;
                }
                else if (val is ICollection && ((ICollection)val).Count == 0)
                {
                    return false;
                }
                else if (val is object[] && ((object[])val).Length == 0)
                {
                    return false;
                }
                else if (val is String && ((string)val).Length == 0)
                {
                    return false;
                }
                return true;
            }
        }

		public bool Visible
		{
			get
			{
				return _Visible;
			}
			set
			{
				if (_Visible != value)
				{
					_Visible = value;
					OnVisibleChanged(EventArgs.Empty);
				}
			}
		}

		public PluggableFormViewElement FormViewElement
		{
			get
			{
				return _FormViewElement;
			}
			set
			{
				// Set by the element's constructor; no event is raised.
				_FormViewElement = value;
			}
		}

		#endregion

		#region Events
		
		public event EventHandler NameChanged;
		public event EventHandler ValueChanged;
		public event EventHandler DescriptionChanged;
		public event EventHandler IconChanged;
		public event EventHandler ReadOnlyChanged;
		public event EventHandler ValueRequiredChanged;
		public event EventHandler VisibleChanged;
		
		#endregion

        public string GetAttributeValue(string attributeName)
        {
            // Hashtable returns null for a missing key, so an unknown name yields null, while a
            // null name throws ArgumentNullException. The cast holds because SetAttributeValue
            // stores only strings.
            return (string)_Attributes[attributeName];
        }

        public void SetAttributeValue(string attributeName, string attributeValue)
        {
            // Overwrites any earlier value under the same name. Storing null keeps the key with a
            // null value, which reads back the same as a missing key.
            _Attributes[attributeName] = attributeValue;
        }

        public abstract void StoreValue(Object value);

        #region Event Firing

        protected void OnNameChanged(EventArgs e)
		{
			if (NameChanged != null)
				NameChanged(this, e);
		}

		protected void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		protected void OnDescriptionChanged(EventArgs e)
		{
			if (DescriptionChanged != null)
				DescriptionChanged(this, e);
		}

		protected void OnIconChanged(EventArgs e)
		{
			if (IconChanged != null)
				IconChanged(this, e);
		}

		protected void OnReadOnlyChanged(EventArgs e)
		{
			if (ReadOnlyChanged != null)
				ReadOnlyChanged(this, e);
		}

		protected void OnValueRequiredChanged(EventArgs e)
		{
			if (ValueRequiredChanged != null)
				ValueRequiredChanged(this, e);
		}

		protected void OnVisibleChanged(EventArgs e)
		{
			if (VisibleChanged != null)
				VisibleChanged(this, e);
		}

		#endregion
    }

    #endregion
}
