using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Snapshotting
{
    /// <summary>
    /// An attribute that specifies one or more Types to treat as snapshottable that
    /// might not be marked with the [Snapshot] attribute.
    ///
    /// Intended for applying to assemblies
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class SnapshottableTypesAttribute : Attribute
    {
        private readonly HashSet<Type> m_types;

        /// <summary>
        /// Ctor for array of Types.
        /// </summary>
        public SnapshottableTypesAttribute(params Type[] types)
        {
            // Duplicates among the given types collapse into one entry.
            m_types = new HashSet<Type>(types);
        }

        /// <summary>
        /// Get the set of types.
        /// </summary>
        public HashSet<Type> Types => m_types;
    }

    /// <summary>
    /// Abstract base class used to find the set of snapshottable types - i.e. those types that wish
    /// to contribute to the snapshot.  Subclass to use different ways of finding
    /// </summary>
    public abstract class SnapshottableTypesProvider
    {
        protected SnapshottableTypesProvider()
        {
        }

        /// <summary>
        /// Defines the chain that the provider visits to look for [SnapshottableTypes] Attributes.
        /// <para/>
        /// Can be overridden to modify visiting pattern.
        /// </summary>
        public virtual IEnumerable<Type> Types
        {
            get
            {
                // Reads attributes from the runtime type of the provider subclass, not from an
                // assembly; the false argument is passed through to GetAttributes unchanged.
                foreach (var snapshottableTypesAttribute in GetType().GetAttributes<SnapshottableTypesAttribute>(false))
                {
                    foreach (var snapshottableType in snapshottableTypesAttribute.Types)
                    {
                        // A type named on several attributes is yielded once per attribute, so
                        // callers may see duplicates.
                        yield return snapshottableType;
                    }
                }
            }
        }
    }
}
