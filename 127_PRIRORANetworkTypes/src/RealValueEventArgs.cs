/*
 * Carries a double as an event value, optionally tagged with a surface id, with exact-type value
 * equality and a two-decimal display form. Three subclasses are registered with protobuf under
 * tags 100 to 102, so the wire form keeps the concrete type.
 */
using ProtoBuf;
using PRIRORA.UtilsLib;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {

    [DataContract, ProtoContract]
    [ProtoInclude(100, typeof(DisplayRealValueEventArgs))]
    [ProtoInclude(101, typeof(InputRealValueEventArgs))]
    [ProtoInclude(102, typeof(CustomStringRealValueEventArgs))]
    public class RealValueEventArgs : ValueEventArgs {
        [DataMember, ProtoMember(1)]
        public readonly double RealValue;

        /// <summary> Serialization constructor (empty) </summary>
        public RealValueEventArgs() {
        }

        public RealValueEventArgs(double realValue) {
            // Only this constructor checks for NaN; the empty serialization constructor leaves
            // RealValue at 0.
            PriroraAssert.Assert(!double.IsNaN(realValue), "realValue should always be a valid number (or infinity)");
            RealValue = realValue;
        }

        public RealValueEventArgs(double realValue, short surfaceId)
            : this(realValue) {
            SurfaceId = surfaceId;
        }

        public int RealValueAsInt {
            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even one: 2.5
            // gives 2 and 3.5 gives 4. Values outside the int range, infinities included, throw
            // OverflowException.
            get { return Convert.ToInt32(RealValue); }
        }

        public override string ToString() {
            return base.ToString() + " " + RealValue.ToString();
        }

        public override string ToDisplayString() {
            // A fresh NumberFormatInfo uses invariant separators, so 3.14159 shows as "3.14"
            // whatever the current culture. Infinities show as the symbols set here.
            var nfi = new NumberFormatInfo { NegativeInfinitySymbol = "-∞", PositiveInfinitySymbol = "∞" };
            return RealValue.ToString("F2", nfi);
        }

        public bool Equals(RealValueEventArgs other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            // Exact type match, so a subclass such as DisplayRealValueEventArgs never equals a
            // plain instance with the same number.
            if (other.GetType() != GetType()) {
                return false;
            }

            // double.Equals treats NaN as equal to NaN, unlike ==.
            return RealValue.Equals(other.RealValue);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(this, obj)) {
                return true;
            }

            return Equals(obj as RealValueEventArgs);
        }

        public override int GetHashCode() {
            return RealValue.GetHashCode();
        }
    }
}
