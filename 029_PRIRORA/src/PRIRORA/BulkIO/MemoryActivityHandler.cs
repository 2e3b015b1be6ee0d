namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Delegate for memory read event.
    /// </summary>
    public delegate bool MemoryActivityHandler(MainDspCorePrimaryMadiPortDriver sender, int daisyChainIndex, uint[] memory, uint offset);
}
