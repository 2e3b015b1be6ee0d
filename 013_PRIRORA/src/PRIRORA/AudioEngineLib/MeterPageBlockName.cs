namespace PRIRORA.AudioEngineLib
{
    /// <summary>Meter types (MeterID.MeterType) of the blocks shown on the meter pages.</summary>
    public static class MeterPageBlockName
    {
        public const int BlitsGenerator = 37;
    }
}
