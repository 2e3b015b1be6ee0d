using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.IODevice.Snapshotting
{
    /// <summary>
    /// Base class of serializable lookups, holding the known types used during serialization.
    /// </summary>
    [KnownType("GetKnownTypes")]
    [DataContract]
    public abstract class Lookup : IDisposable
    {
        protected Lookup()
        {
        }

        /// <summary>
        /// Separate from Snapshot's set; types registered here are seen only by lookup
        /// serialization.
        /// </summary>
        private static readonly HashSet<Type> s_knownTypeSet = new HashSet<Type>();

        /// <summary>
        /// Add the given list of Types to the known types used during serialization.
        /// </summary>
        /// <param name="types">A params list of types to add.</param>
        public static void AddKnownTypes(params Type[] types)
        {
            lock (s_knownTypeSet)
            {
                s_knownTypeSet.AddRange(types);
            }
        }

        /// <summary>
        /// Get the current Set of known types.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypeSet)
            {
                // Hands out the live set; the lock does not protect later enumeration.
                return s_knownTypeSet;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Override point for subclasses; the base holds nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A lookup of values by key, creating values on demand with the given factory.
    /// </summary>
    [DataContract]
    public class Lookup<TKey, TValue> : Lookup
    {
        /// <summary>
        /// Called once per missing key in Update, never in Access.
        /// </summary>
        private readonly Func<TValue> m_valueFactory;

        protected Dictionary<TKey, TValue> m_valueByKey = new Dictionary<TKey, TValue>();

        public Lookup(Func<TValue> valueFactory)
        {
            m_valueFactory = valueFactory;
        }

        /// <summary>
        /// Determine if the lookup has data
        /// </summary>
        public bool HasData
        {
            // Unlike Snapshot, nothing in this class locks, so callers must keep access to one
            // thread at a time.
            get { return 0 != m_valueByKey.Count; }
        }

        /// <summary>
        /// Apply the action to the value associated with the key, if any
        /// </summary>
        /// <returns>True if a value was found</returns>
        public bool Access(TKey key, Action<TValue> valueAction)
        {
            TValue value;
            // Access never creates a value, so a missing key leaves the lookup unchanged.
            if (!m_valueByKey.TryGetValue(key, out value))
            {
                return false;
            }

            valueAction(value);
            return true;
        }

        /// <summary>
        /// Apply the action to the value associated with the key, creating the value if needed
        /// </summary>
        public void Update(TKey key, Action<TValue> valueAction)
        {
            TValue value;
            if (!m_valueByKey.TryGetValue(key, out value))
            {
                // The new value is stored before the action runs, so it stays even if the action
                // throws.
                m_valueByKey[key] = value = m_valueFactory != null ? m_valueFactory() : Activator.CreateInstance<TValue>();
            }

            valueAction(value);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only the disposing path clears; the values themselves are not disposed.
                    m_valueByKey.Clear();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

    /// <summary>
    /// A lookup of snapshots by index.
    /// </summary>
    [DataContract]
    public class IndexedSnapshotLookup : Lookup<uint, Snapshot>
    {
        static IndexedSnapshotLookup()
        {
            // Runs before first use of the type, so the serializer can resolve both types through
            // GetKnownTypes.
            AddKnownTypes(typeof(IndexedSnapshotLookup), typeof(Snapshot));
        }

        public IndexedSnapshotLookup() : base(() => new Snapshot())
        {
        }

        /// <summary>
        /// Serialized through this property so empty snapshots are dropped; a deserialized lookup
        /// holds only indices that had data.
        /// </summary>
        [DataMember]
        private Dictionary<uint, Snapshot> SnapshotsByIndex
        {
            get
            {
                return m_valueByKey.Where(pair => pair.Value.HasData).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            set
            {
                // Replaces the whole store and copies the given map; a null value throws
                // ArgumentNullException.
                m_valueByKey = new Dictionary<uint, Snapshot>(value);
            }
        }
    }
}
