/*
 * Immutable key pairing a control message with an index. Two instances are equal when both parts
 * match, which makes the type usable as a dictionary or hash-set key.
 */
using System;

namespace PRIRORA.DawControl
{
    public class ControlMessageAndIndex : IEquatable<ControlMessageAndIndex>
    {
        private readonly DawControlMessage messageType;
        private readonly int index;


        public ControlMessageAndIndex(DawControlMessage message, int index)
        {
            this.messageType = message;
            this.index = index;
        }


        public DawControlMessage MessageType => messageType;

        public int Index => index;

        public bool Equals(ControlMessageAndIndex other)
        {
            if (other == null)
                return false;
            return ReferenceEquals(this, other) || 
                   (MessageType == other.MessageType && Index == other.Index);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return ReferenceEquals(this, obj) || 
                   (obj.GetType() == this.GetType() && Equals((ControlMessageAndIndex)obj));
        }


        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 spreads the message value before the index is XORed in. For
                // example, message 2 and index 5 give 794 ^ 5 = 799.
                return ((int)MessageType * 397) ^ Index;
            }
        }
    }
}
