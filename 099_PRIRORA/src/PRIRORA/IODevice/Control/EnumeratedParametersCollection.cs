/*
 * Exposes an enum-keyed set of device parameters through IDictionary and IReadOnlyDictionary while
 * allowing only reads. Every read is passed to the wrapped dictionary, and every mutating member
 * throws NotSupportedException. The dictionary given to the constructor is stored by reference
 * rather than copied, so anything still holding that reference can change what this collection
 * shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Control
{
    public sealed class EnumeratedParametersCollection<TEnum> : IDictionary<TEnum, DeviceParameter>,
        IReadOnlyDictionary<TEnum, DeviceParameter> where TEnum : struct
    {
        private readonly Dictionary<TEnum, DeviceParameter> parametersByEnumEntry;

        /// <summary>
        /// No null check is made, so a null argument surfaces only at the first member access, as a
        /// NullReferenceException.
        /// </summary>
        public EnumeratedParametersCollection(Dictionary<TEnum, DeviceParameter> parametersByEnumEntry)
        {
            this.parametersByEnumEntry = parametersByEnumEntry;
        }

        public int Count
        {
            get { return parametersByEnumEntry.Count; }
        }

        public DeviceParameter this[TEnum key]
        {
            get
            {
                // A missing key triggers PriroraAssert before the bare throw rethrows the original
                // KeyNotFoundException with its stack trace intact, so callers always see the
                // standard exception.
                try
                {
                    return parametersByEnumEntry[key];
                }
                catch (KeyNotFoundException)
                {
                    PriroraAssert.Assert(false);
                    throw;
                }
            }
            // The setter is refused for existing and new keys alike, so the indexer can never add
            // an entry.
            set { throw new NotSupportedException(); }
        }

        public ICollection<TEnum> Keys
        {
            // This is the wrapped dictionary's live key collection; its own Add and Remove throw
            // NotSupportedException, so it cannot be used to get round the read-only rule.
            get { return parametersByEnumEntry.Keys; }
        }

        IEnumerable<TEnum> IReadOnlyDictionary<TEnum, DeviceParameter>.Keys
        {
            get { return parametersByEnumEntry.Keys; }
        }

        public ICollection<DeviceParameter> Values
        {
            get { return parametersByEnumEntry.Values; }
        }

        IEnumerable<DeviceParameter> IReadOnlyDictionary<TEnum, DeviceParameter>.Values
        {
            get { return parametersByEnumEntry.Values; }
        }

        public IEnumerator<KeyValuePair<TEnum, DeviceParameter>> GetEnumerator()
        {
            return parametersByEnumEntry.GetEnumerator();
        }

        // All IDictionary modifying methods deliberately throw NotSupportException
        // in order to guarantee immutability of parameter lists
        bool ICollection<KeyValuePair<TEnum, DeviceParameter>>.IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// A pair matches only when the key is present and its stored parameter equals the given
        /// one; a matching key alone is not enough.
        /// </summary>
        bool ICollection<KeyValuePair<TEnum, DeviceParameter>>.Contains(KeyValuePair<TEnum, DeviceParameter> item)
        {
            return parametersByEnumEntry.Contains(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator reuses the generic one, so both enumerate in the same
            // order.
            return GetEnumerator();
        }

        /// <summary>
        /// Consults the wrapped dictionary, consistent with TryGetValue and the indexer.
        /// </summary>
        bool IDictionary<TEnum, DeviceParameter>.ContainsKey(TEnum key)
        {
            return parametersByEnumEntry.ContainsKey(key);
        }

        /// <summary>
        /// Defers to the IDictionary version.
        /// </summary>
        bool IReadOnlyDictionary<TEnum, DeviceParameter>.ContainsKey(TEnum key)
        {
            // The cast is needed because both ContainsKey versions are explicit implementations
            // and the class has no public ContainsKey.
            return ((IDictionary<TEnum, DeviceParameter>)this).ContainsKey(key);
        }

        bool IDictionary<TEnum, DeviceParameter>.TryGetValue(TEnum key, out DeviceParameter value)
        {
            // Unlike the indexer, a missing key here raises no assert and no exception: it returns
            // false and sets value to null.
            return parametersByEnumEntry.TryGetValue(key, out value);
        }

        bool IReadOnlyDictionary<TEnum, DeviceParameter>.TryGetValue(TEnum key, out DeviceParameter value)
        {
            return parametersByEnumEntry.TryGetValue(key, out value);
        }

        /// <summary>
        /// Add, Remove and Clear all throw, whichever interface they are called through.
        /// </summary>
        void ICollection<KeyValuePair<TEnum, DeviceParameter>>.Add(KeyValuePair<TEnum, DeviceParameter> item)
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<TEnum, DeviceParameter>>.Remove(KeyValuePair<TEnum, DeviceParameter> item)
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TEnum, DeviceParameter>>.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CopyTo does not modify the collection, so it copies from the wrapped dictionary.
        /// </summary>
        void ICollection<KeyValuePair<TEnum, DeviceParameter>>.CopyTo(KeyValuePair<TEnum, DeviceParameter>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TEnum, DeviceParameter>>)parametersByEnumEntry).CopyTo(array, arrayIndex);
        }

        void IDictionary<TEnum, DeviceParameter>.Add(TEnum key, DeviceParameter value)
        {
            throw new NotSupportedException();
        }

        bool IDictionary<TEnum, DeviceParameter>.Remove(TEnum key)
        {
            throw new NotSupportedException();
        }
    }
}
