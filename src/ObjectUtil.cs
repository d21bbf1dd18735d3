/*
 * Extension helpers: one checks that a named map has every required key and returns it for
 * chaining, and the other shuffles a sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ObjectUtil
{
    public static KeyValuePair<string, Dictionary<string, object>> HasKeys(this KeyValuePair<string, Dictionary<string, object>> pair, string type, HashSet<string> keys)
    {
        foreach (var key in keys)
        {
            if (!pair.Value.ContainsKey(key))
            {
                throw new KeyNotFoundException(string.Format("{0}[{1}]: キー[{2}]がありません", type, pair.Key, key));
            }
        }
        return pair;
    }

    public static IOrderedEnumerable<TSource> Shuffle<TSource>(this IEnumerable<TSource> source)
    {
        // Each element gets a fresh Guid as its sort key, and the order is redrawn every time the
        // result is enumerated.
        return source.OrderBy(x => Guid.NewGuid());
    }
}
