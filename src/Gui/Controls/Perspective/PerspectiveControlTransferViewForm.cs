/*
 * Borderless, 30%-opaque, topmost form that stays out of the taskbar, has no controls of its own
 * and is placed manually by whoever shows it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.Perspective
{
	public class PerspectiveControlTransferViewForm : Form
	{
		private System.ComponentModel.Container components;
		
		public PerspectiveControlTransferViewForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					// clean up managed resources here.
					if (components != null)
						components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 380);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PerspectiveControlTransferViewForm";
			this.Opacity = 0.3;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
		}
	}
}
