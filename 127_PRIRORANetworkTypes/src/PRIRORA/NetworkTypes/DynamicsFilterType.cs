namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum DynamicsFilterType
    {
        // Members are added by the parts that name them.
        Lp12,
        Lp18,
        Lp24,
        Hp12,
        Hp18,
        Hp24,
        Bp,
        Bs,
    }
}
