/*
 * Three delegate signatures for form view events carrying element-range, category, and cancellable
 * element event data.
 */
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    public delegate void FormViewElementRangeEventHandler(object sender,  FormViewElementRangeEventArgs e );

    public delegate void FormViewCategoryEventHandler(object sender, FormViewCategoryEventArgs e );

    public delegate void FormViewElementCancelEventHandler(object sender, FormViewElementCancelEventArgs e );
}
