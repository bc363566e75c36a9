/*
 * Event data that carries the action model which was active before the active action model
 * changed.
 */
using System;

namespace Cytera.Mesa.Gui.Action
{
	public class ActiveActionModelChangedEventArgs : EventArgs
	{
		private ActionModel _PreviousActiveModel;

		public ActiveActionModelChangedEventArgs(ActionModel previousActiveModel)
		{
			_PreviousActiveModel = previousActiveModel;
		}

		public ActionModel PreviousActiveModel
		{
			get
			{
				return _PreviousActiveModel;
			}
		}
	}
}
