/*
 * Decides whether a route may add to a destination domain that sums signals. It returns a Result
 * based on the domain's summing count and the requester's permission.
 */
using System;
using System.Diagnostics;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

using static System.FormattableString;

namespace RoutingEngine
{
    internal static class ActionEditorPaneEditor
    {
        /// <summary>
        /// Returns Ok while sumCount is below the domain's SummingCount. For example, with
        /// SummingCount 4 a count of 3 passes, while 4 falls through to the permission check.
        /// </summary>
        public static Result ListDomain(this Router thisRouter, Domain targetDomain, Permission requestingPermission, uint sumCount)
        {

            // A domain that does not implement ISumsSignals is refused with a warning.
            if (!(targetDomain is ISumsSignals sizeOfMax))
            {
                thisRouter.Trace.TraceEvent(TraceEventType.Warning, 0, "'{0}' does not support summing.", targetDomain);
                return Result.InsufficientDestinationResources;
            }

            var targetCapacity = sizeOfMax.SummingCount;

            if (sumCount < targetCapacity)
            {
                return Result.Ok;
            }

            // Past a full domain, only a System owner with Replace priority gets
            // ReplacesExistingRoute. Any owner level or priority not listed here throws
            // NotSupportedException.
            switch (requestingPermission.OwnerLevel)
            {
                case OwnerLevel.Normal:
                    return Result.InsufficientDestinationPermission;
                case OwnerLevel.System:
                    switch (requestingPermission.Priority)
                    {
                        case Priority.None:
                            return Result.NotSupported;
                        case Priority.Replace:
                            return Result.ReplacesExistingRoute;
                        case Priority.Force:
                            return Result.NotSupported;
                        default:
                            throw new NotSupportedException();
                    }
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
