using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    public static class DictionaryHelperFunctions
    {
        /// <summary>The value stored under <paramref name="key"/>, or <paramref name="defaultValue"/> when there is none.</summary>
        public static V TryGetValueOrDefault<K, V>(IDictionary<K, V> dictionary, K key, V defaultValue = default(V))
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// A new dictionary from each value to its key. A value held under two keys throws when
        /// <paramref name="throwOnDuplicateValues"/> is set; otherwise the later key wins.
        /// </summary>
        public static Dictionary<V, K> MakeReverseLookup<K, V>(IDictionary<K, V> dictionary, bool throwOnDuplicateValues)
        {
            var reverse = new Dictionary<V, K>();
            foreach (var pair in dictionary)
            {
                if (throwOnDuplicateValues && reverse.ContainsKey(pair.Value))
                    throw new InvalidOperationException("Cannot make a reverse lookup: value " + pair.Value + " is held under more than one key.");
                reverse[pair.Value] = pair.Key;
            }
            return reverse;
        }
    }
}
