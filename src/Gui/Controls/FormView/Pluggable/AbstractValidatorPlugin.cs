using System;
using System.Collections.Generic;

namespace Cytera.Mesa.Gui.Controls.FormView.Pluggable
{
	/// <summary>
	/// Base validator whose two checks accept everything; subclasses override them and use the
	/// message-table helpers below.
	/// </summary>
	public abstract class AbstractValidatorPlugin : DisposeNotifier, PluggableFormViewElement.IValidatorPlugin
	{
		/// <summary>The form view element this element serves.</summary>
		private PluggableFormViewElement _FormViewElement;
		private IDictionary<string, string> _MessageStringTable;

		public virtual PluggableFormViewElement FormViewElement
		{
			get
			{
				return _FormViewElement;
			}
			set
			{
				_FormViewElement = value;
			}
		}

		public IDictionary<string, string> MessageStringTable
		{
			get
			{
				return _MessageStringTable;
			}
			set
			{
				_MessageStringTable = value;
			}
		}
		public virtual ValidationResult ValidateValue(PluggableFormViewElement element)
		{
			return ValidationResult.ValidInstance;
		}

		public virtual ValidationResult ValidateEditorValue(PluggableFormViewElement element)
		{
			return ValidationResult.ValidInstance;
		}

		/// <summary>
		/// A null key, a missing table or an absent key all give null rather than an exception.
		/// </summary>
		protected string GetMessageFromTable(string messageStringTableKey)
		{
			if (messageStringTableKey == null)
				return null;

			string message = null;
			if (MessageStringTable != null && MessageStringTable.ContainsKey(messageStringTableKey))
			{
				message = MessageStringTable[messageStringTableKey];
			}
			return message;
		}

		/// <summary>
		/// Null when the key has no message. Otherwise composite formatting applies, e.g. "{0} is
		/// too long" with 5 gives "5 is too long". String.Format throws if the message refers to
		/// more arguments than are given.
		/// </summary>
		protected string FormatMessage(string messageStringTableKey, params object[] args)
		{
			string message = GetMessageFromTable(messageStringTableKey);
			if (message == null)
				return null;

			return String.Format(message, args);
		}

		protected virtual ValidationResult CreateErrorResult(string message)
		{
			return new ValidationResult(ValidationResultType.Error, message);
		}

		protected virtual ValidationResult CreateValidationResult(ValidationResultType type, string message)
		{
			// A plain valid result reuses the shared ValidInstance; a valid result that carries a
			// message gets its own instance.
			if (type == ValidationResultType.Valid && message == null)
			{
				return ValidationResult.ValidInstance;
			}

			return new ValidationResult(type, message);
		}

		/// <summary>Gets the text from the current editor's TextControl.</summary>
		/// <param name="element">The element providing the text.</param>
		/// <returns>The text in the TextControl, or null if the editor is not a TextControl.</returns>
		protected string GetEditorTextControlText(PluggableFormViewElement element)
		{
			// element.Editor must be non-null; only its CurrentEditor may be absent.
			PluggableFormViewElement.IEditorPlugin editor = element.Editor;
			// could return null if not using a TextControl editor
			TextControl textControl = editor.CurrentEditor as TextControl;
			if (textControl == null)
			{
				return null;
			}
			return textControl.Text;
		}

		/// <summary>Gets the data from the current editor's TextControl.</summary>
		/// <param name="element">The element providing the text.</param>
		/// <returns>The data in the TextControl, or null if the editor is not a TextControl.</returns>
		protected object GetEditorTextControlData(PluggableFormViewElement element)
		{
			PluggableFormViewElement.IEditorPlugin editor = element.Editor;
			// could return null if not using a TextControl editor
			TextControl textControl = editor.CurrentEditor as TextControl;
			if (textControl == null)
			{
				return null;
			}
			return GetTextControlData(textControl);
		}

		/// <summary>Gets the data from the TextControl.</summary>
		/// <param name="textControl">The TextControl providing the text.</param>
		/// <returns>The data in the TextControl.</returns>
		protected object GetTextControlData(TextControl textControl)
		{
			string text = textControl.Text;
			// Null or empty text yields null before the factory is consulted, so an empty field
			// never has data.
			if (String.IsNullOrEmpty(text))
			{
				return null;
			}
			// could return null if not using TextControl.DataDisplayItemFactory
			DataReference.IDataDisplayItemFactory dataDisplayItemFactory = textControl.DataDisplayItemFactory;
			if (dataDisplayItemFactory != null)
			{
				return dataDisplayItemFactory.GetDataForText(text);
			}
			return null;
		}
	}
}
