/*
 * Delegate signatures for key message events and general message events.
 */
namespace Cytera.Mesa.Gui
{
    public delegate void KeyMessageEventHandler(object sender, KeyMessageEventArgs e);

    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
