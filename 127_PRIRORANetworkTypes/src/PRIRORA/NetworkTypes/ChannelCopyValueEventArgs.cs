using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The processing sections a channel copy copies (the graphics assigner's path copy, 092).</summary>
    [DataContract, ProtoContract]
    public class ChannelCopyParamsValueEventArgs : ValueEventArgs
    {
        public ChannelCopyParamsValueEventArgs()
        {
        }

        public ChannelCopyParamsValueEventArgs(List<AutoSection> autoSections)
        {
            AutoSections = autoSections;
        }

        [DataMember, ProtoMember(1)]
        public List<AutoSection> AutoSections { get; private set; }
    }

    /// <summary>One channel copy: the source path, the paths copied to and the sections copied (092).</summary>
    [DataContract, ProtoContract]
    public class ChannelCopyBatchCmdAssignerArgs : ValueEventArgs
    {
        public ChannelCopyBatchCmdAssignerArgs()
        {
        }

        public ChannelCopyBatchCmdAssignerArgs(RegularityRegularValueEventArgs source,
            List<RegularityRegularValueEventArgs> destinations, ChannelCopyParamsValueEventArgs parameters)
        {
            Source = source;
            Destinations = destinations;
            Parameters = parameters;
        }

        [DataMember, ProtoMember(1)]
        public RegularityRegularValueEventArgs Source { get; private set; }

        [DataMember, ProtoMember(2)]
        public List<RegularityRegularValueEventArgs> Destinations { get; private set; }

        [DataMember, ProtoMember(3)]
        public ChannelCopyParamsValueEventArgs Parameters { get; private set; }
    }

    /// <summary>
    /// One bus feed copy: the feed of a bus from the source path copied to the destination path (the graphics
    /// assigner's path copy, 092).
    /// </summary>
    [DataContract, ProtoContract]
    public class BusFeedCopyCmdValueEventArgs : ValueEventArgs
    {
        public BusFeedCopyCmdValueEventArgs()
        {
        }

        public BusFeedCopyCmdValueEventArgs(AssignerRegularity busRegularity, AssignerRegularity sourceRegularity, int sourceRegular,
            AssignerRegularity destinationRegularity, int destinationRegular)
        {
            BusRegularity = busRegularity;
            SourceRegularity = sourceRegularity;
            SourceRegular = sourceRegular;
            DestinationRegularity = destinationRegularity;
            DestinationRegular = destinationRegular;
        }

        [DataMember, ProtoMember(1)]
        public AssignerRegularity BusRegularity { get; private set; }

        [DataMember, ProtoMember(2)]
        public AssignerRegularity SourceRegularity { get; private set; }

        [DataMember, ProtoMember(3)]
        public int SourceRegular { get; private set; }

        [DataMember, ProtoMember(4)]
        public AssignerRegularity DestinationRegularity { get; private set; }

        [DataMember, ProtoMember(5)]
        public int DestinationRegular { get; private set; }
    }
}
