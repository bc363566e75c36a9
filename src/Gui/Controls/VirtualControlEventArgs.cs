using System;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// Carries a virtual control and its index in its container's VirtualControls.
	/// </summary>
	public class VirtualControlEventArgs : EventArgs
	{
		private VirtualControl _VirtualControl;
		private int _Index;

		public VirtualControlEventArgs(VirtualControl virtualControl, int index)
		{
			_VirtualControl = virtualControl;
			_Index = index;
		}

		public VirtualControl VirtualControl
		{
			get	{return _VirtualControl;}
		}

		public int Index
		{
			get	{return _Index;}
		}
	}
}
