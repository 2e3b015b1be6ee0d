/*
 * Carries an ordered list of HID key commands as a value event that both DataContractSerializer
 * and protobuf-net can serialise. Construction and deserialisation both leave a list in place.
 * Equals and GetHashCode walk that list in order, so two instances holding the same commands in a
 * different order compare unequal and usually hash differently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class KeyCommandValueEventArgs : ValueEventArgs
    {
        public KeyCommandValueEventArgs()
        {
            // Starts with an empty list so that Equals and ToDisplayString can read Count and
            // enumerate it without a null check.
            HidKeyCommandArrayValue = new List<HidKeyCommand>();
        }

        public KeyCommandValueEventArgs(List<HidKeyCommand> hidKeyCommandArrayValue)
        {
            // Stores the caller's list itself, not a copy, so later changes to that list show
            // through this object.
            HidKeyCommandArrayValue = hidKeyCommandArrayValue;
        }

        public KeyCommandValueEventArgs(KeyCommandValueEventArgs e)
        {
            // Copies only the reference, so both instances share one list.
            HidKeyCommandArrayValue = e.HidKeyCommandArrayValue;
        }

        [DataMember]
        [ProtoMember(1)]
        public List<HidKeyCommand> HidKeyCommandArrayValue { get; private set; }

        [OnDeserialized]
        private void OnDeserialised(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so an absent list would stay null;
            // this puts an empty one back after deserialisation.
            if (HidKeyCommandArrayValue == null)
                HidKeyCommandArrayValue = new List<HidKeyCommand>();
        }

        public override bool Equals(object obj)
        {
            return (Equals(obj as KeyCommandValueEventArgs));
        }


        protected bool Equals(KeyCommandValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // An exact runtime type match is required, so a subclass instance never equals a base
            // instance even when the commands match.
            if (other.GetType() != GetType())
            {
                return false;
            }

            if (other.HidKeyCommandArrayValue.Count != HidKeyCommandArrayValue.Count)
            {
                return false;
            }

            // The counts already match here, so comparing index by index covers both lists; each
            // pair uses object.Equals, which defers to HidKeyCommand's own equality.
            for (int index = 0; index < HidKeyCommandArrayValue.Count; index++)
            {
                if (!object.Equals(HidKeyCommandArrayValue[index], other.HidKeyCommandArrayValue[index]))
                {
                    return false;
                }
            }

            return true;
        }


        public override string ToString()
        {
            return (base.ToString() + " " + (HidKeyCommandArrayValue?.ToString()));
        }

        public override string ToDisplayString()
        {
            var builder = new System.Text.StringBuilder();
            foreach (var command in HidKeyCommandArrayValue)
            {
                // Every command is followed by one space, so the result ends in a space, and an
                // empty list gives an empty string.
                builder.Append(command).Append(" ");
            }
            return builder.ToString();
        }

        public override int GetHashCode()
        {
            int result = 0;

            if (HidKeyCommandArrayValue != null)
            {
                // ensure that hashcode is order-dependent by multiplying by a large prime number before XORing
                foreach (var command in HidKeyCommandArrayValue)
                {
                    // Example: command hash codes 1 then 2 give (0*397 ^ 1)*397 ^ 2 = 399, while 2
                    // then 1 give 795; an empty or null list gives 0.
                    result = result * 397 ^ command.GetHashCode();
                }
            }

            return result;
        }
    }
}
