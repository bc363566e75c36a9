/*
 * Callback that receives a FormViewModel and reports a boolean result.
 */
namespace Cytera.Mesa.Gui.Controls.FormView
{
    public delegate bool SaveFormDelegate(FormViewModel formViewModel);
}
