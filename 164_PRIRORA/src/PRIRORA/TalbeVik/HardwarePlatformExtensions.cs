namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Useful extension methods on HardwarePlatform.
    /// </summary>
    public static class HardwarePlatformExtensions
    {
        /// <summary>
        /// Is this HardwarePlatform an embedded system
        /// </summary>
        /// <param name="hardwarePlatform">The HardwarePlatform to check for emedded-ness</param>
        /// <returns>true if an embedded system, false otherwise</returns>
        public static bool IsEmbedded(this HardwarePlatform hardwarePlatform)
        {
            return (hardwarePlatform == HardwarePlatform.TempestConsole) || (hardwarePlatform == HardwarePlatform.TempestMeterBridge);
        }
    }
}
