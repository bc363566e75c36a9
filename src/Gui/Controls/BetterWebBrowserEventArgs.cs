/*
 * Event payload that gives handlers the MSHTML event object of a browser DOM event, captured at
 * construction and exposed read-only.
 */
using System;

using mshtml;

namespace Cytera.Mesa.Gui.Controls
{
	public class BetterWebBrowserEventArgs : EventArgs
	{
		#region Declarations

		private IHTMLEventObj _HTMLEventObj;

		#endregion

		#region Constructors

		public BetterWebBrowserEventArgs(IHTMLEventObj htmlEventObj)
		{
			_HTMLEventObj = htmlEventObj;
		}

		#endregion

		#region Properties

		public IHTMLEventObj HTMLEventObj
		{
			get
			{
				return _HTMLEventObj;
			}
		}

		#endregion
	}
}
