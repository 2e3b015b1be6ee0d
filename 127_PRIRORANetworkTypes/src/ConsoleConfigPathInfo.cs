/*
 * Describes one console configuration path by its name, format and bus feed point, as serializable
 * data whose properties are set only through the three-argument constructor or by a serializer.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    [DataContract]
    public class ConsoleConfigPathInfo
    {
        public ConsoleConfigPathInfo(string name, FormatId fId, BusFeedPoint feedPoint)
        {
            Name = name;
            FormatInfo = fId;
            FeedPoint = feedPoint;
        }

        public ConsoleConfigPathInfo()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public string Name { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public FormatId FormatInfo { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public BusFeedPoint FeedPoint { get; private set; }

        /// <summary>
        /// Joins the three parts with single spaces; a null part shows as empty text.
        /// </summary>
        public override string ToString()
        {
            return Name + " " + FormatInfo + " " + FeedPoint;
        }
    }
}
