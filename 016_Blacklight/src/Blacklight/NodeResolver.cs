/*
 * Handles the be1 device type as a shared MEF export. Configuration and detection differ only in
 * their trace text, and both run ConfigurePorts. ConfigurePorts refreshes fitted states, powers
 * off each secondary MADI port, sets each primary port to the Tdm scheme and powers it on, then
 * marks the carrier's IO unavailable. The steps match the Unknown handler's detection, except that
 * primaries stay active, the last redundancy argument is null, and IO is made unavailable
 * afterwards.
 */
using PRIRORA.BulkIO;
using PRIRORA.Blacklight;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export(typeof(IHandlesBlacklightDeviceType))]
  internal sealed class NodeResolver : IHandlesBlacklightDeviceType
  {
    public BlacklightDeviceType HandledDeviceType
    {
      get
      {
        return BlacklightDeviceType.be1;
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
      blacklightPortDriver.Trace.TraceEvent(TraceEventType.Information, 0, "Configuring \"{0}\" as single device", this);

      ConfigurePorts(blacklightPortDriver);
    }

    public void HandleDetectionOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
    {
      blacklightPortDriver.Trace.TraceEvent(TraceEventType.Information, 0, "Detected \"{0}\" as single device", this);

      ConfigurePorts(blacklightPortDriver);
    }

    /// <summary>
    /// Secondaries are switched off before any primary is configured. MakeIoUnavailable runs only
    /// after both loops have finished.
    /// </summary>
    private void ConfigurePorts(PrimaryBlacklightPortDriver blacklightPortDriver)
    {
      MadiOnBlacklightDriver carrierDriver = blacklightPortDriver.MadiOnBlacklight;

      carrierDriver.RefreshAllMadiPortIsFittedStates();

      // Set all secondary redundancy statuses.
      foreach (SecondaryMadiPortDriver colSecondaryMadiPortDriver in carrierDriver.SecondaryMadiPorts)
      {
        // Power off secondary ports for single device.
        colSecondaryMadiPortDriver.IsActive = false;

        blacklightPortDriver.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} secondary redundancy is now {1}", colSecondaryMadiPortDriver, colSecondaryMadiPortDriver.Redundancy);
      }

      // Configure all primary redundancy.
      foreach (PrimaryMadiPortDriver colPrimaryMadiPortDriver in carrierDriver.PrimaryMadiPortDrivers)
      {
        // Null is passed as the last argument here, where the Unknown and be2 handlers pass a
        // boolean.
        colPrimaryMadiPortDriver.ConfigureRedundancy(RedundancyScheme.Tdm, false, null);
        // Power on primary ports for single device.
        colPrimaryMadiPortDriver.IsActive = true;

        blacklightPortDriver.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} primary redundancy is now {1}", colPrimaryMadiPortDriver, colPrimaryMadiPortDriver.Redundancy);
      }

      // Mark all ports as unavailable as single device.
      carrierDriver.MakeIoUnavailable();
    }

    #region ctor

    public NodeResolver()
    {
    }

    #endregion
  }
}
