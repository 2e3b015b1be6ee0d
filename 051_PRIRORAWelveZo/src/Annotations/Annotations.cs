using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    ///     Marks a feature which was deprecated in <see cref="ProtocolVersions.VersionOne"/>.
    /// </summary>
    public sealed class DeprecatedInVersionOneAttribute : VersionActionAttribute
    {
        /// <summary>
        /// Internal constructor: C# requires an accessible constructor where an attribute is
        /// applied, so only this assembly can mark features as deprecated in version one.
        /// </summary>
        internal DeprecatedInVersionOneAttribute()
            : base(ProtocolVersions.VersionOne, VersionedAction.Deprecate)
        {
        }
    }

    /// <summary>
    ///     Marks that a feature was added in the initial version.
    /// </summary>
    public class OriginalFeatureAttribute : VersionActionAttribute
    {
        /// <summary>
        /// Fixes both version and action, so marked members take no arguments; internal like the
        /// other version markers, so only this assembly can apply it.
        /// </summary>
        internal OriginalFeatureAttribute() :
            base(ProtocolVersions.InitialVersion, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    ///     Marks an operation with its work cost in milliseconds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WorkCostAttribute : Attribute
    {
        /// <summary>
        ///     The default work cost of parameters which do not declare one.
        /// </summary>
        public static UInt32 DefaultWorkCostMs = 15;

        /// <summary>
        /// Declared in milliseconds; ParameterId uses values from 25 to 125, e.g. 100 on MicGain.
        /// </summary>
        private readonly UInt32 m_workCostInMs;

        /// <summary>
        ///     Creates the attribute.
        /// </summary>
        /// <param name="workCostInMs">The work cost of the marked operation in milliseconds.</param>
        public WorkCostAttribute(UInt32 workCostInMs)
        {
            this.m_workCostInMs = workCostInMs;
        }

        /// <summary>
        ///     Gets the work cost of the marked operation in milliseconds.
        /// </summary>
        public UInt32 WorkCostInMs
        {
            get { return this.m_workCostInMs; }
        }
    }

    /// <summary>
    ///     Describes an action taken against protocol functionality.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class
        | AttributeTargets.Struct
        | AttributeTargets.Enum
        | AttributeTargets.Property
        | AttributeTargets.Field,
        AllowMultiple = true)]
    public class VersionActionAttribute : Attribute, ISpecifiesVersionedAction
    {
        /// <summary>
        /// AllowMultiple lets one member carry several version actions, e.g. added in one version
        /// and deprecated in a later one.
        /// </summary>
        private readonly Version m_version;
        private readonly VersionedAction m_action;

        /// <summary>
        /// Creates the attribute.
        /// </summary>
        /// <param name="majorVersion">The major version which took the specified action.</param>
        /// <param name="minorVersion">The minor version which took the specified action.</param>
        /// <param name="action">The action which was taken.</param>
        public VersionActionAttribute(UInt16 majorVersion, UInt16 minorVersion, VersionedAction action)
            : this(new Version(majorVersion, minorVersion), action)
        {
        }

        /// <summary>
        /// Creates the attribute.
        /// </summary>
        /// <param name="version">The version which took the specified action.</param>
        /// <param name="action">The action which was taken.</param>
        public VersionActionAttribute(Version version, VersionedAction action)
        {
            this.m_version = version;
            this.m_action = action;
        }

        /// <summary>
        ///     Gets the version in which the action marked by this attribute instance was taken.
        /// </summary>
        public Version Version
        {
            get { return this.m_version; }
        }

        /// <summary>
        ///     Gets the action that was taken in the marked version.
        /// </summary>
        public VersionedAction Action
        {
            get { return this.m_action; }
        }

        public override String ToString()
        {
            // Produces text such as "Deprecate in 1.2" for Version(1, 2) with
            // VersionedAction.Deprecate.
            return String.Format("{0} in {1}", this.Action, this.Version);
        }
    }

    /// <summary>
    ///     Marks a feature which was added in <see cref="ProtocolVersions.VersionOneDotOne"/>.
    /// </summary>
    public class VersionOneDotOneFeatureAttribute : VersionActionAttribute
    {
        /// <summary>
        /// Same pattern as the other version markers: internal and argument-free, so the version is
        /// fixed by the attribute type.
        /// </summary>
        internal VersionOneDotOneFeatureAttribute()
            : base(ProtocolVersions.VersionOneDotOne, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    ///     Marks a feature which was added in <see cref="ProtocolVersions.VersionOneDotThree"/>.
    /// </summary>
    public class VersionOneDotThreeFeatureAttribute : VersionActionAttribute
    {
        internal VersionOneDotThreeFeatureAttribute()
            : base(ProtocolVersions.VersionOneDotThree, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    ///     Marks a feature which was added in <see cref="ProtocolVersions.VersionOneDotTwo"/>.
    /// </summary>
    public class VersionOneDotTwoFeatureAttribute : VersionActionAttribute
    {
        internal VersionOneDotTwoFeatureAttribute()
            : base(ProtocolVersions.VersionOneDotTwo, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    ///     Marks a feature which was added in <see cref="ProtocolVersions.VersionOne"/>.
    /// </summary>
    public class VersionOneFeatureAttribute : VersionActionAttribute
    {
        internal VersionOneFeatureAttribute()
            : base(ProtocolVersions.VersionOne, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    ///     Describes versions of protocol functionality.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class VersionsAttribute : Attribute
    {
        private readonly Version[] m_versions;

        /// <summary>
        /// Creates the attribute.
        /// </summary>
        /// <param name="versions">The version(s).</param>
        public VersionsAttribute(params Version[] versions)
        {
            // Copied so the caller's array cannot change the stored versions afterwards; the copy
            // is shallow, but Version instances cannot be changed. An explicit null array throws
            // here.
            this.m_versions = (Version[]) versions.Clone();
        }

        /// <summary>
        ///     Gets the versions described by this attribute instance.
        /// </summary>
        public Version[] Versions
        {
            // Returns a fresh copy on each call, so callers cannot reorder or replace the stored
            // versions.
            get { return (Version[]) this.m_versions.Clone(); }
        }
    }
}
