/*
 * Helpers that map Blacklight redundancy events and ports to port drivers. An event's
 * side-interleaved index is converted to a canonical index, then looked up in the registry
 * together with the event's DSP redundancy rank. Extension methods on the drivers manager check
 * whether redundancy is off, find a port's opposite partner, and resolve a port's configured
 * device type. GetConfiguredDeviceType builds on the other two: a non-primary port borrows the
 * type of its opposite primary, but only when redundancy is enabled.
 */
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    using System.Linq;
    using PRIRORA.Blacklight;

    internal static class BlacklightPortLookup
    {
        /// <summary>
        /// Event node indices interleave two sides: even indices belong to the first side and odd
        /// indices to the second.
        /// </summary>
        private const int NodesPerSide = 2;

        /// <summary>
        /// Canonical index at which second-side nodes begin, taken from the maximum the helper
        /// reports for the BlacklightPort regularity.
        /// </summary>
        private static readonly int SecondSideNodeOffset =
            AssignerRegularityHelper.Max(AssignerRegularity.BlacklightPort);
        
        /// <summary>
        /// Returns a canonical node index given side independent node index.
        /// </summary>
        /// <param name="nodeIndex">Common node index.</param>
        /// <returns>The canonical node index.</returns>
        private static int ToCanonicalNodeIndex(int nodeIndex)
        {
            int canonicalIndex;
            // Even indices 0, 2, 4 map to 0, 1, 2. Odd indices 1, 3, 5 map to
            // (2/2)+(offset-1)=offset, offset+1 and offset+2. The second side therefore starts
            // exactly at SecondSideNodeOffset.
            if ((nodeIndex % NodesPerSide) == 0)
            {
                canonicalIndex = (nodeIndex / NodesPerSide);
            }
            else
            {
                canonicalIndex = (nodeIndex + 1) / NodesPerSide + (SecondSideNodeOffset - 1);
            }
            return canonicalIndex;
        }

        public static BlacklightPortDriver GetPortByEventIndex(RedundantDspResourceEventArgs eventArgs)
        {
            PriroraAssert.Assert(eventArgs != null, $"{nameof(eventArgs)} != null");
            // The canonical index and the event's redundancy rank together select the driver from
            // the registry.
            return BlacklightPortDriversRegistry.GetPortByGlobalIndex(eventArgs.DspRedundancyRank, ToCanonicalNodeIndex(eventArgs.Index));
        }

        /// <summary>
        /// Returns true if redundancy is not enabled.
        /// </summary>
        public static bool IsRedundancyDisabled(this BlacklightPortDriversManager blacklightPortDriversManager)
        {
            PriroraAssert.Assert(blacklightPortDriversManager != null, $"{nameof(blacklightPortDriversManager)} != null");
            return !blacklightPortDriversManager.IsRedundancyEnabled;
        }

        /// <summary>
        /// Attempts finding opposite node of a given arbitrary redundancy rank.
        /// </summary>
        /// <param name="blacklightPortDriversManager"></param>
        /// <param name="port">The port.</param>
        public static BlacklightPortDriver GetOppositePort(
            this BlacklightPortDriversManager blacklightPortDriversManager,
            BlacklightPortDriver port)
        {
           
            PriroraAssert.Assert(blacklightPortDriversManager != null, $"{nameof(blacklightPortDriversManager)} != null");
            PriroraAssert.Assert(port != null, $"{nameof(port)} != null");

            // The partner shares IndexInRange and redundancy rank but has a different GlobalIndex.
            // If no driver matches, FirstOrDefault yields null. If several match, the first in
            // enumeration order wins.
            return blacklightPortDriversManager.AllBlacklightPortDrivers.FirstOrDefault(it => it.IndexInRange == port.IndexInRange
                                                                            && it.DspCoreRedundancyRank == port.DspCoreRedundancyRank
                                                                            && it.GlobalIndex != port.GlobalIndex);
        }


        /// <summary>
        /// A primary port reports its own configured type. Any other port uses its opposite
        /// primary, but only when redundancy is enabled; otherwise the result is NoDevice.
        /// </summary>
        public static BlacklightDeviceType GetConfiguredDeviceType(this BlacklightPortDriversManager blacklightPortDriversManager, BlacklightPortDriver port)
        {
            PriroraAssert.Assert(blacklightPortDriversManager != null, $"{nameof(blacklightPortDriversManager)} != null");
            PriroraAssert.Assert(port != null, $"{nameof(port)} != null");

            // A primary port answers from its own configuration. An unset nullable type falls back
            // to the enum's default value through GetValueOrDefault.
            if (port as PrimaryBlacklightPortDriver is PrimaryBlacklightPortDriver varPrimaryBlacklightPort21)
            {
                return varPrimaryBlacklightPort21.ConfiguredDeviceType.GetValueOrDefault();
            }

            if (blacklightPortDriversManager.IsRedundancyDisabled())
            {
                return BlacklightDeviceType.NoDevice;
            }

            // A null opposite or a non-primary opposite fails the pattern below, so both cases end
            // in NoDevice.
            var varOppositePort = blacklightPortDriversManager.GetOppositePort(port);
            if (varOppositePort as PrimaryBlacklightPortDriver is PrimaryBlacklightPortDriver varPrimaryBlacklightPort)
            {
                return varPrimaryBlacklightPort.ConfiguredDeviceType.GetValueOrDefault();
            }
            

            return BlacklightDeviceType.NoDevice;
        }
    }
}
