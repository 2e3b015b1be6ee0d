namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PathLabelLcd
    {
        // Members are added by the parts that name them.

        // The path label's title line, shown by the front panel's channel tile bitmap function (088).
        Title = 1,
    }
}
