using System;
using System.Linq;

namespace PRIRORA.IONet.Labelling
{
    /// <summary>
    /// The labels of this machine's labelling systems (such as the TSL UMD labels that a tally
    /// controller sends). The machine's program uses the one <see cref="Instance"/>.
    /// </summary>
    public sealed class LabellingManager
    {
        private static readonly Lazy<LabellingManager> instance = new Lazy<LabellingManager>(() => new LabellingManager());

        public static LabellingManager Instance => instance.Value;

        public LabellingDatabase LabellingDatabase { get; } = new LabellingDatabase();

        private int initialised;

        /// <summary>
        /// Keeps the labels in step with this machine's network (<see cref="NetManager.Instance"/>): a domain that leaves
        /// it loses its label associations, in every labelling system. Done once; later calls do nothing.
        /// </summary>
        public void Initialise()
        {
            if (System.Threading.Interlocked.Exchange(ref initialised, 1) != 0)
                return;
            NetManager.Instance.Domains.DomainUnregistered += (sender, e) =>
            {
                foreach (LabellingSystemId labellingSystemId in Enum.GetValues(typeof(LabellingSystemId)))
                    TryDeregisterLabelAssociation(labellingSystemId, e.Item);
            };
        }

        /// <summary>
        /// Sets the text of label <see cref="Label.Id"/> in <paramref name="labellingSystemId"/>,
        /// adding the label (and the system) if it is not there yet.
        /// </summary>
        public void UpdateLabel(LabellingSystemId labellingSystemId, Label label)
        {
            var labellingSystem = LabellingDatabase.GetOrAddLabellingSystem(labellingSystemId);
            labellingSystem.UpdateLabel(label);
            foreach (var association in labellingSystem.AllLabelAssociations)
            {
                if (association.LabelId == label.Id)
                    LabelWithAssociationChanged?.Invoke(this, new LabelAssociationEventArgs(association));
            }
        }

        /// <summary>Raised, for each address associated with it, when a label changes.</summary>
        public event EventHandler<LabelAssociationEventArgs> LabelWithAssociationChanged;

        /// <summary>The label association of <paramref name="address"/> in <paramref name="labellingSystemId"/>; false if it has none.</summary>
        public bool TryGetLabelAssociationByAddress(LabellingSystemId labellingSystemId, Address address, out LabelAssociation labelAssociation)
        {
            labelAssociation = null;
            if (!LabellingDatabase.TryGetLabellingSystem(labellingSystemId, out var labellingSystem)) { return false; }
            labelAssociation = labellingSystem.AllLabelAssociations.FirstOrDefault(association => association.Address == address);
            return labelAssociation != null;
        }

        /// <summary>Raised when an address is associated with a label, in any labelling system.</summary>
        public event EventHandler<LabelAssociationEventArgs> LabelAssociationRegistered;

        /// <summary>Raised when an address is associated with another label, in any labelling system.</summary>
        public event EventHandler<LabelAssociationEventArgs> LabelAssociationChanged;

        /// <summary>Raised when an address loses its label association, in any labelling system.</summary>
        public event EventHandler<RegistrationEventArgs<Address>> LabelAssociationDeregistered;

        /// <summary>
        /// Associates the address with the label in <paramref name="labellingSystemId"/> (adding
        /// the system if it is not there yet); false if the address has an association there already.
        /// </summary>
        public bool TryRegisterLabelAssociation(LabellingSystemId labellingSystemId, LabelAssociation labelAssociation)
        {
            if (!LabellingDatabase.GetOrAddLabellingSystem(labellingSystemId).TryRegisterLabelAssociation(labelAssociation)) { return false; }
            LabelAssociationRegistered?.Invoke(this, new LabelAssociationEventArgs(labelAssociation));
            return true;
        }

        /// <summary>
        /// Associates the address with another label in <paramref name="labellingSystemId"/>; false
        /// if the address has no association there.
        /// </summary>
        public bool TryUpdateLabelAssociation(LabellingSystemId labellingSystemId, LabelAssociation labelAssociation)
        {
            if (!LabellingDatabase.TryGetLabellingSystem(labellingSystemId, out var labellingSystem)
                || !labellingSystem.TryUpdateLabelAssociation(labelAssociation)) { return false; }
            LabelAssociationChanged?.Invoke(this, new LabelAssociationEventArgs(labelAssociation));
            return true;
        }

        /// <summary>Drops the address's label association in <paramref name="labellingSystemId"/>; false if it has none there.</summary>
        public bool TryDeregisterLabelAssociation(LabellingSystemId labellingSystemId, Address address)
        {
            if (!LabellingDatabase.TryGetLabellingSystem(labellingSystemId, out var labellingSystem)
                || !labellingSystem.TryDeregisterLabelAssociation(address)) { return false; }
            LabelAssociationDeregistered?.Invoke(this, new RegistrationEventArgs<Address>(address));
            return true;
        }

        public bool TryGetLabel(LabellingSystemId labellingSystemId, ushort labelId, out Label label)
        {
            label = null;
            return LabellingDatabase.TryGetLabellingSystem(labellingSystemId, out var labellingSystem)
                   && labellingSystem.TryGetLabel(labelId, out label);
        }
    }
}
