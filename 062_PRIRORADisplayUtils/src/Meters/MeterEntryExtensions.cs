using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.Meters
{
    public static class MeterEntryExtensions
    {
        /// <summary>
        /// True when the meter's domain is the DAW domain.
        /// </summary>
        public static bool IsDawMeter(this MeterEntry meterEntry)
        {
            return meterEntry.DomainId == MeterDomain.Daw;
        }
    }
}
