using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Specifies an action taken against protocol functionality in a given version.
    /// </summary>
    /// <seealso cref="Annotations.VersionActionAttribute"/>
    public interface ISpecifiesVersionedAction
    {
        /// <summary>
        ///     Gets the version in which the action marked by this attribute instance was taken.
        /// </summary>
        /// <seealso cref="Annotations.VersionActionAttribute.Version"/>
        Version Version { get; }

        /// <summary>
        ///     Gets the action that was taken in the marked version.
        /// </summary>
        /// <seealso cref="Annotations.VersionActionAttribute.Action"/>
        VersionedAction Action { get; }
    }
}
