/*
 * Delegate signature for handlers notified with ActiveActionModelChangedEventArgs by a sender.
 */
using System;

namespace Cytera.Mesa.Gui.Action
{
    public delegate void ActiveActionModelChangedEventHandler(object sender, ActiveActionModelChangedEventArgs e);
}
