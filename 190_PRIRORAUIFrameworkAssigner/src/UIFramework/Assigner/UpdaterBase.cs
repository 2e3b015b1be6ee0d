using System;

namespace UIFramework.Assigner
{
    /// <summary>
    ///     Defines a base updater type that does not map a versioned component type.
    /// </summary>
    internal abstract class UpdaterBase : PRIRORA.UIFramework.Assigner.Versioning.Updater
    {
        /// <summary>
        ///     Initialize an inherited instance.
        /// </summary>
        /// <param name="versionDataCache">
        ///     A <see cref="PRIRORA.UIFramework.Assigner.Versioning.VersionDataCache"/>.
        /// </param>
        protected UpdaterBase(PRIRORA.UIFramework.Assigner.Versioning.VersionDataCache versionDataCache)
            : base(versionDataCache)
        {
        }

        /// <summary>
        ///     Gets the versioned component type mapped to this instance.
        /// </summary>
        public override Type VersionedComponentType
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
