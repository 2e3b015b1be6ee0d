using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.Routing.Remote.EnumerableExtensions
{
    /// <summary>
    /// The sequence operations the routing query results are walked with.
    /// </summary>
    public static class RoutingEnumerableExtensions
    {
        public static bool Any<T>(this IEnumerable<T> items, Func<T, bool> predicate) => Enumerable.Any(items, predicate);

        public static bool All<T>(this IEnumerable<T> items, Func<T, bool> predicate) => Enumerable.All(items, predicate);

        public static T First<T>(this IEnumerable<T> items) => Enumerable.First(items);

        public static T FirstOrDefault<T>(this IEnumerable<T> items, Func<T, bool> predicate) => Enumerable.FirstOrDefault(items, predicate);

        public static T[] ToArray<T>(this IEnumerable<T> items) => Enumerable.ToArray(items);

        /// <summary>
        /// <paramref name="first"/> and the items after it; nothing when it is not among the items.
        /// </summary>
        public static IEnumerable<T> From<T>(this IEnumerable<T> items, T first) => items.SkipWhile(item => !Equals(item, first));

        /// <summary>
        /// Every item of the trees, each before its children (depth first, in order).
        /// </summary>
        public static IEnumerable<T> DeepTraverseParentToChild<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> children)
        {
            foreach (var root in roots)
            {
                yield return root;
                foreach (var descendant in DeepTraverseParentToChild(children(root) ?? Enumerable.Empty<T>(), children))
                    yield return descendant;
            }
        }
    }
}
