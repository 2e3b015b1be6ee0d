namespace PRIRORA.NetworkTypes
{
    /// <summary>How a meter shows an overload: on the meter while it lasts, or held (historical).</summary>
    public enum MeterOverloadDisplayMode
    {
        Meter,
        Historical,
        // Across the whole width of the meter (the DAW meter functions, 060).
        EntireWidth,
    }
}
