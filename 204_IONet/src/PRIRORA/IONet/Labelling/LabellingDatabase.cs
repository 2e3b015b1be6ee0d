using System.Collections.Generic;

namespace PRIRORA.IONet.Labelling
{
    /// <summary>The labelling systems present on this machine.</summary>
    public sealed class LabellingDatabase
    {
        private readonly Dictionary<LabellingSystemId, LabellingSystem> systems = new Dictionary<LabellingSystemId, LabellingSystem>();

        public bool TryGetLabellingSystem(LabellingSystemId id, out LabellingSystem labellingSystem)
        {
            lock (systems)
                return systems.TryGetValue(id, out labellingSystem);
        }

        /// <summary>The labelling system <paramref name="id"/>, made on its first use.</summary>
        internal LabellingSystem GetOrAddLabellingSystem(LabellingSystemId id)
        {
            lock (systems)
            {
                if (!systems.TryGetValue(id, out var labellingSystem))
                {
                    labellingSystem = new LabellingSystem(id);
                    systems.Add(id, labellingSystem);
                }
                return labellingSystem;
            }
        }
    }
}
