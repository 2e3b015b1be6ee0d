using System;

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

        /// <summary>
        /// Sets the text of label <see cref="Label.Id"/> in <paramref name="labellingSystemId"/>,
        /// adding the label (and the system) if it is not there yet.
        /// </summary>
        public void UpdateLabel(LabellingSystemId labellingSystemId, Label label)
        {
            LabellingDatabase.GetOrAddLabellingSystem(labellingSystemId).UpdateLabel(label);
        }

        public bool TryGetLabel(LabellingSystemId labellingSystemId, ushort labelId, out Label label)
        {
            label = null;
            return LabellingDatabase.TryGetLabellingSystem(labellingSystemId, out var labellingSystem)
                   && labellingSystem.TryGetLabel(labelId, out label);
        }
    }
}
