/*
 * Tracks COM connection point subscriptions for one client sink object, keyed by container and
 * interface GUID, so each subscription can later be undone with the cookie that Advise returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

using Cytera.Mesa.Data.Types;

namespace Cytera.Mesa.Util
{
	public class ConnectionPointManager
	{
		private object _Client;
		private Dictionary<Pair<IConnectionPointContainer, Guid>, IConnectionPoint> _ConnectionPoints;
		private Dictionary<IConnectionPoint, int> _ConnectionPointCookies;

		public ConnectionPointManager(object client)
		{
			_Client = client;
			_ConnectionPoints = new Dictionary<Pair<IConnectionPointContainer, Guid>, IConnectionPoint>();
			_ConnectionPointCookies = new Dictionary<IConnectionPoint, int>();
		}

		public object Client
		{
			get
			{
				return _Client;
			}
		}

		public void ConnectionPointAdvise(IConnectionPointContainer icpc, Guid guid)
		{
			if (icpc == null)
			{
				return;
			}
			// Any earlier subscription for the same container and GUID is undone first, so
			// advising twice leaves only one connection.
			ConnectionPointUnadvise(icpc, guid);
			IConnectionPoint icp;
			icpc.FindConnectionPoint(ref guid, out icp);
			if (icp == null)
			{
				return;
			}
			Pair<IConnectionPointContainer, Guid> key = new Pair<IConnectionPointContainer, Guid>(icpc, guid);
			int cookie = -1;
			icp.Advise(Client, out cookie);
			// Only a cookie that Advise changed from -1 is recorded; otherwise nothing is tracked
			// for this pair.
			if (cookie != -1)
			{
				_ConnectionPoints[key] = icp;
				// Cookies are keyed by the connection point object itself, not by the container
				// and GUID pair.
				_ConnectionPointCookies[icp] = cookie;
			}
		}

		public void ConnectionPointUnadvise(IConnectionPointContainer icpc, Guid guid)
		{
			if (icpc == null)
			{
				return;
			}
			IConnectionPoint icp = null;
			int cookie = -1;
			Pair<IConnectionPointContainer, Guid> key = new Pair<IConnectionPointContainer, Guid>(icpc, guid);
			// An unknown pair is ignored, so unadvising without an earlier advise does nothing.
			if (_ConnectionPoints.ContainsKey(key))
			{
				icp = _ConnectionPoints[key];
				if (_ConnectionPointCookies.ContainsKey(icp))
				{
					cookie = _ConnectionPointCookies[icp];
					if (cookie != -1)
					{
						icp.Unadvise(cookie);
					}
					_ConnectionPointCookies.Remove(icp);
				}
				_ConnectionPoints.Remove(key);
			}
		}
	}
}
