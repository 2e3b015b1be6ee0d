namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Meter types of the dynamics process meters (MeterID.MeterType): the compressor, gate and gate
    /// status meters of each of its two sections.
    /// </summary>
    public enum MeterType
    {
        MT_DYNAMICS = 1,
        MT_GATE = 2,
        MT_GATE_STATUS = 3,
        MT_DYNAMICS2 = 5,
        MT_GATE2 = 6,
        MT_GATE_STATUS2 = 7
    }
}
