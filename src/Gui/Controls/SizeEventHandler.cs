/*
 * Delegate signature used by IDropDown.ContentPreferredSizeCallback, carrying SizeEventArgs.
 */
namespace Cytera.Mesa.Gui.Controls
{
    public delegate void SizeEventHandler(object sender, SizeEventArgs e);
}
