/*
 * Holds loudness meter display settings as a serialisable event payload, and converts the scale
 * maximum between its enum and an integer. The two extension methods map Plus9 to 9 and fall back
 * to Plus18 and 18 for everything else, so an unrecognised value settles on 18 after a round trip.
 * The settings class builds unit labels from the description of UnitsStyle and compares all eight
 * properties for equality.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    public static class LoudnessMeterSettingsExtensions
    {
        public static int ToInt(this LoudnessMeterScaleMax maxEnum)
        {
            // Only Plus9 maps to 9; Plus18 and any other enum value, including an undefined cast,
            // map to 18.
            switch (maxEnum)
            {
                case LoudnessMeterScaleMax.Plus9:
                    return 9;
                case LoudnessMeterScaleMax.Plus18:
                default:
                    return 18;
            }
        }

        public static LoudnessMeterScaleMax ToLoudnessMeterScaleMax(this int intValue)
        {
            // Only 9 maps to Plus9; 18 and every other integer, such as 12 or 0, map to Plus18,
            // which ToInt then turns into 18.
            switch (intValue)
            {
                case 9:
                    return LoudnessMeterScaleMax.Plus9;
                case 18:
                default:
                    return LoudnessMeterScaleMax.Plus18;
            }
        }
    }

    [DataContract]
    [ProtoContract]
    public sealed class LoudnessMeterSettingsValueEventArgs : ValueEventArgs
    {
        #region Properties
        [ProtoMember(1)]
        [DataMember]
        public LoudnessDisplayMode DisplayMode { get; set; }
        [ProtoMember(2)]
        [DataMember]
        public LoudnessUnitsStyle UnitsStyle { get; set; }
        [DataMember]
        [ProtoMember(3)]
        public double AbsoluteTarget { get; set; }
        [ProtoMember(4)]
        [DataMember]
        public double RelativeTargetVariance { get; set; }
        [DataMember]
        [ProtoMember(5)]
        public int ScaleMinRelativeToTarget { get; set; }
        [ProtoMember(6)]
        [DataMember]
        public int ScaleMaxRelativeToTarget { get; set; }
        [ProtoMember(7)]
        [DataMember]
        public double LiRelativeThreshold { get; set; }
        [ProtoMember(8)]
        [DataMember]
        public double LraRelativeThreshold { get; set; }
        #endregion Properties

        #region Enum Conversions
        public string GetLoudnessUnitsLabel()
        {
            // Adds the FS suffix only in Standard display mode; the range label below never adds
            // it.
            return "L" + UnitsStyle.ToDescription() + (DisplayMode == LoudnessDisplayMode.Standard ? "FS" : "");
        }

        public string GetLoudnessRangeUnitsLabel()
        {
            return "L" + UnitsStyle.ToDescription();
        }
        #endregion Enum Conversions

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The class is sealed, so the is check accepts exactly this type.
            return obj is LoudnessMeterSettingsValueEventArgs && Equals((LoudnessMeterSettingsValueEventArgs)obj);
        }

        private bool Equals(LoudnessMeterSettingsValueEventArgs other)
        {
            // The doubles are compared with Equals rather than ==, so NaN matches NaN here.
            return UnitsStyle == other.UnitsStyle
                   && AbsoluteTarget.Equals(other.AbsoluteTarget)
                   && RelativeTargetVariance.Equals(other.RelativeTargetVariance)
                   && ScaleMinRelativeToTarget == other.ScaleMinRelativeToTarget
                   && ScaleMaxRelativeToTarget == other.ScaleMaxRelativeToTarget
                   && DisplayMode == other.DisplayMode
                   && LiRelativeThreshold.Equals(other.LiRelativeThreshold)
                   && LraRelativeThreshold.Equals(other.LraRelativeThreshold);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same multiply-by-397 fold as the other payloads over the same eight
                // properties that Equals compares, so equal settings always hash equally.
                var hashCode = (int)UnitsStyle;
                hashCode = (hashCode * 397) ^ AbsoluteTarget.GetHashCode();
                hashCode = (hashCode * 397) ^ RelativeTargetVariance.GetHashCode();
                hashCode = (hashCode * 397) ^ ScaleMinRelativeToTarget;
                hashCode = (hashCode * 397) ^ ScaleMaxRelativeToTarget;
                hashCode = (hashCode * 397) ^ (int)DisplayMode;
                hashCode = (hashCode * 397) ^ LiRelativeThreshold.GetHashCode();
                hashCode = (hashCode * 397) ^ LraRelativeThreshold.GetHashCode();
                return hashCode;
            }
        }
    }
}
