/*
 * Exception that carries the form view element it concerns, so a handler can tell which element
 * failed; the message may be null.
 */
using System;

namespace Cytera.Mesa.Gui.Controls.FormView
{
	public class InvalidElementException : ApplicationException
	{
		public InvalidElementException(IFormViewElement element) : this(element, null) { }

		public InvalidElementException(IFormViewElement element, string message) : base(message)
		{
			_Element = element;
		}

		public IFormViewElement Element
		{
			get
			{
				return _Element;
			}
		}

		private IFormViewElement _Element;
	}
}
