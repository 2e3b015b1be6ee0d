namespace PRIRORA.AudioEngineLib
{
    /// <summary>Codes of the firmware version reports the DSP engine pushes.</summary>
    public static class FirmwareVersionReportCodes
    {
        /// <summary>The internal 051 cards' firmware versions (67, as the updater's other version registers it).</summary>
        public const int Internal051CardFirmwareVersionData = 67;
    }
}
