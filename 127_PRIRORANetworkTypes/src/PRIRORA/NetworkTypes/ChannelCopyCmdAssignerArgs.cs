using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One channel copy to one path: the source path, the path copied to and the sections copied
    /// (196's copy path settings). ChannelCopyBatchCmdAssignerArgs copies to several paths.
    /// </summary>
    [DataContract, ProtoContract]
    public class ChannelCopyCmdAssignerArgs : ValueEventArgs
    {
        public ChannelCopyCmdAssignerArgs()
        {
        }

        public ChannelCopyCmdAssignerArgs(RegularityRegularValueEventArgs source,
            RegularityRegularValueEventArgs destination, ChannelCopyParamsValueEventArgs parameters)
        {
            Source = source;
            Destination = destination;
            Parameters = parameters;
        }

        [DataMember, ProtoMember(1)]
        public RegularityRegularValueEventArgs Source { get; private set; }

        [DataMember, ProtoMember(2)]
        public RegularityRegularValueEventArgs Destination { get; private set; }

        [DataMember, ProtoMember(3)]
        public ChannelCopyParamsValueEventArgs Parameters { get; private set; }
    }
}
