/*
 * Browse text control that keeps a Font as its Data and lets the user pick it in a font dialog
 * seeded with the current font.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls
{
    public class FontBrowserTextControl : AbstractBrowserTextControl
    {
        public FontBrowserTextControl() : base()
        {
            // Data is kept through display items, shown as the font's text.
            DataDisplayItemFactory = new DefaultDataDisplayItemFactory(new ReflectionDataDisplayStrategy(null, null, -1, null, null));
        }

        protected override void OnBrowse(CancelEventArgs e)
        {
            base.OnBrowse(e);
            if (e.Cancel) return;

            using (FontDialog dlg = new FontDialog())
            {
                dlg.FontMustExist = true;
                // A Data that is not a Font is passed to the dialog as null.
                dlg.Font = Data as Font;
                DialogResult result = dlg.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    // Data is replaced only on OK; cancelling leaves it unchanged.
                    Data = dlg.Font;
                }
            }
        }
    }
}
