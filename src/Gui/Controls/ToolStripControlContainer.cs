using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>A container that simply hosts one or more <see cref="ToolStripControl"/> instances</summary>
	public class ToolStripControlContainer : StripControl
	{
		public ToolStripControlContainer()
		{
			Orientation = Orientation.Vertical;
		}

		/// <summary>
		/// Every strip except the last gets a one-pixel bottom line in ControlDark, so the stack
		/// shows separators only between strips. Null or empty input is ignored.
		/// </summary>
		public void AddToolStripControls(ToolStripControl[] toolStrips)
		{
			if (toolStrips == null || toolStrips.Length == 0)
			{
				return;
			}

			SuspendLayout();

			int toolStripsLength = toolStrips.Length;
			int toolStripsLengthMinusOne = toolStripsLength - 1;
			// Tab order follows array order, starting at 0 on each call, so a second call reuses
			// the same indexes.
			int tabIndex = 0;
			for (int i = 0; i < toolStripsLength; i++)
			{
				ToolStripControl toolStrip = toolStrips[i];
				toolStrip.SuspendLayout();
				toolStrip.Margin = Padding.Empty;
				// add a line to every tool strip except the last one
				Border border = Border.Empty;
				if (i != toolStripsLengthMinusOne)
				{
					border = new Border(0, 0, 0, 1, SystemColors.ControlDark);
				}
				toolStrip.Border = border;

				// add it to our control
				Controls.Add(toolStrip);
				// make it look the same
				SetWidthSpring(toolStrip, true);
				// Child layout resumes without an immediate pass; the container's ResumeLayout
				// below lays everything out once.
				toolStrip.ResumeLayout(false);
				toolStrip.TabIndex = tabIndex;
				tabIndex++;
			}

			ResumeLayout();
		}

		/// <summary>
		/// Strips are only removed from Controls, never disposed; the caller keeps ownership.
		/// </summary>
		public void RemoveToolStripControls(ToolStripControl[] toolStrips)
		{
			if (toolStrips == null || toolStrips.Length == 0)
			{
				return;
			}

			SuspendLayout();

			foreach (ToolStripControl toolStrip in toolStrips)
			{
				Controls.Remove(toolStrip);
			}

			ResumeLayout();
		}
	}
}
