/*
 * Routes a URL to the protocol factory registered for its scheme, matched without regard to case
 * on the text before the first colon.
 */
using System;
using System.Collections;
using System.IO;

namespace Cytera.Mesa.Io
{
	public class UrlStreamFactory : IUrlStreamFactory
	{
		public const string ProtocolSeparator = ":";

		private IDictionary _ProtocolStreamFactoryMap;

		public UrlStreamFactory(IProtocolStreamFactory[] protocolStreamFactories)
		{
			if (protocolStreamFactories == null || protocolStreamFactories.Length == 0)
			{
				throw new ArgumentException("No protocol stream factories provided");
			}

			_ProtocolStreamFactoryMap = new Hashtable();
			foreach (IProtocolStreamFactory protocolStreamFactory in protocolStreamFactories)
			{
				// Protocols are lowercased before being used as keys, and a later factory with the
				// same protocol replaces an earlier one.
				_ProtocolStreamFactoryMap[protocolStreamFactory.Protocol.ToLower()] = protocolStreamFactory;
			}
		}

		public Stream CreateStream(string url)
		{
			int separatorIndex = url.IndexOf(ProtocolSeparator);
			
			if (separatorIndex < 0)
			{
				throw new ArgumentException(string.Format("URL '{0}' does not specify a protocol", url));
			}
			
			string protocol = url.Substring(0, separatorIndex).ToLower();

			// The Hashtable returns null for an unregistered protocol, which leads to the
			// exception below.
			IProtocolStreamFactory protocolStreamFactory = (IProtocolStreamFactory)_ProtocolStreamFactoryMap[protocol];

			if (protocolStreamFactory == null)
			{
				throw new ArgumentException(string.Format("Protocol '{0}' not handled by this factory", protocol));
			}

			return protocolStreamFactory.CreateStream(url);
		}
	}
}
