/*
 * Borderless form, centred on screen and kept off the taskbar, that shows one image at its
 * top-left corner and takes that image's size.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Cytera.Mesa.Gui.Controls
{
	public class SplashScreen : BorderedForm
	{
		private PictureBox _PictureBox;

		public SplashScreen(Image image) : base()
		{
            Text = "";

            FormBorderStyle = FormBorderStyle.None;

            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;

            StartPosition = FormStartPosition.CenterScreen;

            BackColor = SystemColors.Window;

            _PictureBox = new PictureBox();
            _PictureBox.Image = image;
            _PictureBox.Location = new Point(0, 0);
            _PictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            Controls.Add(_PictureBox);

            // The image must not be null, since its Size is read here to size the form.
            Size = image.Size;
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the picture box is disposed here; the image passed in is left to the
                // caller.
                _PictureBox.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
