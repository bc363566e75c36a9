using System;

namespace Cytera.Mesa.Gui.Action
{
	/// <summary>
	/// Stands in for a group element by name only and carries no action.
	/// </summary>
	public class PlaceholderActionGroupElement : IActionGroupElement
	{
		private string _Name;

		public PlaceholderActionGroupElement(string name)
		{
			_Name = name;
		}

		#region IActionGroupElement Members

		public string Name
		{
			get
			{
				return _Name;
			}
		}

		#endregion
	}
}
