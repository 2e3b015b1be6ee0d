/*
 * Abstract base for a remote machine's name, address, component type, status, group and available
 * commands. Two concrete subtypes are registered with both serializers, so lists of the base type
 * keep each element's real type.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    [DataContract]
    [KnownType(typeof (RemoteClientData))]
    [KnownType(typeof (RemoteServerData))]
    [ProtoInclude(100, typeof (RemoteClientData))]
    [ProtoInclude(101, typeof (RemoteServerData))]
    public abstract class RemoteMachineData
    {
        // Repeats are initialized here.  If you think of adding
        // one outside the default ctor you'll need to add here too.
        protected RemoteMachineData()
        {
            Commands = new List<RemoteMachineCommandData>();
        }

        [DataMember]
        [ProtoMember(1)]
        public string Name { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string IpAddress { get; set; }

        [ProtoMember(3)]
        [DataMember]
        public string NetworkComponentType { get; set; }

        [ProtoMember(4)]
        [DataMember]
        public string Statusinfo { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public string NetworkGroup { get; set; }

        [ProtoMember(6)]
        [DataMember]
        public List<RemoteMachineCommandData> Commands { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Gathers command names, each padded with spaces; Commands must be non-null at this
            // point.
            foreach (RemoteMachineCommandData cmd in Commands)
                sb.Append(" " + cmd.Name + " ");

            // For commands a and b the output ends with cmds[ a  b ].
            return string.Format("Name:\"{0}\" IP:[{1}] Component:[{2}] Status:\"{3}\" cmds[{4}]", Name,
                                 IpAddress, NetworkComponentType, Statusinfo, sb);
        }
    }
}
