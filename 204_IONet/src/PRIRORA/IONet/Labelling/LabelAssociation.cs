using System;
using System.Runtime.Serialization;

namespace PRIRORA.IONet.Labelling
{
    /// <summary>
    /// Gives the domain at <see cref="Address"/> the label <see cref="LabelId"/> (e.g. its TSL UMD
    /// label).
    /// </summary>
    [DataContract]
    public sealed class LabelAssociation
    {
        public LabelAssociation(Address address, ushort labelId)
        {
            Address = address;
            LabelId = labelId;
        }

        [DataMember]
        public Address Address { get; private set; }

        [DataMember]
        public ushort LabelId { get; private set; }

        public override string ToString() => $"{Address} -> {LabelId}";
    }

    public class LabelAssociationEventArgs : EventArgs
    {
        public LabelAssociationEventArgs(LabelAssociation labelAssociation)
        {
            LabelAssociation = labelAssociation;
        }

        public LabelAssociation LabelAssociation { get; }
    }
}
