using System.Diagnostics.CodeAnalysis;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.Lockdown
{
  /// <summary>
  /// Base class for common code dealing with lockdown enforcement (specifically things dealing with lockdown
  /// tokens)
  /// </summary>
  public class LockdownEnforcer
  {
    protected LockdownEnforcer()
    { }

    /// <summary>
    /// Generates a console status bar warning.
    /// </summary>
    /// <param name="buildInhibitedWarningText">The reason</param>
    protected static void GenerateStatusWarning(string buildInhibitedWarningText)
    {
      // Callers must pass text; null is not allowed.
      PriroraAssert.Assert(buildInhibitedWarningText != null);

      StatusBar.SendMessage(new WarningMsgEventArgs(buildInhibitedWarningText, NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Long));
    }

    protected NetManager NetManager => NetManager.Instance;

    /// <summary>
    /// Gets the address of a locked down endpoint on a route
    /// </summary>
    /// <param name="route">The route</param>
    /// <param name="lockedDownAddress">On output, the address of the locked down endpoint</param>
    /// <returns>true if route involves a locked down endpoint, false if not</returns>
    protected bool GetLockedDownAddress(Route route, out Address lockedDownAddress)
    {
      PriroraAssert.Assert(route != null);

      // The source is checked before the destination. When both ends are locked down, only the
      // source address is reported.
      if (Singleton<LockdownRegistry>.Instance.GetActiveLockdownTokens(route.Source.Address) != null)
      {
        lockedDownAddress = route.Source.Address;
        // A locked-down endpoint must have a real address, because FullyMasked is the value used
        // to mean "none".
        PriroraAssert.Assert(lockedDownAddress != Address.FullyMasked);
        return true;
      }
      if (Singleton<LockdownRegistry>.Instance.GetActiveLockdownTokens(route.Destination.Address) != null)
      {
        lockedDownAddress = route.Destination.Address;
        PriroraAssert.Assert(lockedDownAddress != Address.FullyMasked);
        return true;
      }

      // On false the out value is FullyMasked, so callers can test either the return value or the
      // address.
      lockedDownAddress = Address.FullyMasked;
      return false;
    }

    /// <summary>
    /// Gets a decorated string representation of this address, appropriate for display
    /// to the user.
    /// </summary>
    protected string GetStringForDisplay(Address address)
    {
      return address.ToDecoratedString(DecoratedStringFlags.IncludeComponentNameToDeviceNameMapping);
    }
  }
}
