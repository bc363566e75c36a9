/*
 * Event payload carrying an exception; because it derives from CancelEventArgs, handlers can also
 * set Cancel to signal back to whoever raised it.
 */
using System;
using System.ComponentModel;

namespace Cytera.Mesa
{
	public class ExceptionEventArgs : CancelEventArgs
	{
		#region Declarations

		private Exception _Exception;

		#endregion

		#region Properties

		public Exception Exception
		{
			get
			{
				return _Exception;
			}
		}

		#endregion

		#region Constructors

		public ExceptionEventArgs(Exception exception)
		{
			_Exception = exception;
		}

		#endregion
	}
}
