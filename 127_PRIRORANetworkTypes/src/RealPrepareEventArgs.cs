using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// The incoming real value will be mapped as needed where:<br/>
    /// 
    /// TravelMin is the minimum value that will be returned by <see cref="Tile.RealEvent"/> <br/><br/>
    /// 
    /// TravelMax is the maximum value that will be returned by <see cref="Tile.RealEvent"/><br/> <br/>
    /// 
    /// TravelInverted determines if the direction of travel of the incoming value is inverted. If <b>false</b>, <br/>
    /// the value will scale linearly (or quadratically, if <see cref="MappingScale"/> is <see cref="ScaleType.Quadratic"/>) <br/>
    /// between <see cref="ScaledMin"/> and <see cref="ScaledMax"/>. If <c>true</c>, <c>TravelMin</c> will map to <c>ScaledMax</c> <br/>
    /// and <c>TravelMax</c> will map to <c>ScaledMin</c>. If <see cref="MappingScale"/> is <see cref="ScaleType.Log2"/>, then it will take <br/>
    /// the log base 2 of the incoming value first. If inverted, it will still scale linearly between <c>ScaledMax</c> and <c>ScaledMin</c> (but <br/>
    /// with the original, inverted scaling of TravelMin/Max).
    /// 
    /// AccelerateAbove and AccelerateBelow allow for holding a nonlinear acceleration until the incoming value reaches a given <br/>
    /// value. So if given a travel of -10 to +10 and acceleration values of -5 and +5, incoming values above -5 or below +5 will <br/>
    /// result in  proportionally lower returned values. That is, a travelMax of 10 will actually only get to a scaledMax of 5 <br/> 
    /// (or scaledMin of -5 if going the other way). The only other option for acceleration is a log curve, so after you enter your range, <br/> 
    /// there will be a 3rd option to select a log curve. When doing a <c>TileTypeAssign</c>, you can select a log curve for values between <br/>
    /// the 2 AccelerateBelow values. A log curve is the same as AccelerateAbove = TravelMax/TravelMin, same asymptote, and slower inrease. <br/> 
    /// The log curve will kick in after, not before, the acceleration value. A log curve would be accomplished a <br/>
    /// <c>PrepareEventArgs</c> of (-10/0.9,10/0.9).
    /// 
    /// TravelInverted can now be used when INF_TRAV is checked off. The first point to be reached will be the maximum <br/> 
    /// with subsequent points traveling in the original direction.<br/>
    /// <list type="number">
    /// <item>Skip scaling if feature is in <see cref="TileType.NotSet"/>, just add the offset and return </item>
    /// <item>If this is a NotSet tile... fall through</item>
    /// <item>If <see cref="InfiniteRotation"/> is true and we are REAL_TYPE_ROTATE fall through</item>
    /// <item>Clip to travel</item>
    /// <item>Center around 0 by subtracting center from travel min/max</item>
    /// <item>if it has an acceleration value and hasn't passed accel value return</item>
    /// <item>If there is acceleration and the incoming value has passed the acceleration, scale above the acceleration value</item>
    /// </list>
    /// The multiplier will be applied to travel inverted, or using the incoming value as an increment on the current value.<br/><br/>
    /// 
    /// If TempTile = NONE, modify TravelMin/Max by <c>LastScaledValue</c> before scaling.<br/><br/>
    /// 
    /// The final scale will be offset by <c>LastScaledValue</c> only if TempTile != NONE
    /// 
    /// </summary>
    [DataContract, ProtoContract]
    [ProtoInclude(100, typeof(RestrictedRealPrepareEventArgs))]
    [ProtoInclude(101, typeof(DelayedValueRealPrepareEventArgs))]
    [ProtoInclude(102, typeof(SendScrollReceiveRealPrepareEventArgs))]
    public class RealPrepareEventArgs : PrepareEventArgs {
        /// <summary>
        /// Travel and scaled ranges both start at 0..0, so a caller must set them before scaling
        /// gives a useful result.
        /// </summary>
        public RealPrepareEventArgs() {
            TravelMin = 0.0;
            TravelMax = 0.0;
            // 1.0 leaves the incoming travel unchanged.
            TravelMultiplier = 1.0;
            MappingScale = ScaleType.Linear;
            // NaN means no acceleration threshold is set on that side.
            AccelerateBelow = Double.NaN;
            AccelerateAbove = Double.NaN;
            TravelInverted = false;
            ScaledMin = 0.0;
            ScaledMax = 0.0;
            InfiniteRotation = false;
            // 1.0 is the neutral skew.
            Skew = 1.0;
            // NaN turns off null-value suppression. A number cannot be used for this because any
            // number could be a real reading.
            NullValue = Double.NaN;
        }

        [DataMember, ProtoMember(1)]
        public double TravelMin { get; set; }

        [DataMember, ProtoMember(2)]
        public double TravelMax { get; set; }

        [DataMember, ProtoMember(3)]
        public bool TravelInverted { get; set; }

        [DataMember, ProtoMember(4)]
        public ScaleType MappingScale { get; set; }

        [DataMember, ProtoMember(5, IsRequired = true)]
        public double AccelerateBelow { get; set; }

        [DataMember, ProtoMember(6, IsRequired = true)]
        public double AccelerateAbove { get; set; }

        [DataMember, ProtoMember(7, IsRequired = true)]
        public double TravelMultiplier { get; set; }

        [DataMember, ProtoMember(8)]
        public double ScaledMin { get; set; }

        [DataMember, ProtoMember(9)]
        public double ScaledMax { get; set; }

        [DataMember, ProtoMember(10)]
        public bool InfiniteRotation { get; set; }

        [DataMember, ProtoMember(11)]
        public bool TopDownVerticalTravel { get; set; }

        /// <summary>
        /// Defaults to 1.0 in the constructor.
        /// </summary>
        [DataMember, ProtoMember(12, IsRequired = true)]
        public double Skew { get; set; }

        /// <summary>
        /// If set to a non-NaN number, the control will suspend reporting its value until it is not equal to this value
        /// </summary>
        [DataMember, ProtoMember(13, IsRequired = true)]
        public double NullValue { get; set; }

        /// <summary>
        /// Shows only the travel range and leaves out the scaling and acceleration settings.
        /// </summary>
        public override string ToString() {
            return base.ToString() + " Min=" + TravelMin.ToString() + " Max=" + TravelMax.ToString();
        }
    }

    /// <summary>
    /// Carries the full real-value settings. The IRequiresScrollInput marker is what sets it apart
    /// from its base type.
    /// </summary>
    [DataContract, ProtoContract]
    public class SendScrollReceiveRealPrepareEventArgs : RealPrepareEventArgs, IRequiresScrollInput {
        public SendScrollReceiveRealPrepareEventArgs() {
        }
    }

    /// <summary>
    /// Limits the control to a given set of values. An empty set is the starting state, not null.
    /// </summary>
    [DataContract, ProtoContract]
    public class RestrictedRealPrepareEventArgs : RealPrepareEventArgs {
        public RestrictedRealPrepareEventArgs() {
            ValidValues = new System.Collections.Generic.HashSet<double>();
        }

        /// <summary>
        /// A HashSet drops duplicates. Matching uses exact double equality, so 0.1 and a computed
        /// 0.1000000001 count as different.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public System.Collections.Generic.HashSet<double> ValidValues { get; set; }
    }
}
