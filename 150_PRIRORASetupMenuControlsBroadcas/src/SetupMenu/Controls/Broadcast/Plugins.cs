namespace SetupMenu.Controls.Broadcast
{
    /// <summary>
    /// Event args for a component lists own/take/release all item
    /// </summary>
    internal enum ComponentListPluginEventArgs
    {
        /// <summary>
        /// Kept as a separate type from NodeSettingsPluginEventArgs even though both hold the same
        /// three values.
        /// </summary>
        OwnAll,
        TakeAll,
        ReleaseAll
    }

    /// <summary>
    /// Event args for a node settings own/take/release all
    /// </summary>
    internal enum NodeSettingsPluginEventArgs
    {
        OwnAll,
        TakeAll,
        ReleaseAll
    }
}
