/*
 * Lets the text be chosen with a folder dialog: after base browse handling, and unless cancelled,
 * the dialog opens at GetInitialBrowseLocation() and an OK result writes the chosen path into
 * Text.
 */
namespace Cytera.Mesa.Gui.Controls {
    using System.Windows.Forms;
    using System.ComponentModel;

    public class FolderBrowserTextControl : AbstractBrowserTextControl {

        protected override void OnBrowse(CancelEventArgs e) {
            base.OnBrowse(e);
            if (!e.Cancel) {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog()) {
                    dialog.SelectedPath = GetInitialBrowseLocation();
                    DialogResult result = dialog.ShowDialog(this);
                    if (result == DialogResult.OK) {
                        Text = dialog.SelectedPath;
                    }
                }
            }
        }
    }
}
