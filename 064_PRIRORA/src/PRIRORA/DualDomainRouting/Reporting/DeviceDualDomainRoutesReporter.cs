/*
 * Tracks routes that are dual-domain across one device, whose host ID comes from an injected
 * provider. RouteDatabase add and remove events update a locked set, and adds are filtered through
 * IsDualDomainAcrossDevice. When the device's host ID changes, the set is rebuilt from the
 * database. RoutesChanged fires after each change, while Routes queries the database afresh
 * instead of copying the set.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.DualDomainRouting.Reporting
{
    public class DeviceDualDomainRoutesReporter : IReportsDualDomainRoutesAcrossDevice
    {
        private readonly HashSet<Route> routes = new HashSet<Route>();
        private readonly IProvidesHostId deviceHostIdSpecifier;

        public DeviceDualDomainRoutesReporter(IProvidesHostId deviceHostIdSpecifier)
        {
            PriroraAssert.Assert(deviceHostIdSpecifier != null, "DeviceDualDomainRoutesReporter: deviceHostIdSpecifier is null");
            this.deviceHostIdSpecifier = deviceHostIdSpecifier;
            RouteDatabase.Instance.AddedRoute += HandleRouteAdded;
            RouteDatabase.Instance.RemovedRoute += HandleRouteRemoved;
            deviceHostIdSpecifier.HostIdChanged += HandleDeviceHostIdChanged;
        }

        public HostID DeviceHostId
        {
            get
            {
                return deviceHostIdSpecifier.HostId;
            }
        }

        public HashSet<Route> Routes
        {
            get
            {
                return GetRoutes();
            }
        }

        public event EventHandler RoutesChanged;

        private void OnRoutesChanged()
        {
            RoutesChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool RouteIsDualDomainAcrossTargetDevice(Route route)
        {
            PriroraAssert.Assert(route != null, "RouteIsDualDomainAcrossTargetDevice: route is null");
            HostID deviceHostId = DeviceHostId;
            // A device with no assigned host ID (HostID.Default) matches no route, so nothing is
            // tracked until an ID is known.
            return deviceHostId != HostID.Default && DualDomainRoutingExtensions.IsDualDomainAcrossDevice(route, deviceHostId);
        }

        private void TryAddRoute(Route route)
        {
            if (!RouteIsDualDomainAcrossTargetDevice(route))
            {
                return;
            }

            lock (routes)
            {
                if (routes.Contains(route))
                {
                    return;
                }

                routes.Add(route);
            }
            OnRoutesChanged();
        }

        /// <summary>
        /// No dual-domain filter is needed here: a route absent from the set simply returns without
        /// notifying.
        /// </summary>
        private void TryRemoveRoute(Route route)
        {
            lock (routes)
            {
                if (!routes.Contains(route))
                {
                    return;
                }

                routes.Remove(route);
            }
            OnRoutesChanged();
        }

        /// <summary>
        /// Rebuilds from the database for the current host ID rather than filtering the old set,
        /// because entries tracked under the previous ID may no longer qualify.
        /// </summary>
        private void UpdateRoutes()
        {
            int originalCount;
            int count;
            lock (routes)
            {
                originalCount = routes.Count;
                routes.Clear();
                routes.AddRange(GetRoutes());
                count = routes.Count;
            }
            // Skips the event only when the set was empty both before and after. Going from 3 to 0
            // or from 0 to 2 notifies, and so does 3 to 3, since the contents may differ.
            if (originalCount != 0 || count != 0)
            {
                OnRoutesChanged();
            }
        }

        /// <summary>
        /// A fresh query keyed by the current DeviceHostId, used by both Routes and UpdateRoutes.
        /// </summary>
        private HashSet<Route> GetRoutes()
        {
            return RouteDatabase.Instance.GetDualDomainRoutesAcrossDevice(DeviceHostId);
        }

        private void HandleRouteAdded(object sender, RouteEventArgs e)
        {
            TryAddRoute(e.Route);
        }

        private void HandleRouteRemoved(object sender, RouteEventArgs e)
        {
            TryRemoveRoute(e.Route);
        }

        private void HandleDeviceHostIdChanged(object sender, EventArgs e)
        {
            UpdateRoutes();
        }
    }
}
