using System.Collections.Generic;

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

        /// <summary>Adds the label, or replaces the one with its id.</summary>
        internal void UpdateLabel(Label label)
        {
            lock (labels)
                labels[label.Id] = label;
        }
    }
}
