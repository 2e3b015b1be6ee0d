/*
 * Wraps a list of console path descriptions as serializable event data, so a whole set of paths
 * travels in one message.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class ConsoleConfigPathInfoListEventArgs : ValueEventArgs
    {
        public ConsoleConfigPathInfoListEventArgs(List<ConsoleConfigPathInfo> paths)
        {
            PathConfigList = paths;
        }

        /// <summary>
        /// Gives an empty list, not null, when built without arguments.
        /// </summary>
        public ConsoleConfigPathInfoListEventArgs()
        {
            PathConfigList = new List<ConsoleConfigPathInfo>();
        }

        [DataMember]
        [ProtoMember(1)]
        public List<ConsoleConfigPathInfo> PathConfigList { get; private set; }
    }
}
