using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Builds dictionaries of application resources that fall back to a given value when no
    /// Application exists.
    /// </summary>
    public static class AppResourceHelpers
    {
        /// <summary>
        /// Create a function that looks up resources in the current application.
        /// 
        /// It's expected that the owner's resource list will be set within one of
        /// the functions passed to the <see cref="Func"/> constructor, but we
        /// wait until we get the resource key to call the find function so that
        /// we can avoid having to worry about when OnInitialized will first get
        /// called. The <see cref="Func"/> returns the fallback value if the Application
        /// is unavailable.
        /// </summary>
        public static AppResourceFinder<TResourceKey, TResource> GetAppResourceFinder<TResourceKey, TResource>(TResource fallbackValue)
            where TResource : class
        {
            // Application.Current is read once, when the finder is created; later lookups use this
            // captured instance.
            var app = Application.Current;
            TResource NullAppFind(TResourceKey key) => fallbackValue;
            // TryFindResource gives null for a missing key, and the as-cast gives null for the
            // wrong type; neither case uses the fallback value.
            TResource TryAppFind(TResourceKey key) => app.TryFindResource(key) as TResource;

            return app == null
                ? new AppResourceFinder<TResourceKey, TResource>(NullAppFind)
                : new AppResourceFinder<TResourceKey, TResource>(TryAppFind);
        }

        /// <summary>
        /// Convert an enumerable collection of key/value pairs containing a <see cref="TOutKey"/>
        /// and <see cref="TResourceKey"/> name pair to a dictionary binding each
        /// resource key to the corresponding application resource of type
        /// <see cref="TResource"/>.
        /// </summary>
        /// <typeparam name="TOutKey">The type of the key to the output dictionary;
        /// this is also the key used in each pair in the input enumerable.</typeparam>
        /// <typeparam name="TResource">The type of the values in the output dictionary.</typeparam>
        /// <typeparam name="TResourceKey">The type of the resource key name stored as
        /// the value in each pair in the input enumerable.</typeparam>
        /// <param name="resourceKeys">An enumeration of key/value pairs, where the key
        /// is a dictionary key. This is typically just Enum.GetNames(), or an
        /// enumeration of the values of an enumeration (like Select(_ => _.ToString())).</param>
        /// <param name="appResourceFinder">A function that maps a <see cref="TResourceKey"/>
        /// to a <see cref="TResource"/> that is bound to that key as a application resource.</param>
        public static Dictionary<TOutKey, TResource> ToAppResourceLookup<TOutKey, TResource, TResourceKey>
            (this IEnumerable<KeyValuePair<TOutKey, TResourceKey>> resourceKeys, AppResourceFinder<TResourceKey, TResource> appResourceFinder)
            where TResource : class
        {
            // ToDictionary throws on duplicate keys in the input pairs.
            return resourceKeys
                .ToDictionary(_ => _.Key, _ => appResourceFinder(_.Value));
        }

        public static Dictionary<TOutKey, TResource> ToAppResourceLookup<TOutKey, TResource, TResourceKey>
            (this IEnumerable<KeyValuePair<TOutKey, TResourceKey>> resourceKeys, TResource fallbackValue)
            where TResource : class
        {
            var appFinder = GetAppResourceFinder<TResourceKey, TResource>(fallbackValue);
            return resourceKeys
                .ToDictionary(_ => _.Key, _ => appFinder(_.Value));
        }

        /// <summary>
        /// Null items and items that cannot be frozen are skipped rather than throwing.
        /// </summary>
        public static void FreezeResources(this IEnumerable<Freezable> freezables)
        {
            foreach (var freezable in freezables
                .WhereNotNull()
                .Where(_ => _.CanFreeze))
            {
                freezable.Freeze();
            }
        }

        public delegate TResource AppResourceFinder<in TResourceKey, out TResource>(TResourceKey key);
    }
}
