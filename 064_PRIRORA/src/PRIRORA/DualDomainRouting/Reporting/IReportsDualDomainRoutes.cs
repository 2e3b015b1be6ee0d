using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;

namespace PRIRORA.DualDomainRouting.Reporting
{
    /// <summary>
    /// Reports the current routes and raises RoutesChanged when they change.
    /// </summary>
    public interface IReportsDualDomainRoutes
    {
        /// <summary>
        /// Raised when the routes are changed
        /// </summary>
        event EventHandler RoutesChanged;

        /// <summary>
        /// Current DualDomain routes
        /// </summary>
        HashSet<Route> Routes { get; }
    }

    /// <summary>
    /// Adds the host these routes belong to, so a consumer can tell which device's routes it is
    /// reading.
    /// </summary>
    public interface IReportsDualDomainRoutesAcrossDevice : IReportsDualDomainRoutes
    {
        HostID DeviceHostId { get; }
    }
}
