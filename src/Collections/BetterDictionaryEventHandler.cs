/*
 * Delegate signature for handlers receiving generic BetterDictionaryEventArgs from a sender.
 */
namespace Cytera.Mesa.Collections
{
    public delegate void BetterDictionaryEventHandler<TKey, TValue>(object sender, BetterDictionaryEventArgs<TKey, TValue> e);
}
