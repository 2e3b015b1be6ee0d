using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A time of day sent between processes: the audio server's system time ("MasterSystemTime", 207's system time
    /// manager) that the front panel's time synchroniser (088) sets its clock to (also needs its KnownType/ProtoInclude
    /// line on ValueEventArgs).
    /// </summary>
    [DataContract, ProtoContract]
    public class DateTimeEventArgs : ValueEventArgs
    {
        public DateTimeEventArgs() { }

        public DateTimeEventArgs(DateTime currentTime)
        {
            CurrentTime = currentTime;
        }

        /// <summary>The sender's local time.</summary>
        [DataMember, ProtoMember(1)]
        public DateTime CurrentTime { get; private set; }

        public override string ToDisplayString()
        {
            return CurrentTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
