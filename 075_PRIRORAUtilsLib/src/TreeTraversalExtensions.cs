using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Walks of trees given by their roots and a function giving each item's children (null or
    /// empty for a leaf). (The routing view models, 140, walk routing query results so; the
    /// routing engine's query services, 143, too.)
    /// </summary>
    public static class TreeTraversalExtensions
    {
        /// <summary>
        /// The leaves of the trees (items with no children), depth first, in order.
        /// </summary>
        public static IEnumerable<T> GetMostNestedChildren<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> children)
        {
            foreach (var root in roots)
            {
                var nested = children(root);
                if (nested == null || !nested.Any())
                {
                    yield return root;
                    continue;
                }
                foreach (var leaf in GetMostNestedChildren(nested, children))
                {
                    yield return leaf;
                }
            }
        }

        /// <summary>
        /// Every item of the trees, each after its children (depth first, in order).
        /// </summary>
        public static IEnumerable<T> DeepTraverseChildToParent<T>(this IEnumerable<T> roots, Func<T, IEnumerable<T>> children)
        {
            foreach (var root in roots)
            {
                foreach (var descendant in DeepTraverseChildToParent(children(root) ?? Enumerable.Empty<T>(), children))
                {
                    yield return descendant;
                }
                yield return root;
            }
        }
    }
}
