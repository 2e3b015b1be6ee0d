using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Labelling
{
    /// <summary>The labels of one labelling system, by label id.</summary>
    public sealed class LabellingSystem
    {
        private readonly Dictionary<ushort, Label> labels = new Dictionary<ushort, Label>();

        internal LabellingSystem(LabellingSystemId id)
        {
            Id = id;
        }

        public LabellingSystemId Id { get; }

        public bool TryGetLabel(ushort labelId, out Label label)
        {
            lock (labels)
                return labels.TryGetValue(labelId, out label);
        }

        private readonly Dictionary<Address, ushort> associations = new Dictionary<Address, ushort>();

        /// <summary>The label associations of the system: each address with its label id.</summary>
        public LabelAssociation[] AllLabelAssociations
        {
            get { lock (associations) { return associations.Select(association => new LabelAssociation(association.Key, association.Value)).ToArray(); } }
        }

        /// <summary>Associates the address with the label id; false if the address has an association already.</summary>
        internal bool TryRegisterLabelAssociation(LabelAssociation association)
        {
            lock (associations)
            {
                if (associations.ContainsKey(association.Address)) { return false; }
                associations.Add(association.Address, association.LabelId);
                return true;
            }
        }

        /// <summary>Gives the address's association the new label id; false if the address has no association.</summary>
        internal bool TryUpdateLabelAssociation(LabelAssociation association)
        {
            lock (associations)
            {
                if (!associations.ContainsKey(association.Address)) { return false; }
                associations[association.Address] = association.LabelId;
                return true;
            }
        }

        /// <summary>Drops the address's association; false if it has none.</summary>
        internal bool TryDeregisterLabelAssociation(Address address)
        {
            lock (associations) { return associations.Remove(address); }
        }

        /// <summary>Adds the label, or replaces the one with its id.</summary>
        internal void UpdateLabel(Label label)
        {
            lock (labels)
                labels[label.Id] = label;
        }
    }
}
