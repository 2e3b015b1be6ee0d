using System.Linq;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IONet.Parameters;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_16_12.Annotations
{
    // The SB 16.12's annotations: its contract versions, the features of its parameter ids, and the
    // ranges of its gains and operating levels. The gains and levels are those of its bigger sibling,
    // the SB 32.24 (073's SB_32_24_ParameterRanges and Annotations), the one range of this family of
    // boxes that the tree gives.

    /// <summary>Declares every contract version of <see cref="ContractVersions.History"/>.</summary>
    public sealed class DeviceContractsAttribute : VersionsAttribute
    {
        public DeviceContractsAttribute()
            : base(ContractVersions.History.ToArray())
        {
        }
    }

    /// <summary>Marks a parameter id that the box has had since its first contract.</summary>
    public sealed class InitialVersionFeatureAttribute : VersionActionAttribute
    {
        public InitialVersionFeatureAttribute()
            : base(ContractVersions.VersionOnePointZero, VersionedAction.Add)
        {
        }
    }

    /// <summary>Mic gain: 2 to 46 dB, starting at 35 dB.</summary>
    public sealed class MicGainRangeAttribute : DecibelRangeAttribute
    {
        public override DecibelRange BuildRange() => new DecibelRange { LowerLimitDecibels = 2, UpperLimitDecibels = 46 };

        public override float? InitialValue => 35;
    }

    /// <summary>Line gain: -28 to +6 dB, starting at 0 dB.</summary>
    public sealed class LineGainRangeAttribute : DecibelRangeAttribute
    {
        public override DecibelRange BuildRange() => new DecibelRange { LowerLimitDecibels = -28, UpperLimitDecibels = 6 };

        public override float? InitialValue => 0;
    }

    /// <summary>The operating levels (dBu at full scale) the box offers; 24 by default.</summary>
    public sealed class OperatingLevelsAttribute : IntegerSetAttribute
    {
        public OperatingLevelsAttribute()
            : base(15, 18, 20, 22, 24)
        {
        }

        public override int? DefaultInt => 24;
    }
}
