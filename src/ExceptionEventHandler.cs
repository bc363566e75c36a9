/*
 * Delegate signature for handlers that receive ExceptionEventArgs from a sender.
 */
using System;

namespace Cytera.Mesa
{
    public delegate void ExceptionEventHandler(Object sender, ExceptionEventArgs e);
}
