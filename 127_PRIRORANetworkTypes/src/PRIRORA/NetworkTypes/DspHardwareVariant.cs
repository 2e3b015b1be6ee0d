namespace PRIRORA.NetworkTypes
{
    /// <summary>The hardware variant of a DSP engine card, as the audio engine reports it.</summary>
    public enum DspHardwareVariant
    {
        Unknown,
        TypeH,
        A16D16,
        Card120,
        HardwareVariant6,
        HardwareVariant7,
        HardwareVariant12,
        HardwareVariant13,
        HardwareVariant14,
        HardwareVariant15,
        Live,
        Broadcast,
        DefEmulation,
        DnvEmulation,
        MadiEmulation,
        SrcEmulation,
        SufEmulation,
    }
}
