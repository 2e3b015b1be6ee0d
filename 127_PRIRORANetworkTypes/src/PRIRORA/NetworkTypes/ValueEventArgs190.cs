using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    // Value messages that the assigner view models (190) send and show.

    /// <summary>The layer (by name) and bank index a bank-to-screen control shows.</summary>
    [DataContract, ProtoContract]
    public class LayerPositionValueEventArgs : ValueEventArgs
    {
        public LayerPositionValueEventArgs() { }

        public LayerPositionValueEventArgs(string layerName, int layerIndex)
        {
            LayerName = layerName;
            LayerIndex = layerIndex;
        }

        [DataMember, ProtoMember(1)] public string LayerName { get; private set; }
        [DataMember, ProtoMember(2)] public int LayerIndex { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as LayerPositionValueEventArgs;
            return other != null && other.LayerName == LayerName && other.LayerIndex == LayerIndex;
        }

        public override int GetHashCode()
        {
            return (LayerName?.GetHashCode() ?? 0) ^ LayerIndex;
        }

        public override string ToDisplayString()
        {
            return LayerName + " " + LayerIndex;
        }
    }

    /// <summary>Paths dragged onto a bank: the dragged path regulars and the (1-based) path regular they go to.</summary>
    [DataContract, ProtoContract]
    public class BankCopyContainer
    {
        public BankCopyContainer()
        {
            DraggedPathRegulars = new List<int>();
        }

        public BankCopyContainer(List<int> draggedPathRegulars, int destinationPathRegular)
        {
            DraggedPathRegulars = draggedPathRegulars ?? new List<int>();
            DestinationPathRegular = destinationPathRegular;
        }

        [DataMember, ProtoMember(1)] public List<int> DraggedPathRegulars { get; private set; }
        [DataMember, ProtoMember(2)] public int DestinationPathRegular { get; private set; }
    }

    [DataContract, ProtoContract]
    public class BankCopyContainerValueEventArgs : ValueEventArgs
    {
        public BankCopyContainerValueEventArgs() { }

        public BankCopyContainerValueEventArgs(BankCopyContainer bankCopyContainer)
        {
            BankCopyContainer = bankCopyContainer;
        }

        [DataMember, ProtoMember(1)] public BankCopyContainer BankCopyContainer { get; private set; }
    }

    /// <summary>The layers, banks and (1-based) paths whose tiles are to be deleted.</summary>
    [DataContract, ProtoContract]
    public class TileDeleteContainer
    {
        public TileDeleteContainer()
        {
            LayerRegulars = new List<int>();
            BankRegulars = new List<int>();
            PathRegulars = new List<int>();
        }

        public TileDeleteContainer(List<int> layerRegulars, List<int> bankRegulars, List<int> pathRegulars)
        {
            LayerRegulars = layerRegulars ?? new List<int>();
            BankRegulars = bankRegulars ?? new List<int>();
            PathRegulars = pathRegulars ?? new List<int>();
        }

        [DataMember, ProtoMember(1)] public List<int> LayerRegulars { get; private set; }
        [DataMember, ProtoMember(2)] public List<int> BankRegulars { get; private set; }
        [DataMember, ProtoMember(3)] public List<int> PathRegulars { get; private set; }
    }

    [DataContract, ProtoContract]
    public class TileDeleteContainerValueEventArgs : ValueEventArgs
    {
        public TileDeleteContainerValueEventArgs() { }

        public TileDeleteContainerValueEventArgs(TileDeleteContainer tileDeleteContainer)
        {
            TileDeleteContainer = tileDeleteContainer;
        }

        [DataMember, ProtoMember(1)] public TileDeleteContainer TileDeleteContainer { get; private set; }
    }

    /// <summary>A list of real numbers (the FFT overlay's slot frequencies).</summary>
    [DataContract, ProtoContract]
    public class DoubleListValueEventArgs : ValueEventArgs
    {
        public DoubleListValueEventArgs()
        {
            DoubleListValue = new List<double>();
        }

        public DoubleListValueEventArgs(List<double> doubleListValue)
        {
            DoubleListValue = doubleListValue ?? new List<double>();
        }

        [DataMember, ProtoMember(1)] public List<double> DoubleListValue { get; private set; }

        public override string ToDisplayString()
        {
            return string.Join(",", DoubleListValue);
        }
    }

    /// <summary>How a meter shows an overload: on the meter while it lasts, or held (historical).</summary>
    public enum MeterOverloadDisplayMode
    {
        Meter,
        Historical,
        // Across the whole width of the meter (the DAW meter functions, 060).
        EntireWidth,
    }
}
