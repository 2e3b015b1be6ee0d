/*
 * Extension helpers over sequences: one joins the items into a comma-separated string, and the
 * other copies key/value pairs into a new dictionary.
 */
namespace DanteDotNet
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    internal static class AspectProviderPaneEditor
    {
        public static string ListDomain<T>(this IEnumerable<T> sequence)
        {
            var sb = new StringBuilder();
            bool first = true;

            foreach (var item in sequence)
            {
                // The separator goes before every item except the first, so an empty sequence
                // gives an empty string.
                if (!first)
                {
                    sb.Append(", ");
                }

                sb.Append(item);
                first = false;
            }

            return sb.ToString();
        }
        /// <summary>
        /// ToDictionary throws on a duplicate key.
        /// </summary>
        public static Dictionary<TKey, TValue> SplitFunction<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source) => source.ToDictionary(pair => pair.Key, pair => pair.Value);
    }
}
