/*
 * Delegate signature used by IStateSource.StateFactsChanged to deliver StateFactsEventArgs.
 */
using System;

namespace Cytera.Mesa.Gui.Action.State
{
    public delegate void StateFactsEventHandler(object sender, StateFactsEventArgs e);
}
