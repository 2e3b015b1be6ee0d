/*
 * Projects dual-domain resource usage for the local host and republishes it as a single Usage
 * value. The instance listens to both the aggregated routes reporter and the allocated-usage
 * reporter. Either change event, and construction itself, calls UpdateUsage in the other part of
 * this partial class, which assigns Usage. The setter compares with the current value and raises
 * UsageChanged only on a real change. BandwidthUsage is an immutable pair of channels in use and
 * maximum bandwidth, compared by value.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.Reporting
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed partial class AggregatedProjectedResourcesUsageReporter :IReportsDualDomainResourcesUsage
    {
        private readonly AggregatedDualDomainRoutesReporter dualDomainRoutesReporter;
        private readonly AggregatedAllocatedResourcesUsageReporter allocatedResourcesUsageReporter;
        /// <summary>
        /// Read once, when the instance is built, from the local host provider singleton.
        /// </summary>
        private readonly HostID localHostId = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;

        private ResourcesUsage usage = ResourcesUsage.None;

        [ImportingConstructor]
        private AggregatedProjectedResourcesUsageReporter(AggregatedDualDomainRoutesReporter dualDomainRoutesReporter, AggregatedAllocatedResourcesUsageReporter allocatedResourcesUsageReporter)
        {
            this.dualDomainRoutesReporter = dualDomainRoutesReporter;
            this.allocatedResourcesUsageReporter = allocatedResourcesUsageReporter;
            this.dualDomainRoutesReporter.RoutesChanged += HandleRoutesConfigurationChanged;
            this.allocatedResourcesUsageReporter.UsageChanged += HandleCurrentResourceUsageChanged;
            // Computes an initial value right away so that Usage is meaningful before any change
            // event arrives.
            UpdateUsage();
        }

        public ResourcesUsage Usage
        {
            get
            {
                return usage;
            }
            private set
            {
                // Equal values are dropped, so recomputing with unchanged inputs does not notify
                // listeners.
                if (usage.Equals(value))
                {
                    return;
                }

                usage = value;
                OnUsageChanged();
            }
        }

        public event EventHandler UsageChanged;

        private void OnUsageChanged()
        {
            EventHandler handler = UsageChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void HandleRoutesConfigurationChanged(object sender, EventArgs e)
        {
            UpdateUsage();
        }

        private void HandleCurrentResourceUsageChanged(object sender, EventArgs e)
        {
            UpdateUsage();
        }
    }

    public struct BandwidthUsage : IEquatable<BandwidthUsage>
    {
        private readonly uint channelsInUse;
        private readonly uint maximumBandwidth;

        public BandwidthUsage(uint channelsInUse, uint maximumBandwidth) : this()
        {
            this.channelsInUse = channelsInUse;
            this.maximumBandwidth = maximumBandwidth;
        }

        public uint ChannelsInUse
        {
            get { return channelsInUse; }
        }

        public uint MaximumBandwidth
        {
            get { return maximumBandwidth; }
        }

        /// <summary>
        /// Remaining channel capacity: with MaximumBandwidth 64 and ChannelsInUse 48, Headroom is
        /// 16.
        /// </summary>
        public uint Headroom
        {
            get { return maximumBandwidth - channelsInUse; }
        }

        public bool Equals(BandwidthUsage other)
        {
            return channelsInUse == other.channelsInUse && maximumBandwidth == other.maximumBandwidth;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked arithmetic lets the multiply wrap; for 2 channels and a maximum of 64
                // this gives 794 XOR 64 = 858.
                return ((int) channelsInUse*397) ^ (int) maximumBandwidth;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            // An exact type check, so a boxed BandwidthUsage is compared by its fields and any
            // other object is unequal.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((BandwidthUsage) obj);
        }

        public override string ToString()
        {
            return string.Format("BandwidthUsage {0}/{1}", ChannelsInUse, MaximumBandwidth);
        }
    }
}
