
namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Specifies versioned actions.
    /// </summary>
    public enum VersionedAction
    {
        /// <summary>
        ///     The protocol functionality was added in the specified version.
        /// </summary>
        Add,

        /// <summary>
        ///     The protocol functionality was modified in the specified version.
        /// </summary>
        Modify,

        /// <summary>
        ///     The protocol functionality was deprecated in the specified version.
        /// </summary>
        Deprecate,
    }
}
