/*
 * Describes one matrix crosspoint as a matrix number, an input number, and an output given by its
 * regularity and regular number, and serialises all four under both serializers. Equality requires
 * every one of the four values to match, and the hash combines them in declaration order.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class MatrixCrosspointValueEventArgs : ValueEventArgs
    {
        public MatrixCrosspointValueEventArgs(int matrixNum, int inputNum, AssignerRegularity outputRegularity, int outputRegular)
        {
            MatrixNum = matrixNum;
            InputNum = inputNum;
            OutputRegularity = outputRegularity;
            OutputRegular = outputRegular;
        }
        public MatrixCrosspointValueEventArgs()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public int MatrixNum { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public int InputNum { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public AssignerRegularity OutputRegularity { get; private set; }

        [DataMember]
        [ProtoMember(4)]
        public int OutputRegular { get; private set; }

        public override bool Equals(object obj)
        {
            return (Equals(obj as MatrixCrosspointValueEventArgs));
        }

        protected bool Equals(MatrixCrosspointValueEventArgs other)
        {
            if (null == other)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // An exact runtime type match is required, so a subclass never equals this type.
            if (other.GetType() != GetType())
            {
                return false;
            }

            return MatrixNum == other.MatrixNum && 
                InputNum == other.InputNum &&
                OutputRegularity == other.OutputRegularity &&
                OutputRegular == other.OutputRegular;
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by 397 before XORing in the next field, so
            // swapping MatrixNum and InputNum usually changes the hash. The enum enters as its
            // underlying integer.
            return (((MatrixNum * 397) ^ InputNum) * 397 ^ (int)OutputRegularity) * 397 ^ OutputRegular;
        }
    }
}
