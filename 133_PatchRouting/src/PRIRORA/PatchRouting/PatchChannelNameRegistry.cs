/*
 * Keeps per-browser display names for channels in two maps, one for Mic and one for Input
 * regularity, reached through a lazily created shared instance. GetChannelNames picks the map, and
 * for any other regularity it gives null, so reads return null and writes do nothing.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;


namespace PRIRORA.PatchRouting
{
    /// <summary>
    /// Stores display names of mic and input channels for this browser.
    /// </summary>
    public class PatchChannelNameRegistry
    {
        private const AssignerRegularity MicRegularity = AssignerRegularity.Mic;
        private const AssignerRegularity InputRegularity = AssignerRegularity.Input;


        private readonly Dictionary<int, string> micChannelNames = new Dictionary<int, string>();
        private readonly Dictionary<int, string> inputChannelNames = new Dictionary<int, string>();


        public PatchChannelNameRegistry()
        {

        }

        /// <summary>
        /// Lazy&lt;T&gt; with no factory calls the public parameterless constructor the first time
        /// Instance is read. That constructor is public, so a registry created separately holds its
        /// own maps.
        /// </summary>
        private static readonly System.Lazy<PatchChannelNameRegistry> instance
            = new System.Lazy<PatchChannelNameRegistry>();

        public static PatchChannelNameRegistry Instance
            => instance.Value;

        public bool IsValidPatchRegularity(AssignerRegularity regularity)
            => regularity.Equals(MicRegularity) ||
               regularity.Equals(InputRegularity);

        public string GetDisplayNameForChannel(int channel, AssignerRegularity regularity)
        {
            var names = GetChannelNames(regularity);
            return names != null && names.TryGetValue(channel, out string name)
                ? name
                : null;
        }

        public void AddOrUpdateDisplayNameForChannel(int channel, AssignerRegularity regularity, string name)
        {
            var names = GetChannelNames(regularity);
            if (names == null)
                return;
            if (!AssignerRegularityHelper.IsRegularValid(regularity, channel))
                return;
            // The indexer adds or replaces, so a second name for the same channel and regularity
            // overwrites the first.
            names[channel] = name;
        }

        private Dictionary<int, string> GetChannelNames(AssignerRegularity regularity)
            => regularity.Equals(MicRegularity)
                ? micChannelNames
                : regularity.Equals(InputRegularity)
                ? inputChannelNames
                : null;
    }
}
