/*
 * Identifies a matrix input by a regularity, a regular number and an input number. It offers a log
 * form and a display form as text, with value equality over all three fields.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class MatrixInputValueEventArgs : ValueEventArgs
    {
        public MatrixInputValueEventArgs()
        {
            // Defaults to NotSet regularity and zero for both numbers.
            Regularity = AssignerRegularity.NotSet;
            Regular = 0;
            InputNumber = 0;
        }

        public MatrixInputValueEventArgs(AssignerRegularity regularity, int regular, int inputNumber)
        {
            Regularity = regularity;
            Regular = regular;
            InputNumber = inputNumber;
        }

        /// <summary>
        /// Regularity has both DataMember and ProtoMember, so it is sent under either serializer.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public AssignerRegularity Regularity { get; private set; }

        /// <summary>
        /// Protobuf tags do not follow declaration order: Regular is tag 1, InputNumber is 2 and
        /// Regularity is 3. These numbers must stay fixed for peers to keep reading each other's
        /// messages.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int Regular { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public int InputNumber { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " " + Regularity.ToString() + " " + Regular.ToString() + " " +
                   InputNumber.ToString();
        }

        public override string ToDisplayString()
        {
            // The input number is zero-padded to three digits, so 7 shows as 007; the regularity
            // text comes from AssignerRegularityHelper.Label.
            return String.Format("{0} {1} input {2:000}", AssignerRegularityHelper.Label(Regularity), Regular, InputNumber);
        }
        
        public bool Equals(MatrixInputValueEventArgs other)
        {
            if (null == other)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (other.GetType() != GetType())
                return false;

            return Regularity == other.Regularity && Regular == other.Regular && InputNumber == other.InputNumber;
        }

        public override bool Equals(object obj)
        {
            return (Equals(obj as MatrixInputValueEventArgs));
        }

        public override int GetHashCode()
        {
            // Plain XOR ignores which field a number came from: Regular 3 with InputNumber 5 and
            // Regular 5 with InputNumber 3 both contribute 3 ^ 5 = 6. Convert.ToInt32 turns the
            // enum into its underlying integer.
            return Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ InputNumber;
        }
    }
}
