using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.IODevice.Snapshotting
{
    /// <summary>
    /// A thread-safe, serializable set of values by key.
    /// </summary>
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class Snapshot
    {
        /// <summary>
        /// Serialized as the whole store, so key and value types must be known to the serializer
        /// through GetKnownTypes.
        /// </summary>
        [DataMember]
        private Dictionary<object, object> m_valuesByKey = new Dictionary<object, object>();

        /// <summary>
        /// Add the given list of Types to the known types used during serialization.
        /// </summary>
        /// <param name="types">A params list of types to add.</param>
        public static void AddKnownTypes(params System.Type[] types)
        {
            lock (s_knownTypeSet)
            {
                s_knownTypeSet.AddRange(types);
            }
        }

        /// <summary>
        /// Get the current Set of known types.
        /// </summary>
        public static IEnumerable<System.Type> GetKnownTypes()
        {
            lock (s_knownTypeSet)
            {
                // Returns the live set, not a copy, so the lock covers only the handoff; a caller
                // enumerating while AddKnownTypes runs can see the set change.
                return s_knownTypeSet;
            }
        }

        /// <summary>
        /// Shared by every Snapshot; duplicates added through AddKnownTypes are ignored by the set.
        /// </summary>
        private static readonly HashSet<System.Type> s_knownTypeSet = new HashSet<System.Type>();

        /// <summary>
        /// Deserialization skips field initializers, so a stream without the dictionary would
        /// otherwise leave it null and every lock below would throw.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (null == m_valuesByKey)
            {
                m_valuesByKey = new Dictionary<object, object>();
            }
        }

        /// <summary>
        /// Get the dictionary of values by key
        /// </summary>
        public Dictionary<object, object> ValuesByKey
        {
            get
            {
                // The dictionary itself is the lock object, so all access to it goes through one
                // monitor per snapshot.
                lock (m_valuesByKey)
                {
                    // Defensive copy
                    return new Dictionary<object, object>(m_valuesByKey);
                }
            }
        }

        /// <summary>
        /// Determine if the snapshot has data
        /// </summary>
        public bool HasData
        {
            get
            {
                lock (m_valuesByKey)
                {
                    // Counts keys, so a key mapped to null still counts as data.
                    return 0 != m_valuesByKey.Count;
                }
            }
        }

        /// <summary>
        /// Update the value associated with the key
        /// </summary>
        public void UpdateValue(object key, object value)
        {
            lock (m_valuesByKey)
            {
                m_valuesByKey[key] = value;
            }
        }

        /// <summary>
        /// Get the value associated with the key
        /// </summary>
        public object GetValue(object key)
        {
            lock (m_valuesByKey)
            {
                // A missing key and a key stored with null both give null; use the typed overload
                // to tell them apart.
                return m_valuesByKey.TryGetValueOrDefault(key, null);
            }
        }

        /// <summary>
        /// Get the typed value associated with the key, if any
        /// </summary>
        /// <param name="key"></param>
        /// <param name="typedValue">Set to the the typed value; default value if returns false</param>
        /// <returns>True if typed value was found</returns>
        public bool GetValue<TValue>(object key, out TValue typedValue)
        {
            lock (m_valuesByKey)
            {
                object valueObject;
                if (!m_valuesByKey.TryGetValue(key, out valueObject))
                {
                    typedValue = default(TValue);
                    return false;
                }

                // Throws InvalidCastException when the stored value is not a TValue; a stored null
                // into a value type also throws.
                typedValue = (TValue)valueObject;
                return true;
            }
        }

        /// <summary>
        /// Remove the value associated with the key from the snapshot
        /// </summary>
        /// <returns>True if removed, false otherwise</returns>
        public bool Remove(object key)
        {
            lock (m_valuesByKey)
            {
                return m_valuesByKey.Remove(key);
            }
        }
    }
}
