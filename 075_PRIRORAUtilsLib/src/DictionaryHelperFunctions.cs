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
    }
}
