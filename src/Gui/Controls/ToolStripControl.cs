namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// A horizontal strip of buttons and labels of its own fixed height, such as a window's tool
	/// bar or a status strip; hosts spring only its width.
	/// </summary>
	public class ToolStripControl : StripControl
	{
		/// <summary>
		/// Room for a row of 16-pixel icon buttons.
		/// </summary>
		private const int ToolStripHeight = 26;

		public ToolStripControl()
		{
			Height = ToolStripHeight;
		}

		public void AddButtonControl(ButtonControl buttonControl)
		{
			VirtualControls.Add(buttonControl);
		}
	}
}
