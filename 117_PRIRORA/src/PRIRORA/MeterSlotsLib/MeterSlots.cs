/*
 * Keeps a process-wide map from MeterDomain to the store holding that domain's meter values, and
 * routes each lookup to the store registered for the entry's DomainId. Stores come from
 * RegisterMetering, which builds a MeterValuesCache from a profile, or from
 * RegisterExternalMeterValueStore. Each domain can be registered only once, and a domain must be
 * registered before its values are read.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
namespace PRIRORA.MeterSlotsLib
{
    public static class MeterSlots
    {
        static Dictionary<MeterDomain, IStoresMeterValues> _metering = new Dictionary<MeterDomain, IStoresMeterValues>();

        public static MeterValuesCache RegisterMetering(MeteringProfile meteringProfile)
        {
            // A duplicate domain throws instead of overwriting, so an existing store is never
            // replaced.
            if (_metering.ContainsKey(meteringProfile.DomainId))
                throw new ArgumentException("Specified metering clashes with a registration that has already occurred.");
            var retval = new MeterValuesCache(meteringProfile);
            _metering[meteringProfile.DomainId] = retval;
            return retval;

        }

        public static void RegisterExternalMeterValueStore(MeterDomain meterDomain, IStoresMeterValues meterValueStore)
        {
            if (_metering.ContainsKey(meterDomain))
                throw new ArgumentException("Specified metering clashes with a registration that has already occurred.");
            _metering[meterDomain] = meterValueStore;
        }

        public static SignalFormat GetSignalFormat(MeterEntry meterEntry)
        {
            // The dictionary indexer throws KeyNotFoundException for an unregistered domain; the
            // other lookups behave the same, except GetRawPeakOverloadValue.
            return _metering[meterEntry.DomainId].SignalFormat;
        }

        public static double GetRawMeterValue(MeterEntry meterEntry)
        {
            return _metering[meterEntry.DomainId].GetRawMeterValue(meterEntry);
        }
        public static double[] GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            return _metering[meterEntry.DomainId].GetRawAndPeakMeterValue(meterEntry);
        }

        public static MeterValuesCache.MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            // The bare catch covers every exception, including any raised inside the store, and
            // turns it into a console message and a null result.
            try
            {
                return _metering[meterEntry.DomainId].GetRawPeakOverloadValue(meterEntry);
            }
            catch
            {
                Console.WriteLine("MeterSlots.GetRawPeakOverloadValue could not find key {0}", meterEntry.DomainId);
                return null;
            }
        }

        public static bool GetMeterOverload(MeterEntry meterEntry)
        {
            return _metering[meterEntry.DomainId].GetMeterOverload(meterEntry);
        }

        public static double GetRawMeterValueByIndex(int index, int meterType)
        {
            // Always reads from the Core domain, narrowing meterType to short for the MeterEntry.
            return _metering[MeterDomain.Core].GetRawMeterValue(new MeterEntry(
                (short)meterType, index));
        }

    }
}
