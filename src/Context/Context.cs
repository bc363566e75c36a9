/*
 * A BetterDictionary with object keys and values, adding no members.
 */
using Cytera.Mesa.Collections;

namespace Cytera.Mesa.Context
{
    public class Context : BetterDictionary<object, object>
    {
    }
}
