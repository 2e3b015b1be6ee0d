using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    ///     Provides access to version data, exposing change notification.
    /// </summary>
    public abstract class VersionDataCache
    {
        private EventHandler dataChanged;

        /// <summary>
        ///     Add the available versioning information to a <see cref="VersionDataTable"/>.
        /// </summary>
        /// <param name="dataTable">
        ///     The <see cref="VersionDataTable"/> to which versioning information must be added.
        /// </param>
        public abstract void AddToTable(VersionDataTable dataTable);

        protected VersionDataCache()
        {
        }

        /// <summary>
        ///     Check whether a collection can be treated as equivalent to another collection.
        /// </summary>
        /// <typeparam name="TElement">
        ///     The collection element type.
        /// </typeparam>
        /// <param name="first">
        ///     A collection.
        /// </param>
        /// <param name="second">
        ///     A collection
        /// </param>
        /// <returns>
        ///     <see langword="true"/> if the collections are equivilant, otherwise <see langword="false"/>.
        /// </returns>
        protected static bool CollectionsAreEquivalent<TElement>(ICollection<TElement> first,
                                                                 ICollection<TElement> second)
            where TElement : IEquatable<TElement>
        {
            // Also true when both are null.
            if (first == second)
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            if (first.Count != second.Count)
            {
                return false;
            }

            // Compares in enumeration order, so the same elements in another order are not
            // equivalent; e.g. {1,2} and {2,1} give false.
            return first.Zip(second,
                               (
                                   f,
                                   s
                               ) => f.Equals(s))
                          .All(equal => equal);
        }

        /// <summary>
        ///     Notifies observers when data changes.
        /// </summary>
        public event EventHandler DataChanged
        {
            // Lock-free subscribe: retries until the swapped delegate matches what was read, so
            // concurrent adds are not lost.
            add
            {
                EventHandler e,
                             n = dataChanged;

                do
                {
                    e = n;
                    EventHandler o = (EventHandler)Delegate.Combine(e,
                                                                    value);

                    n = Interlocked.CompareExchange(ref dataChanged,
                                                    o,
                                                    e);
                } while (n != e);
            }

            remove
            {
                EventHandler e,
                             n = dataChanged;

                do
                {
                    e = n;
                    EventHandler o = (EventHandler)Delegate.Remove(e,
                                                                   value);

                    n = Interlocked.CompareExchange(ref dataChanged,
                                                    o,
                                                    e);
                } while (n != e);
            }
        }

        /// <summary>
        ///     Notify versioned component metadata observers that the available data has changed.
        /// </summary>
        protected void OnDataChanged()
        {
            // Local copy guards against a concurrent unsubscribe between the null check and the
            // call.
            EventHandler handler = dataChanged;

            if (handler == null)
            {
                return;
            }

            handler(this,
                    EventArgs.Empty);
        }
    }
}
