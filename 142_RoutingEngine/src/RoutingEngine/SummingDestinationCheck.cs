/*
 * Extends Router with a check on whether a destination domain can take another summed input. A
 * domain that does not sum signals gives insufficient destination resources. Below the domain's
 * summing count the result is Ok; at or above it the result depends on the permission's owner
 * level and priority.
 */
using System;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using Result = PRIRORA.RoutingEngine.Result;
namespace RoutingEngine
{
  internal static class SummingDestinationCheck
  {
    public static Result CheckSummingCapacity(this PRIRORA.RoutingEngine.Router router, Domain domain, Permission permission, uint usedSumCount)
    {
      var summing = domain as ISumsSignals;
      if (summing == null)
      {
        router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "'{0}' does not support summing.", domain);
        return Result.InsufficientDestinationResources;
      }
      var summingCount = summing.SummingCount;
      // For example, with SummingCount 4, used counts 0 to 3 give Ok and 4 falls through to the
      // permission; with SummingCount 0 this never returns Ok.
      if (usedSumCount < summingCount)
      {
        return Result.Ok;
      }
      switch (permission.OwnerLevel)
      {
      case OwnerLevel.None:
        return Result.InsufficientDestinationPermission;
      case OwnerLevel.Owned:
        switch (permission.Priority)
        {
        case Priority.Low:
          return Result.NotSupported;
        // At capacity, only an owned, normal-priority permission yields a replacement of the
        // existing route; low and high give NotSupported, and unlisted levels throw.
        case Priority.Normal:
          return Result.ReplacesExistingRoute;
        case Priority.High:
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
