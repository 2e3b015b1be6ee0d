using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A path's processing stages in the order the path runs them (a new order a control asks for).</summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(ProcessingOrderDisplayValueEventArgs))]
    [ProtoInclude(100, typeof(ProcessingOrderDisplayValueEventArgs))]
    public class ProcessingOrderValueEventArgs : ValueEventArgs
    {
        public ProcessingOrderValueEventArgs()
        {
            ProcessingOrder = new List<ProcessingOrderElement>();
        }

        public ProcessingOrderValueEventArgs(List<ProcessingOrderElement> processingOrder)
        {
            ProcessingOrder = processingOrder ?? new List<ProcessingOrderElement>();
        }

        [DataMember, ProtoMember(1)] public List<ProcessingOrderElement> ProcessingOrder { get; private set; }

        public override string ToDisplayString()
        {
            return string.Join(",", ProcessingOrder);
        }
    }

    /// <summary>The processing order a path shows, with the stages moved out of the main signal path.</summary>
    [DataContract, ProtoContract]
    public class ProcessingOrderDisplayValueEventArgs : ProcessingOrderValueEventArgs
    {
        public ProcessingOrderDisplayValueEventArgs()
        {
            MovedElements = new HashSet<ProcessingOrderElement>();
        }

        public ProcessingOrderDisplayValueEventArgs(List<ProcessingOrderElement> processingOrder, HashSet<ProcessingOrderElement> movedElements)
            : base(processingOrder)
        {
            MovedElements = movedElements ?? new HashSet<ProcessingOrderElement>();
        }

        [DataMember, ProtoMember(1)] public HashSet<ProcessingOrderElement> MovedElements { get; private set; }
    }

    /// <summary>The names the processing order shows for its stages.</summary>
    public static class ProcessingOrderElementNames
    {
        public static string DisplayName(this ProcessingOrderElement element)
        {
            switch (element)
            {
                case ProcessingOrderElement.Fader2:
                    return "Fader 2";
                case ProcessingOrderElement.NoSetting:
                    return string.Empty;
                default:
                    return element.ToString();
            }
        }
    }
}
