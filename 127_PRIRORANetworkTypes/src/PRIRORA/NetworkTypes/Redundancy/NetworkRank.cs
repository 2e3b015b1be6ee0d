namespace PRIRORA.NetworkTypes.Redundancy
{
    /// <summary>
    /// Which of a DSP engine's two networks a link runs over. Primary is the default value, so a
    /// system without redundant networks links over Primary only.
    /// </summary>
    public enum NetworkRank
    {
        Primary = 0,
        Secondary
    }
}
