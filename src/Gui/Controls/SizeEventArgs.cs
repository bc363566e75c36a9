/*
 * Event arguments that carry a single System.Drawing.Size value, which handlers can read or
 * replace.
 */
using System;
using System.Drawing;

namespace Cytera.Mesa.Gui.Controls
{
	public class SizeEventArgs : EventArgs
	{
		private Size _Size;

		public SizeEventArgs(Size size)
		{
			_Size = size;
		}

		public Size Size
		{
			get	{return _Size;}
			set	{_Size = value;}
		}
	}
}
