namespace PRIRORA.ConsoleIO.Control
{
    /// <summary>
    /// Names of the synchronised groupings a <see cref="PRIRORA.GenericFunctionLib.GroupingAttribute"/>
    /// gives a controller's function.
    /// </summary>
    public static class Sync
    {
        /// <summary>Slaves move by as much as their master.</summary>
        public const string Relative = "Relative";
    }

    /// <summary>
    /// Names of the storages a <see cref="PRIRORA.GenericFunctionLib.StorageAttribute"/> gives a
    /// controller's function whose value is not kept.
    /// </summary>
    public static class Volatile
    {
        /// <summary>The value is not stored.</summary>
        public const string None = "None";
    }
}
