/*
 * Delegate signature used by IFormViewElement.WindowStateChanged, carrying
 * WindowStateChangedEventArgs.
 */
namespace Cytera.Mesa.Gui.Controls
{
    public delegate void WindowStateChangedEventHandler(object sender, WindowStateChangedEventArgs e);
}
