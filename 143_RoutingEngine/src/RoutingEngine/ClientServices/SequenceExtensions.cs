/*
 * Small LINQ-like helpers over IEnumerable<T>, each written as a single foreach that stops as
 * early as its result allows. The FirstNonDefault and FirstNonDefaultOrThrow methods and the
 * predicate overload of LastItem treat default(T) items as absent, comparing with
 * EqualityComparer<T>.Default. Because of the short-circuit &&, they never pass those items to the
 * predicate.
 */
using System.Collections.Generic;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Extension methods for enumerables.
    /// </summary>
    internal static class SequenceExtensions
    {
        
        /// <summary>
        /// Stops at the first element, so at most one item is pulled from the source.
        /// </summary>
        public static bool HasAny<T>(this IEnumerable<T> enumerable)
        {
            foreach (var unused in enumerable)
            {
                return true;
            }

            return false;
        }

        public static bool HasAny<T>(this IEnumerable<T> enumerable, System.Predicate<T> match)
        {
            foreach (var item in enumerable)
            {
                if (match(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty sequence gives true; the first failing item ends the loop.
        /// </summary>
        public static bool AllMatch<T>(this IEnumerable<T> enumerable, System.Predicate<T> match)
        {
            foreach (var item in enumerable)
            {
                if (!match(item))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns default(T) when nothing is found, so a caller cannot tell an empty sequence from
        /// one holding only defaults; for int, [0, 0, 3] gives 3.
        /// </summary>
        public static T FirstNonDefault<T>(this IEnumerable<T> enumerable)
        {
            foreach (var item in enumerable)
            {
                if (!EqualityComparer<T>.Default.Equals(item, default(T)))
                {
                    return item;
                }
            }
            
            return default(T);
        }

        public static T FirstNonDefault<T>(this IEnumerable<T> enumerable, System.Predicate<T> match)
        {
            foreach (var item in enumerable)
            {
                if (!EqualityComparer<T>.Default.Equals(item, default(T)) && match(item))
                {
                    return item;
                }
            }
            
            return default(T);
        }

        /// <summary>
        /// Unlike the predicate overload, default items count here: [1, 0] gives 0, while
        /// LastItem(x =&gt; true) on the same input gives 1.
        /// </summary>
        public static T LastItem<T>(this IEnumerable<T> enumerable)
        {
            T output = default(T);
            foreach (var item in enumerable)
            {
                output = item;
            }
            
            return output;
        }

        /// <summary>
        /// Enumerates the whole sequence and keeps the last non-default item that matches.
        /// </summary>
        public static T LastItem<T>(this IEnumerable<T> enumerable, System.Predicate<T> match)
        {
            T output = default(T);
            foreach (var item in enumerable)
            {
                if (!EqualityComparer<T>.Default.Equals(item, default(T)) && match(item))
                {
                    output = item;
                }
            }
            
            return output;
        }

        /// <summary>
        /// Like FirstNonDefault, but throws InvalidOperationException instead of returning
        /// default(T).
        /// </summary>
        public static T FirstNonDefaultOrThrow<T>(this IEnumerable<T> enumerable)
        {
            foreach (var item in enumerable)
            {
                if (!EqualityComparer<T>.Default.Equals(item, default(T)))
                {
                    return item;
                }
            }
            
            throw new System.InvalidOperationException("Item does not exist.");
        }

        /// <summary>
        /// Throws InvalidOperationException when no non-default item matches.
        /// </summary>
        public static T FirstNonDefaultOrThrow<T>(this IEnumerable<T> enumerable, System.Predicate<T> match)
        {
            foreach (var item in enumerable)
            {
                if (!EqualityComparer<T>.Default.Equals(item, default(T)) && match(item))
                {
                    return item;
                }
            }
            
            throw new System.InvalidOperationException("Item does not exist.");
        }

        /// <summary>
        /// Buffers the source in a List first, so it is enumerated once and the count is known
        /// before the array is sized; the returned array is always new.
        /// </summary>
        public static T[] ToNewArray<T>(this IEnumerable<T> enumerable)
        {
            var list = new List<T>(enumerable);
            var output = new T[list.Count];
            for (int i = 0; i < list.Count; ++i)
            {
                output[i] = list[i];
            }
            
            return output;
        }

        /// <summary>
        /// Walks the entire sequence, so an endless one never returns.
        /// </summary>
        public static int CountItems<T>(this IEnumerable<T> enumerable)
        {
            int count = 0;
            foreach (var unused in enumerable)
            {
                count += 1;
            }

            return count;
        }
    }
}
