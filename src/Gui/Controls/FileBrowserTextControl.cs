/*
 * Text box whose ellipsis button opens a file-open dialog that starts from the current text. On
 * OK, the chosen file path becomes the text.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls
{
    public class FileBrowserTextControl : AbstractBrowserTextControl
    {
        public FileBrowserTextControl() : base()
        {
        }

        protected override void OnBrowse(CancelEventArgs e)
        {
            base.OnBrowse(e);
            // A Browse handler that sets Cancel keeps the dialog from opening.
            if (e.Cancel) return;

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = GetInitialBrowseLocation();
                DialogResult result = dlg.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    Text = dlg.FileName;
                }
            }
        }
    }
}
