/*
 * Two generic delegate signatures: one carries index-based list event data, the other set-based
 * data.
 */
namespace Cytera.Mesa.Collections
{
    public delegate void BetterListIndexEventHandler<T>(
        object sender,
        BetterListIndexEventArgs<T> e
    );

    public delegate void BetterListSetEventHandler<T>(
        object sender,
        BetterListSetEventArgs<T> e
    );
}
