namespace AssignerGroups.Debugger
{
    /// <summary>
    /// Exposes two read-only integer values; nothing shown sets them.
    /// </summary>
    internal interface AspectScope
    {
        int ClearReference { get; }
        int EnableContext { get; }
    }
}
