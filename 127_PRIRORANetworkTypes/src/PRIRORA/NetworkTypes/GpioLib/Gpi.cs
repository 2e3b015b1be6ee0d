using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>
    /// Activity of one input line as seen by its receiver: its number and new state. Ordering uses
    /// the number only, as for <see cref="Gpo"/>.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class Gpi : IComparable
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly int m_number;

        [DataMember]
        [ProtoMember(2)]
        private readonly State m_status;

        public enum State
        {
            /// <summary>protobuf-net sends the number, so don't renumber.</summary>
            Unknown = 0,
            On = 1,
            Off = 2,
            /// <summary>
            /// A cue input action's GPI mode: the GPI's status is only reported, and the GPIO
            /// router is not changed (196).
            /// </summary>
            Status = 3,
            /// <summary>A cue input action's GPI item before the action's settings have come (015).</summary>
            Unconfigured = 4,
        }

        // Default constructor used by serialization
        private Gpi()
        {
        }

        public Gpi(int number, State status)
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

        /// <summary>Orders by number. Null sorts below any instance; a non-Gpi argument throws.</summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            Gpi other = obj as Gpi;
            if (other == null)
            {
                throw new ArgumentException("Argument not of type Gpi", "obj");
            }

            return Number - other.Number;
        }

        public override string ToString()
        {
            return "[" + m_number + ":" + m_status + "]";
        }
    }
}
