using System.Linq;
using PRIRORA.IONet;

namespace PRIRORA.DualDomainRouting.Reporting
{
    public sealed partial class AggregatedProjectedResourcesUsageReporter
    {
        /// <summary>
        /// Projects the usage of the local host's dual-domain routes: in each Dante direction one
        /// channel for each routed source (a source routed again shares its channel, as the
        /// routing inhibitor allows), against the bandwidth the devices have allocated.
        /// </summary>
        private void UpdateUsage()
        {
            var channelsInUseByDirection = dualDomainRoutesReporter.Routes
                .GroupBy(route => route.GetSignalFlowWithRespectToHost(localHostId))
                .ToDictionary(group => group.Key, group => (uint)group.Select(route => route.Source.Address).Distinct().Count());

            Usage = new ResourcesUsage(allocatedResourcesUsageReporter.Usage.BandwidthUsageByDanteDirection.ToDictionary(
                kvp => kvp.Key,
                kvp => new BandwidthUsage(channelsInUseByDirection.TryGetValue(kvp.Key, out var channelsInUse) ? channelsInUse : 0u,
                                          kvp.Value.MaximumBandwidth)));
        }
    }
}
