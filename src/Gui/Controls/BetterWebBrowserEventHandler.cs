/*
 * Delegate signature for handlers receiving BetterWebBrowserEventArgs from a sender.
 */
namespace Cytera.Mesa.Gui.Controls
{
    public delegate void BetterWebBrowserEventHandler( object sender, BetterWebBrowserEventArgs e );
}
