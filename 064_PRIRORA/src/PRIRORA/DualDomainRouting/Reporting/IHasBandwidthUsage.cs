/*
 * Declares the usage-reporting contracts. A provider hands out per-device reporters. Each
 * per-device reporter adds a host id and a maximum bandwidth to the general contract of usage plus
 * a change event, which the aggregated reporters also implement.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.Reporting
{
    public interface IProvidesResourcesUsageReportersForAggregation
    {
        IEnumerable<IReportsDualDomainDeviceResourcesUsage> Reporters { get; }
    }

    public interface IReportsDualDomainDeviceResourcesUsage : IReportsDualDomainResourcesUsage
    {
        HostID DeviceHostId { get; }

        uint MaximumBandwidth { get; }
    }

    public interface IReportsDualDomainResourcesUsage
    {
        ResourcesUsage Usage { get; }

        event EventHandler UsageChanged;
    }
}
