/*
 * Registers a Dante metering profile (server index 1, 8192 slots, latched overloads) through
 * MeterSlots.RegisterMetering on construction and exposes the returned cache as Storage.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace DraneNo.Metering
{
    internal sealed class DanteMeterValuesStorage
    {
        public const MeterDomain MeteringDomain = MeterDomain.DanteMetering;
        public const short ServerIndex = 1;
        public const int MIXSignalSlotCount = 8192;
        private readonly MeterValuesCache m_Storage;

        internal DanteMeterValuesStorage()
        {
            // Static initializers run before any instance constructor, so s_Profile is ready here
            // even though it is declared below.
            m_Storage = PRIRORA.MeterSlotsLib.MeterSlots.RegisterMetering(s_Profile);
        }
        private static readonly MeteringProfile s_Profile = new MeteringProfile(MeterDomain.DanteMetering, ServerIndex, MIXSignalSlotCount, 1)
        {
            SignalFormat = SignalFormat.Dante,
            LatchOverloads = true
        };

        public MeterValuesCache Storage => m_Storage;
    }
}
