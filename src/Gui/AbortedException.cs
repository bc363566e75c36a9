/*
 * Exception type whose parameterless constructor forwards a null message.
 */
using System;

namespace Cytera.Mesa.Gui
{
	public class AbortedException : ApplicationException
	{
		public AbortedException() : this(null)
		{
		}

		public AbortedException(string message) : base(message)
		{
		}
	}
}
