using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// The bottom strip of a WindowForm: holds the ToolStripControlContainer of the window's status
	/// tool strips and takes the height they need.
	/// </summary>
	public class StatusBarControl : StripControl
	{
		private ToolStripControlContainer _ToolStripControlContainer;

		public StatusBarControl()
		{
			_ToolStripControlContainer = new ToolStripControlContainer();
			Controls.Add(_ToolStripControlContainer);
			SetWidthSpring(_ToolStripControlContainer, true);
			SetHeightSpring(_ToolStripControlContainer, true);
			_ToolStripControlContainer.ControlAdded += ToolStripControlContainer_ControlsChanged;
			_ToolStripControlContainer.ControlRemoved += ToolStripControlContainer_ControlsChanged;
		}

		public ToolStripControlContainer ToolStripControlContainer
		{
			get { return _ToolStripControlContainer; }
		}

		private void ToolStripControlContainer_ControlsChanged(object sender, ControlEventArgs e)
		{
			int height = Padding.Vertical + _ToolStripControlContainer.Padding.Vertical;
			foreach (Control toolStrip in _ToolStripControlContainer.Controls)
			{
				height += toolStrip.Height + toolStrip.Margin.Vertical;
			}
			Height = height;
		}
	}
}
