/*
 * Value type for one general purpose output line: a number and a state, serialized as fields 1 and
 * 2. As with Gpio, ordering, equality and hashing use the number alone, so [2:On] equals [2:Off]
 * and both hash alike. The state set is wider than the input one and covers steady levels, pulses
 * and two action-specific modes. Its zero value is Unknown.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoContract]
    public class Gpo : IComparable
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly int m_number;

        [ProtoMember(2)]
        [DataMember]
        private readonly State m_status;

        public enum State
        {
            /// <summary>
            /// Unknown is the zero value, so the serialization constructor leaves number 0 with
            /// state Unknown.
            /// </summary>
            Unknown = 0,
            On = 1,
            Off = 2,
            PulseOn = 3,
            PulseOff = 4,
            /// <summary>A cue output action's default GPO mode: the output is left as it is (196).</summary>
            GpoIdle = 5,
            /// <summary>A cue output action's GPO item before the action's settings have come (015).</summary>
            Unconfigured = 6,
        }
        
        // Default constructor used by serialization
        private Gpo()
        {
        } 
	
        public Gpo(int number, State status)
        {
            m_number = number;
            m_status = status;
        }

        public int Number
        {
            get { return m_number; }
        }

        public State Status
        {
            get { return m_status; }
        }

        #region IComparable Membersires

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            Gpo otherGpo = obj as Gpo;
            if (otherGpo == null)
            {
                throw new ArgumentException("Argument not of type Gpio", "obj");
            }

            if (ReferenceEquals(this, otherGpo)) return 0;

            return Number - otherGpo.Number;
        }

        #endregion

        public override int GetHashCode()
        {
            return m_number.GetHashCode();
        }

        /// <summary>
        /// Private here, so outside code orders Gpo values through CompareTo or the operators; in
        /// those, null sorts below any instance.
        /// </summary>
        private static int Compare(Gpo left, Gpo right)
        {
            if (ReferenceEquals(left, right)) return 0; // null == null
            if (ReferenceEquals(left, null)) return -1; // all others are bigger than null
            return left.CompareTo(right);
        }

        /// <summary>
        /// Null or another type gives false, because the as-cast filters both before CompareTo
        /// runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            Gpo other = obj as Gpo;
            if (ReferenceEquals(other, null)) return false;
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// A null argument leads to CompareTo(null), which returns 1, so the result is false.
        /// </summary>
        public bool Equals(Gpo other)
        {
            return Compare(this, other) == 0;
        }

        public static bool operator ==(Gpo left, Gpo right)
        {
            // The left operand is checked for null first, so Equals never runs on a null
            // reference.
            if (ReferenceEquals(left, null)) return ReferenceEquals(right, null); // null == null
            return left.Equals(right);
        }

        public static bool operator !=(Gpo left, Gpo right)
        {
            return !(left == right);
        }

        public static bool operator <(Gpo left, Gpo right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(Gpo left, Gpo right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(Gpo left, Gpo right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(Gpo left, Gpo right)
        {
            return Compare(left, right) >= 0;
        }

        public override string ToString()
        {
            // Produces text such as [2:PulseOn].
            return "[" + m_number + ":" + m_status + "]";
        }
    }

}
