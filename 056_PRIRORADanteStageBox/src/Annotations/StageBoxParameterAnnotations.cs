using System;
using System.Linq;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IONet.Parameters;
using PRIRORA.WelveZo;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// The operating levels the stage box offers, in dBu; 24 by default (the levels of the vendor's
    /// other stage boxes, 073 and 074).
    /// </summary>
    public sealed class OperatingLevelsAttribute : IntegerSetAttribute
    {
        public OperatingLevelsAttribute()
            : base(15, 18, 20, 22, 24)
        {
        }

        public override int? DefaultInt => 24;
    }

    /// <summary>
    /// The mic gain range, -15 to +72 dB (AnalogueInputParameterId.MicGain).
    /// </summary>
    public class MicGainRangeAttribute : DecibelRangeAttribute
    {
        public const float MinimumDecibels = -15, MaximumDecibels = 72;

        public override DecibelRange BuildRange()
        {
            return new DecibelRange { LowerLimitDecibels = MinimumDecibels, UpperLimitDecibels = MaximumDecibels };
        }
    }

    /// <summary>
    /// The mic gain compensation point ranges over the mic gain range.
    /// </summary>
    public sealed class MicGainCompensationRangeAttribute : MicGainRangeAttribute
    {
    }

    /// <summary>
    /// The line gain range, -15 to +96 dB (AnalogueInputParameterId.LineGain).
    /// </summary>
    public sealed class LineGainRangeAttribute : DecibelRangeAttribute
    {
        public const float MinimumDecibels = -15, MaximumDecibels = 96;

        public override DecibelRange BuildRange()
        {
            return new DecibelRange { LowerLimitDecibels = MinimumDecibels, UpperLimitDecibels = MaximumDecibels };
        }
    }

    /// <summary>
    /// The range of a compensating trim, ±100 dB (as the SB 32.24's, 073).
    /// </summary>
    public sealed class GainCompensatingTrimRangeAttribute : DecibelRangeAttribute
    {
        public const float Min = -100, Max = 100;

        public override DecibelRange BuildRange()
        {
            return new DecibelRange { LowerLimitDecibels = Min, UpperLimitDecibels = Max };
        }
    }

    /// <summary>
    /// The mic pad takes the gain down by 10 dB (AnalogueInputParameterId.PadAmount reads 0 or -10 dB),
    /// so the set holds the magnitude 10, which is also the default.
    /// </summary>
    public sealed class MicGainPadAmountAttribute : IntegerSetAttribute
    {
        public const float PadAmountDecibels = -10;

        public MicGainPadAmountAttribute()
            : base((int)Math.Abs(PadAmountDecibels))
        {
        }

        public override int? DefaultInt => Ints.FirstOrDefault();
    }

    /// <summary>
    /// Links a gain compensation reset parameter id to the gain it compensates and the compensation
    /// point it resets; the point goes back to where it was when the stage box sent 0 dBu with the
    /// gain at <see cref="GainBeforeCompensation"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GainCompensationResetterAttribute : Attribute, ISpecifiesGainCompensationConfiguration<AnalogueInputParameterId>
    {
        public GainCompensationResetterAttribute(AnalogueInputParameterId compensatedGainParameterId, AnalogueInputParameterId compensationPointParameterId, float gainBeforeCompensation)
        {
            CompensatedGainParameterId = compensatedGainParameterId;
            CompensationPointParameterId = compensationPointParameterId;
            GainBeforeCompensation = gainBeforeCompensation;
        }

        public AnalogueInputParameterId CompensatedGainParameterId { get; }

        public AnalogueInputParameterId CompensationPointParameterId { get; }

        public float GainBeforeCompensation { get; }
    }

    /// <summary>
    /// Marks an analogue input parameter id whose parameter cannot be changed while the input is in
    /// audition mode (see <see cref="ProvidesAuditionModeStateAttribute"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyDuringAuditionAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks an analogue input parameter id whose parameter cannot be changed while the auto pad is
    /// engaged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyWhileAutoPadEngagedAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks the analogue input parameter id whose parameter gives the input's audition mode state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ProvidesAuditionModeStateAttribute : Attribute
    {
    }
}
