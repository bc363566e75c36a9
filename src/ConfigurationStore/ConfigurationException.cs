using System;

namespace Cytera.Mesa.ConfigurationStore
{
	/// <summary>Thrown when there is a problem reading configuration information.</summary>
	public class ConfigurationException : ApplicationException
	{
		/// <summary>
		/// Derives from ApplicationException, so handlers catching that type also catch this.
		/// </summary>
		public ConfigurationException() : base()
		{}

		public ConfigurationException(string message) : base(message)
		{}

		public ConfigurationException(string message, Exception innerException) : base(message, innerException)
		{}
	}
}
