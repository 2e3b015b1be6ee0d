namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
    public static class DspSoundCardHardwareVariantHelpers
    {
        /// <summary>
        /// True for the 020 sound cards: the 020 mezzanine and the D020X1 and D020X3 cards.
        /// </summary>
        public static bool Is020HardwareVariant(DspSoundCardHardwareVariant hardwareVariant)
        {
            return hardwareVariant == DspSoundCardHardwareVariant.Mezz020
                   || hardwareVariant == DspSoundCardHardwareVariant.D020X1
                   || hardwareVariant == DspSoundCardHardwareVariant.D020X3;
        }
    }
}
