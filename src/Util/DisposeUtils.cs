/*
 * Subscribes or unsubscribes a handler to an object's Disposed event, for objects that implement
 * IDisposeNotifier or IComponent. Both methods return false for null and for objects with neither
 * interface.
 */
using System;
using System.ComponentModel;

namespace Cytera.Mesa.Util
{
    public class DisposeUtils
    {
        public static bool RegisterForDisposed(object obj, EventHandler eventHandler)
        {
            if (obj == null) return false;

            // Removing the handler before adding it means repeated registration leaves it attached
            // only once rather than several times.
            UnregisterForDisposed(obj, eventHandler);
            // IDisposeNotifier is checked first, so an object implementing both interfaces is
            // handled through it.
            if (obj is IDisposeNotifier)
            {
                IDisposeNotifier disposeNotifier = (IDisposeNotifier)obj;
                disposeNotifier.Disposed -= eventHandler;
                disposeNotifier.Disposed += eventHandler;
                return true;
            }
            else if (obj is IComponent)
            {
                IComponent component = (IComponent)obj;
                component.Disposed -= eventHandler;
                component.Disposed += eventHandler;
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool UnregisterForDisposed(object obj, EventHandler eventHandler)
        {
            if (obj == null) return false;

            if (obj is IDisposeNotifier)
            {
                IDisposeNotifier disposeNotifier = (IDisposeNotifier)obj;
                disposeNotifier.Disposed -= eventHandler;
                return true;
            }
            else if (obj is IComponent)
            {
                IComponent component = (IComponent)obj;
                component.Disposed -= eventHandler;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
