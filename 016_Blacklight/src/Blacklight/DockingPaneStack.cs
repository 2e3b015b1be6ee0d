/*
 * Handles the be2 device type as a shared MEF export. Configuration and detection differ only in
 * their trace text, and both call ConfigurePorts. ConfigurePorts refreshes fitted states, puts
 * every MADI port into the RedundantIo scheme and powers it on, then marks the carrier's IO
 * unavailable.
 */
using PRIRORA.BulkIO;
using PRIRORA.Blacklight;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
  [Export(typeof(IHandlesBlacklightDeviceType))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class DockingPaneStack : IHandlesBlacklightDeviceType
  {
    public BlacklightDeviceType HandledDeviceType
    {
      get
      {
        return BlacklightDeviceType.be2;
      }
    }

    public string MadiPortLabel
    {
      get
      {
        return string.Empty;
      }
    }

    public void HandleConfigurationOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
    {
      blacklightPortDriver.Trace.TraceEvent(TraceEventType.Information, 0, "Configuring \"{0}\" as twin device", this);

      ConfigurePorts(blacklightPortDriver);
    }

    public void HandleDetectionOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
    {
      blacklightPortDriver.Trace.TraceEvent(TraceEventType.Information, 0, "Detected \"{0}\" as twin device", this);

      ConfigurePorts(blacklightPortDriver);
    }

    /// <summary>
    /// Unlike the be1 and Unknown handlers, this walks the single MadiPorts collection rather than
    /// separate primary and secondary lists, so every port gets identical settings.
    /// MakeIoUnavailable runs only once the loop has finished.
    /// </summary>
    private void ConfigurePorts(PrimaryBlacklightPortDriver blacklightPortDriver)
    {
      MadiOnBlacklightDriver carrierDriver = blacklightPortDriver.MadiOnBlacklight;

      carrierDriver.RefreshAllMadiPortIsFittedStates();

      // Power on and configure all port/IO redundancy.
      foreach (MadiPortDriver colMadiPortDriver in carrierDriver.MadiPorts)
      {
        // RedundantIo is set with both flags true before the port is switched on.
        colMadiPortDriver.ConfigureRedundancy(RedundancyScheme.RedundantIo, true, true);
        // Power on ports for twin device.
        colMadiPortDriver.IsActive = true;

        blacklightPortDriver.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} redundancy is now {1}", colMadiPortDriver, colMadiPortDriver.Redundancy);
      }

      // Mark all ports as unavailable as twin device.
      carrierDriver.MakeIoUnavailable();
    }

    #region ctor

    public DockingPaneStack()
    {
    }

    #endregion
  }
}
