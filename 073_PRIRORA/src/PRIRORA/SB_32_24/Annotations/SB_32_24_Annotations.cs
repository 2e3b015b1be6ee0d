/*
 * Defines the attributes that annotate the device's parameter-id enums with decibel ranges,
 * allowed integer sets, initial values and the contract version in which a member is added. Range
 * attributes fill a new DecibelRange from the constants in LineGain and MicGain, or from fixed
 * bounds. Integer-set attributes hand a fixed array to their base. Version attributes pair a
 * version from ContractVersions with VersionedAction.Add. GainCompensationResetterAttribute only
 * stores two parameter ids and a null offset, and exposes them through two interfaces.
 */
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using System;
using System.Linq;

namespace PRIRORA.SB_32_24.Annotations
{
    /// <summary>
    /// Passes every version in ContractVersions.History, copied with ToArray, so the base receives
    /// 1.0, 2.0 and 3.0 in that order.
    /// </summary>
    public sealed class DeviceContractsAttribute : VersionsAttribute
    {
        public DeviceContractsAttribute()
        : base(ContractVersions.History.ToArray())
        {
        }
    }

    public class LineGainRangeAttribute : DecibelRangeAttribute
    {
        public LineGainRangeAttribute()
        {
        }

        /// <summary>
        /// Builds a new range on each call, from -28 dB up to +6 dB, using LineGain's constants.
        /// </summary>
        public override DecibelRange BuildRange()
        {
            return new DecibelRange
            {
                LowerLimitDecibels = LineGain.MinimumDecibels,
                UpperLimitDecibels = LineGain.MaximumDecibels
            };
        }
        /// <summary>
        /// Line gain starts at 0 dB, which lies inside the range above.
        /// </summary>
        public override Single? InitialValue => LineGain.InitialValueDecibels;
    }

    public class MicGainRangeAttribute : DecibelRangeAttribute
    {
        public MicGainRangeAttribute()
        {
        }

        /// <summary>
        /// Builds a new range from 2 dB to 46 dB on each call.
        /// </summary>
        public override DecibelRange BuildRange()
        {
            return new DecibelRange
            {
                LowerLimitDecibels = MicGain.MinimumDecibels,
                UpperLimitDecibels = MicGain.MaximumDecibels
            };
        }
 
        /// <summary>
        /// Mic gain starts at 35 dB.
        /// </summary>
        public override Single? InitialValue => MicGain.InitialValueDecibels;
    }

    /// <summary>
    /// Keeps the mic gain range from its base and changes only the starting value.
    /// </summary>
    public class MicGainCompensationRangeAttribute : MicGainRangeAttribute
    {
        public MicGainCompensationRangeAttribute()
        {
        }

        public override Single? InitialValue
        {
            get
            {
                var baseInitialValue = base.InitialValue;
                // PadAmountDecibels is -30, so the offset is -(-30)/3 = 10 dB.
                var offset = -MicGain.PadAmountDecibels / 3;
                // Uses nullable arithmetic: a base of 35 minus an offset of 10 gives a starting
                // compensation point of 25 dB, and a null base would give null.
                return baseInitialValue - offset;
            }
        }
    }

    public class GainCompensatingTrimRangeAttribute : DecibelRangeAttribute
    {
        /// <summary>
        /// Trim values have fixed bounds of ±100 dB, which do not depend on the gain constants.
        /// </summary>
        public const Single Min = -100,
                            Max = 100;

        public GainCompensatingTrimRangeAttribute()
        {
        }

        public override DecibelRange BuildRange()
        {
            return new DecibelRange
            {
                LowerLimitDecibels = Min,
                UpperLimitDecibels = Max
            };
        }
    }

    public sealed class OperatingLevelsAttribute : IntegerSetAttribute
    {
        public OperatingLevelsAttribute()
        : base(s_levels)
        {
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the shared array that the base was built from.
        /// </summary>
        public static Int32[] Levels
        {
            get { return s_levels.Clone() as Int32[]; }
        }

        /// <summary>
        /// 24 is the last and highest of the allowed levels.
        /// </summary>
        public override Int32? DefaultInt => 24;

        /// <summary>
        /// Holds the same five levels as OperatingLevels in the ranges file, but in a separate
        /// array, so a change to one does not reach the other.
        /// </summary>
        private static readonly Int32[] s_levels = new[] { 15, 18, 20, 22, 24 };
    }

    public sealed class MicGainPadAmountAttribute : IntegerSetAttribute
    {
        /// <summary>
        /// The set holds a single value, the size of the pad: |-30| = 30.
        /// </summary>
        public MicGainPadAmountAttribute()
        : base(new[] { (Int32) Math.Abs(MicGain.PadAmountDecibels) })
        {
        }

        /// <summary>
        /// Defaults to the first and only value, 30.
        /// </summary>
        public override Int32? DefaultInt => Ints.FirstOrDefault();
    }

    public sealed class VersionThreePointZeroStageBoxFeatureAttribute : VersionActionAttribute
    {
        /// <summary>
        /// Because the constructor is internal, only code in this assembly can apply the attribute.
        /// </summary>
        internal VersionThreePointZeroStageBoxFeatureAttribute()
        : base(ContractVersions.VersionThreePointZero, VersionedAction.Add)
        {
        }
    }

    public sealed class VersionTwoPointZeroFeatureAttribute : VersionActionAttribute
    {
        public VersionTwoPointZeroFeatureAttribute()
        : base(ContractVersions.VersionTwoPointZero, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    /// Names the gain parameter and its compensation-point parameter, plus a null offset. All three
    /// are fixed at construction and are only read back afterwards.
    /// </summary>
    public sealed class GainCompensationResetterAttribute : Attribute, ISpecifiesGainCompensationConfiguration<AnalogueInputParameterId>, ISpecifiesGainCompensationNullOffset
    {
        private readonly AnalogueInputParameterId m_compensatedGainParameterId,
                                                  m_compensationPointParameterId;
        private readonly Single m_defaultNullOffset;

        /// <summary>
        /// defaultNullOffset is 0 when it is left out.
        /// </summary>
        public GainCompensationResetterAttribute(AnalogueInputParameterId compensatedGainParameterId, AnalogueInputParameterId compensationPointParameterId, Single defaultNullOffset = 0)
        {
            m_compensatedGainParameterId = compensatedGainParameterId;
            m_compensationPointParameterId = compensationPointParameterId;
            m_defaultNullOffset = defaultNullOffset;
        }

        public AnalogueInputParameterId CompensatedGainParameterId => m_compensatedGainParameterId;
        public AnalogueInputParameterId CompensationPointParameterId => m_compensationPointParameterId;
        public Single DefaultNullOffset => m_defaultNullOffset;
    }

    public sealed class InitialVersionFeatureAttribute : VersionActionAttribute
    {
        public InitialVersionFeatureAttribute()
        : base(ContractVersions.VersionOnePointZero, VersionedAction.Add)
        {
        }
    }
}
