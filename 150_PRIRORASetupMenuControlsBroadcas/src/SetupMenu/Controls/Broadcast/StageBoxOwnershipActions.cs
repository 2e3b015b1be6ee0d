namespace SetupMenu.Controls.Broadcast
{
    /// <summary>
    /// Command parameter of a component list's own/take/release all item
    /// </summary>
    internal enum StageBoxSetupOwnershipAction
    {
        /// <summary>
        /// Kept as a separate type from StageBoxGpioOwnershipAction even though both hold the same
        /// three values.
        /// </summary>
        OwnAll,
        TakeAll,
        ReleaseAll
    }

    /// <summary>
    /// Command parameter of a node settings own/take/release all item
    /// </summary>
    internal enum StageBoxGpioOwnershipAction
    {
        OwnAll,
        TakeAll,
        ReleaseAll
    }
}
