using System;
using System.IO;

namespace Cytera.Mesa.Io
{
	/// <summary>Creates file streams</summary>
	public class FileStreamFactory : IProtocolStreamFactory, IUrlStreamFactory
	{
		public const string ProtocolName = "file";
		public const string ProtocolSeparator = ":";

		public FileStreamFactory()
		{}

#region Properties

		/// <summary>The file stream factory can create streams
		/// for urls of the following protocol:
		/// <blockquote>
		/// <pre>
		/// file
		/// </pre>
		/// </blockquote></summary>
		public string Protocol
		{
			get
			{
				return ProtocolName;
			}
		}

#endregion

		/// <summary>Returns a stream to a file based on the specified URL</summary>
		/// <param name="url">A URL whose protocol is one of <c>Protocol</c></param>
		/// <returns>A new stream to the specified file;  This stream must be closed by
		/// the caller when it is no longer needed</returns>
		public Stream CreateStream(string url)
		{
			// Splits at the first colon, e.g. "file:C:\a.txt" gives protocol "file" and path
			// "C:\a.txt"; the path keeps its own drive colon.
			int protocolSeparatorIndex = url.IndexOf(ProtocolSeparator);
			if (protocolSeparatorIndex < 0)
			{
				throw new ArgumentException(string.Format("URL '{0}' does not specify a protocol", url));
			}
			string urlProtocol = url.Substring(0, protocolSeparatorIndex);
			// Protocol match ignores case, so "FILE:x" is accepted.
			if (urlProtocol.ToLower() != ProtocolName)
			{
				throw new ArgumentException(string.Format("URL '{0}' is not a {1} URL", url, ProtocolName));
			}
			string urlFilePath = url.Substring(protocolSeparatorIndex + 1);
			if (urlFilePath.Length < 1)
			{
				throw new ArgumentException(string.Format("URL '{0}' does not contain a file path", url));
			}

			// A missing file returns null and does not throw, so callers must check for null
			// before use.
			if (!File.Exists(urlFilePath))
			{
				return null;
			}
			// Opened read-only; the caller must close the returned stream.
			return new FileStream(urlFilePath, FileMode.Open, FileAccess.Read);
		}
	}
}
