namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum SwapMode
    {
        // Members are added by the parts that name them.
        // Named by the graphics assigner (092).
        Bank,
        Move,
        ProxySwap,
        Tile,
    }
}
