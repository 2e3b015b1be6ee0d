/*
 * Value type for one general purpose I/O line: a number and a three-way state, serialized as
 * fields 1 and 2. Ordering, equality and hashing look at the number alone, so [3:Set] and
 * [3:NotSet] compare equal and share a hash code. This is what lets GpioCollection sort by number
 * and replace an entry with the same number. In the static Compare and the relational operators,
 * null sorts below every instance.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [ProtoContract]
    [DataContract]
    public class Gpio : IComparable
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly int m_number;

        [ProtoMember(2)]
        [DataMember]
        private readonly State m_status;

        public enum State
        {
            NotSet = 0,
            Set = 1,
            Unknown = 2,
        }

        public Gpio(int number, State status)
        {
            m_number = number;
            m_status = status;
        }

        /// <summary>
        /// Leaves number 0 and state NotSet, the enum's zero value.
        /// </summary>
        public Gpio() { } // required by ProtoBuf

        public int Number
        {
            get { return m_number; }
        }

        public State Status
        {
            get { return m_status; }
        }


        /// <summary>
        /// Orders by the difference of the numbers: 5 against 2 gives 3, so 5 sorts after 2, and
        /// the state is ignored. A non-null object of another type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            Gpio otherGpio = obj as Gpio;
            if (otherGpio == null)
            {
                throw new ArgumentException("Argument not of type Gpio", "obj");
            }

            if (ReferenceEquals(this, otherGpio)) return 0;

            return Number - otherGpio.Number;
        }

        public override int GetHashCode()
        {
            return m_number.GetHashCode();
        }

        public static int Compare(Gpio left, Gpio right)
        {
            if (ReferenceEquals(left, right)) return 0; // null == null
            if (ReferenceEquals(left, null)) return -1; // all others are bigger than null
            return left.CompareTo(right);
        }

        /// <summary>
        /// Null or another type gives false rather than throwing, because the as-cast filters both
        /// before CompareTo runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            Gpio other = obj as Gpio;
            if (ReferenceEquals(other, null)) return false;
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// A null argument reaches CompareTo(null), which returns 1, so the result is false.
        /// </summary>
        public bool Equals(Gpio other)
        {
            return Compare(this, other) == 0;
        }

        public static bool operator ==(Gpio left, Gpio right)
        {
            // The left operand is checked for null first so that Equals is never called on a null
            // reference.
            if (ReferenceEquals(left, null)) return ReferenceEquals(right, null); // null == null
            return left.Equals(right);
        }

        public static bool operator !=(Gpio left, Gpio right)
        {
            return !(left == right);
        }

        public static bool operator <(Gpio left, Gpio right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(Gpio left, Gpio right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(Gpio left, Gpio right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(Gpio left, Gpio right)
        {
            return Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            return "[" + m_number + ":" + m_status + "]";
        }
    }
    
}
