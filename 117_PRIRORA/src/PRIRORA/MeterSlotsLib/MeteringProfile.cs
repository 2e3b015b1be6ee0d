/*
 * Holds the limits of one meter domain, namely the counts of meter types, slots and legs, plus a
 * signal format defaulting to Linear and an overload latch setting. The range checks treat each
 * count as an exclusive upper bound. DeployAddin picks a factory for slot-value objects based on
 * the current signal format.
 */
using System;
using MeterSlots;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Meter scoped range parameters.
    /// </summary>
    public class MeteringProfile
    {
        private readonly MeterDomain _domainId;
        private readonly short _maxTypes;
        private readonly int _maxSlots;
        private readonly int _maxLegs;
        private SignalFormat _signalFormat;
        private bool _latchOverloads;

        public MeteringProfile(MeterDomain domainId, short maxTypes, int maxSlots, int maxLegs)
        {
            _domainId = domainId;
            _maxTypes = maxTypes;
            _maxSlots = maxSlots;
            _maxLegs = maxLegs;
            SignalFormat = SignalFormat.Linear;
        }

        public MeterDomain DomainId
        {
            get { return _domainId; }
        }

        public short MaxTypes
        {
            get { return _maxTypes; }
        }

        public int MaxSlots
        {
            get { return _maxSlots; }
        }

        public int MaxLegs
        {
            get { return _maxLegs; }
        }

        public SignalFormat SignalFormat
        {
            get { return _signalFormat; }
            set { _signalFormat = value; }
        }

        public bool LatchOverloads
        {
            get { return _latchOverloads; }
            set { _latchOverloads = value; }
        }

        public bool MeterSpecificationIsInRange(MeterEntry meterEntry)
        {
            // Only upper bounds are checked, so negative values pass. For example, with a maximum
            // of 8 slots, slot 7 is in range and slot 8 is not.
            return (meterEntry.MeterType < _maxTypes &&
                    meterEntry.MeterNum < _maxSlots &&
                    meterEntry.MeterLeg < _maxLegs);
        }

        public bool MeterSpecificationIsInRange(Int16 type, int slot, int leg)
        {
            return (type < _maxTypes &&
                    slot < _maxSlots &&
                    leg < _maxLegs);
        }

        /// <summary>
        /// Returns a factory creating the meter slot values object that matches
        /// the profile's SignalFormat.
        /// </summary>
        /// <returns>Factory for meter slot values.</returns>
        internal Func<MeterSlotValues> DeployAddin()
        {
            // The format is read once, when DeployAddin runs, so a factory already handed out
            // keeps its type if SignalFormat changes later. Each call of a returned factory builds
            // a new object.
            switch (SignalFormat)
            {
                case SignalFormat.Logarithmic:
                    return () => new LogarithmicSlotValues();

                case SignalFormat.Linear:
                    return () => new LinearSlotValues();

                // Any other format, such as NumberOfLitSegments, gets a plain MeterSlotValues.
                default:
                    return () => new MeterSlotValues();
            }
        }
    }
}
