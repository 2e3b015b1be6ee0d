/*
 * Reports dual-domain bandwidth usage for one device as a ResourcesUsage value. The device is
 * identified through its DeviceDualDomainRoutesReporter. Usage is recomputed on a routes change,
 * on a streaming node registering for that host ID, on a routing resource change from the
 * reinitialiser, and on explicit HandleSampleRateChanged calls. Each recompute takes per-flow
 * bandwidth usages from the device's streaming node, or zero-usage Tx and Rx entries when no node
 * is registered. UsageChanged fires only when the result differs.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DanteRouting.AutoAdjustment;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.Reporting
{
    public class DeviceResourcesUsageReporter : IReportsDualDomainDeviceResourcesUsage
    {
        private readonly DeviceDualDomainRoutesReporter deviceDualDomainRoutesReporter;

        private ResourcesUsage usage = ResourcesUsage.None;

        public DeviceResourcesUsageReporter(DeviceDualDomainRoutesReporter deviceDualDomainRoutesReporter, DanteRoutesReinitialiser danteRoutesReinitialiser)
        {
            this.deviceDualDomainRoutesReporter = deviceDualDomainRoutesReporter;
            Singleton<RouteStreamer>.Instance.RegisteredStreamingNode += HandleRegisteredStreamingNode;
            deviceDualDomainRoutesReporter.RoutesChanged += HandleRoutesConfigurationChanged;
            danteRoutesReinitialiser.RoutingResourceChanged += HandleRoutingResourceChanged;
            // Sets an initial Usage during construction so that readers see a value before the
            // first event.
            RefreshReportedUsageOfResources();
        }

        private void HandleRoutingResourceChanged(object sender, RegistrationEventArgs<Address> e)
        {
            RefreshReportedUsageOfResources();
        }

        public HostID DeviceHostId
        {
            get
            {
                return deviceDualDomainRoutesReporter.DeviceHostId;
            }
        }

        /// <summary>
        /// The base reports no capacity and derived reporters override it; the value feeds the
        /// zero-usage placeholders.
        /// </summary>
        public virtual uint MaximumBandwidth
        {
            get
            {
                return 0;
            }
        }

        public virtual ResourcesUsage Usage
        {
            get
            {
                return usage;
            }
            protected set
            {
                // Only non-null values are accepted, and equal values are dropped so that
                // listeners hear only about real changes.
                PriroraAssert.Assert(value != null, "ResourcesUsage Usage set to null, invalid.");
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
            UsageChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void RefreshReportedUsageOfResources()
        {
            // Looks the node up by the device's current host ID; null means no node is registered
            // for that ID.
            StreamingNode streamingNode = Singleton<RouteStreamer>.Instance.LookupNode(deviceDualDomainRoutesReporter.DeviceHostId);
            if (streamingNode == null)
                Usage = new ResourcesUsage(GenerateZeroBandwidthUsage());
            else
                Usage = new ResourcesUsage(streamingNode.GetBandwidthUsages(DanteCommunicationsProtocol.Instance));
        }

        /// <summary>
        /// Both directions start at 0 channels in use against MaximumBandwidth, so with the base
        /// value of 0 the headroom is 0.
        /// </summary>
        private Dictionary<SignalFlows, BandwidthUsage> GenerateZeroBandwidthUsage()
        {
            return new Dictionary<SignalFlows, BandwidthUsage>()
                   {
                       {SignalFlows.Tx, new BandwidthUsage(0, MaximumBandwidth)}, 
                       {SignalFlows.Rx, new BandwidthUsage(0, MaximumBandwidth)}
                   };
        }

        private void HandleRoutesConfigurationChanged(object sender, EventArgs e)
        {
            RefreshReportedUsageOfResources();
        }

        private void HandleRegisteredStreamingNode(object sender, RegistrationEventArgs<HostID> e)
        {
            // Registrations for other hosts are ignored.
            if (e.Item == deviceDualDomainRoutesReporter.DeviceHostId)
            {
                RefreshReportedUsageOfResources();
            }
        }

        /// <summary>
        /// Public entry point with no subscription in this class, so the caller decides when a
        /// sample-rate change should trigger a refresh.
        /// </summary>
        public void HandleSampleRateChanged()
        {
            RefreshReportedUsageOfResources();
        }
    }
}
