using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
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
}
