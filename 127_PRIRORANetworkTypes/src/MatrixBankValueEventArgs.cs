/*
 * Carries three integers, a matrix number, a starting input number and a starting layer index, as
 * an immutable value event. Equality compares all three, and the hash mixes them in declaration
 * order.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class MatrixBankValueEventArgs : ValueEventArgs
    {
        public MatrixBankValueEventArgs(int matrixNum, int startInputNum, int startLayerIndex)
        {
            MatrixNum = matrixNum;
            StartInputNum = startInputNum;
            StartLayerIndex = startLayerIndex;
        }
        public MatrixBankValueEventArgs()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public int MatrixNum { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public int StartInputNum { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public int StartLayerIndex { get; private set; }

        public override bool Equals(object obj)
        {
            return (Equals(obj as MatrixBankValueEventArgs));
        }

        public bool Equals(MatrixBankValueEventArgs other)
        {
            if (null == other)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact runtime type match is required, so a derived instance never equals this
            // one.
            if (other.GetType() != GetType())
                return false;

            return (MatrixNum == other.MatrixNum) && (StartInputNum == other.StartInputNum) && (StartLayerIndex == other.StartLayerIndex);
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR. Example: 1, 2, 3 gives 397 ^ 2 = 399, then
            // 399 * 397 = 158403, then 158403 ^ 3 = 158400.
            return (MatrixNum * 397 ^ StartInputNum) * 397 ^ StartLayerIndex;
        }
    }
}
