/*
 * Adapts up to three editor controls, one per window state, to the form view element's editor
 * plugin contract. The constructors store the editors and hook Enter and Leave on each non-null
 * one, so focus entering or leaving any editor is re-raised as EditorEnter or EditorLeave with the
 * plugin as sender. WindowState selects CurrentEditor through GetWindowStateEditor, which falls
 * back to the minimized editor. ReadOnly is pushed into the editors by reflection. Reading and
 * writing the value is left to subclasses through GetEditorValue and SetEditorValue, and
 * ValueExists builds on GetEditorValue.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable
{
	/// <summary>
	/// Base editor plugin over one editor control per window state (minimized, normal,
	/// maximized); only the minimized editor is required. Subclasses read and write the editor
	/// value.
	/// </summary>
	public abstract class AbstractEditorPlugin : DisposeNotifier, PluggableFormViewElement.IEditorPlugin
	{
		/// <summary>
		/// Serves FormWindowState.Minimized and any state not matched in GetWindowStateEditor; the
		/// normal and maximized editors may be null.
		/// </summary>
		private Control _WindowStateMinimizedEditor;
		private Control _WindowStateNormalEditor;
		private Control _WindowStateMaximizedEditor;
		/// <summary>
		/// Starts as the constructor's windowState, which is Minimized unless given, and changes
		/// only through the WindowState setter.
		/// </summary>
		private FormWindowState _WindowState;
		private bool _ReadOnly;
		private PluggableFormViewElement _FormViewElement;

		public AbstractEditorPlugin(Control windowStateMinimizedEditor)
			: this(windowStateMinimizedEditor, null)
		{
		}

		public AbstractEditorPlugin(Control windowStateMinimizedEditor, Control windowStateNormalEditor)
			: this(windowStateMinimizedEditor, windowStateNormalEditor, null)
		{
		}

		public AbstractEditorPlugin(Control windowStateMinimizedEditor, Control windowStateNormalEditor, Control windowStateMaximizedEditor)
			: this(windowStateMinimizedEditor, windowStateNormalEditor, windowStateMaximizedEditor, FormWindowState.Minimized)
		{
		}

		/// <summary>
		/// The minimized editor is hooked through the virtual
		/// RegisterWithWindowStateMinimizedEditor so subclasses can add to it; the other two are
		/// hooked directly and skipped when null. A subclass override runs before the subclass's
		/// own constructor body, so it cannot rely on fields that body sets.
		/// </summary>
		public AbstractEditorPlugin(Control windowStateMinimizedEditor, Control windowStateNormalEditor, Control windowStateMaximizedEditor, FormWindowState windowState)
		{
			_WindowStateMinimizedEditor = windowStateMinimizedEditor;
			_WindowStateNormalEditor = windowStateNormalEditor;
			_WindowStateMaximizedEditor = windowStateMaximizedEditor;
			_WindowState = windowState;

			RegisterWithWindowStateMinimizedEditor(windowStateMinimizedEditor);
			RegisterEnterLeave(windowStateNormalEditor);
			RegisterEnterLeave(windowStateMaximizedEditor);
		}

		#region Properties

		public FormWindowState WindowState
		{
			get { return _WindowState; }
			set
			{
				// Setting the current state again raises nothing; the event carries both the old
				// and the new state.
				if (_WindowState != value)
				{
					FormWindowState oldWindowState = _WindowState;
					_WindowState = value;
					if (WindowStateChanged != null)
						WindowStateChanged(this, new WindowStateChangedEventArgs(oldWindowState, value));
				}
			}
		}

		public Control CurrentEditor
		{
			// Returns null for Normal or Maximized when that editor was not given, since only
			// other states fall back to the minimized editor.
			get { return GetWindowStateEditor(WindowState); }
		}

		/// <summary>
		/// Passed on to every editor that has a writable ReadOnly property.
		/// </summary>
		public bool ReadOnly
		{
			get { return _ReadOnly; }
			set
			{
				if (_ReadOnly != value)
				{
					_ReadOnly = value;
					// Null editors are skipped, and a control without a public writable bool
					// ReadOnly property keeps its state, so a TextBox follows this value while a
					// plain Panel does not.
					foreach (Control editor in new Control[] { _WindowStateMinimizedEditor, _WindowStateNormalEditor, _WindowStateMaximizedEditor })
					{
						PropertyInfo readOnlyProperty = (editor == null) ? null : editor.GetType().GetProperty("ReadOnly", typeof(bool));
						if (readOnlyProperty != null && readOnlyProperty.CanWrite)
							readOnlyProperty.SetValue(editor, value, null);
					}
					// Raised only on an actual change, and only after all editors have been
					// updated.
					if (ReadOnlyChanged != null)
						ReadOnlyChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// False for no value, an empty string and an empty collection.
		/// </summary>
		public virtual bool ValueExists
		{
			get
			{
				// Example: null, "" and an empty array (an ICollection) give false; 0 or false
				// give true, being neither string nor collection.
				object value = GetEditorValue();
				return !(value == null || (value is string && ((string)value).Length == 0) || (value is ICollection && ((ICollection)value).Count == 0));
			}
		}

		public virtual bool ValueClearable
		{
			// A read-only plugin never reports a clearable value; subclasses may narrow this
			// further.
			get { return !ReadOnly; }
		}

		public PluggableFormViewElement FormViewElement
		{
			get { return _FormViewElement; }
			set { _FormViewElement = value; }
		}

		#endregion

		#region Events

		public event WindowStateChangedEventHandler WindowStateChanged;
		public event EventHandler EditorValueChanged;
		public event EventHandler EditorValueProgrammaticallyChanged;
		public event EventHandler EditorEnter;
		public event EventHandler EditorLeave;
		public event EventHandler ReadOnlyChanged;

		#endregion

		#region Methods

		/// <summary>
		/// For Minimized this is true only if a minimized editor was given to the constructor.
		/// </summary>
		public bool WindowStateSupported(FormWindowState windowState)
		{
			return GetWindowStateEditor(windowState) != null;
		}

		public Control GetWindowStateEditor(FormWindowState windowState)
		{
			switch (windowState)
			{
				case FormWindowState.Normal:
					return _WindowStateNormalEditor;
				case FormWindowState.Maximized:
					return _WindowStateMaximizedEditor;
				default:
					return _WindowStateMinimizedEditor;
			}
		}

		public abstract void SetEditorValue(object value);

		public abstract object GetEditorValue();

		/// <summary>
		/// Raises EditorValueChanged, so the element is marked modified.
		/// </summary>
		public virtual void ClearEditorValue()
		{
			OnEditorValueChanged(EventArgs.Empty);
		}

		public virtual void ResolveEditorValue()
		{
		}

		public virtual void HandleDoubleClick(MouseEventArgs e)
		{
		}

		/// <summary>
		/// The single raise point for EditorValueChanged, used by ClearEditorValue and open to
		/// subclasses.
		/// </summary>
		protected virtual void OnEditorValueChanged(EventArgs e)
		{
			if (EditorValueChanged != null)
				EditorValueChanged(this, e);
		}

		/// <summary>
		/// Virtual so subclasses can hook more events on the minimized editor; dispose calls the
		/// matching unregister method.
		/// </summary>
		protected virtual void RegisterWithWindowStateMinimizedEditor(Control windowStateMinimizedEditor)
		{
			RegisterEnterLeave(windowStateMinimizedEditor);
		}

		protected virtual void UnregisterFromWindowStateMinimizedEditor(Control windowStateMinimizedEditor)
		{
			windowStateMinimizedEditor.Enter -= new EventHandler(Editor_Enter);
			windowStateMinimizedEditor.Leave -= new EventHandler(Editor_Leave);
		}

		/// <summary>
		/// Unhooks the minimized editor's events before the base disposal runs.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			UnregisterFromWindowStateMinimizedEditor(_WindowStateMinimizedEditor);
			base.DisposeManagedResources();
		}

		private void RegisterEnterLeave(Control editor)
		{
			if (editor != null)
			{
				editor.Enter += new EventHandler(Editor_Enter);
				editor.Leave += new EventHandler(Editor_Leave);
			}
		}

		/// <summary>
		/// Re-raises with the plugin rather than the control as sender, so listeners need not know
		/// which of the editors fired.
		/// </summary>
		private void Editor_Enter(object sender, EventArgs e)
		{
			if (EditorEnter != null)
				EditorEnter(this, e);
		}

		private void Editor_Leave(object sender, EventArgs e)
		{
			if (EditorLeave != null)
				EditorLeave(this, e);
		}

		#endregion
	}
}
