/*
 * Describes one routed input leg of an exported path. Identity, routing point, path name and leg
 * number are fixed at construction, while DeviceName and PatchInfo remain publicly settable and
 * stay null until assigned.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class InputRouteInfo
    {
        public InputRouteInfo(RegularAndRegularity regInfo, RoutingAssignerArgs.RoutingPoint routingPoint,
                              string inputPathName, int formatLeg)
        {
            InputRegularRegularity = regInfo;
            InputRoutingPoint = routingPoint;
            InputPathName = inputPathName;
            LegNumber = formatLeg;
        }

        [ProtoMember(1)]
        [DataMember]
        public RegularAndRegularity InputRegularRegularity { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public string InputPathName { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public RoutingAssignerArgs.RoutingPoint InputRoutingPoint { get; private set; }

        [DataMember]
        [ProtoMember(4)]
        public string DeviceName { get; set; }

        [ProtoMember(5), DataMember]
        public string PatchInfo { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public int LegNumber { get; private set; }

        /// <summary>
        /// Quotes each field and joins them with underscores inside brackets; an unset DeviceName
        /// or PatchInfo appears as empty quotes.
        /// </summary>
        public override string ToString()
        {
            return string.Format("['{0}'_'{1}'_'{2}'_'{3}'_'{4}']", InputRegularRegularity, InputRoutingPoint,
                                 DeviceName,
                                 PatchInfo, LegNumber);
        }
    }
}
