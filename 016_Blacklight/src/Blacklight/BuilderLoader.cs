/*
 * Handles the Unknown Blacklight device type as a shared MEF export of
 * IHandlesBlacklightDeviceType. Configuration requests do nothing. Only detection acts: it
 * refreshes the carrier's fitted states, then powers off every secondary and primary MADI port.
 * Primaries are put into the Tdm redundancy scheme before they are switched off.
 */
using PRIRORA.BulkIO;
using PRIRORA.Blacklight;
using System.Diagnostics;
using System.ComponentModel.Composition;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
  [Export(typeof(IHandlesBlacklightDeviceType))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class BuilderLoader : IHandlesBlacklightDeviceType
  {
    public BlacklightDeviceType HandledDeviceType
    {
      get
      {
        return BlacklightDeviceType.Unknown;
      }
    }

    /// <summary>
    /// An empty label is returned, so this handler supplies no MADI port text.
    /// </summary>
    public string MadiPortLabel
    {
      get
      {
        return string.Empty;
      }
    }

    public void HandleConfigurationOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
    {
      // NOP
    }

    /// <summary>
    /// Secondary ports are handled before primaries. Each port's redundancy is traced after its
    /// change, so the log shows the state it ended in.
    /// </summary>
    public void HandleDetectionOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
    {
      blacklightPortDriver.Trace.TraceEvent(TraceEventType.Information, 0, "Configuring \"{0}\" as no device", this);
      MadiOnBlacklightDriver carrierDriver = blacklightPortDriver.MadiOnBlacklight;

      carrierDriver.RefreshAllMadiPortIsFittedStates();

      // Set all secondary redundancy statuses.
      foreach (SecondaryMadiPortDriver colSecondaryMadiPortDriver in carrierDriver.SecondaryMadiPorts)
      {
        // Power off secondary ports for no device.
        colSecondaryMadiPortDriver.IsActive = false;

        blacklightPortDriver.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} secondary redundancy is now {1}", colSecondaryMadiPortDriver, colSecondaryMadiPortDriver.Redundancy);
      }

      // Configure all primary redundancy.
      foreach (PrimaryMadiPortDriver colPrimaryMadiPortDriver in carrierDriver.PrimaryMadiPortDrivers)
      {
        // Redundancy is set before IsActive is cleared, so the port is already in Tdm when it is
        // powered off.
        colPrimaryMadiPortDriver.ConfigureRedundancy(RedundancyScheme.Tdm, false, false);
        // Power off primary ports for no device.
        colPrimaryMadiPortDriver.IsActive = false;

        blacklightPortDriver.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} primary redundancy is now {1}", colPrimaryMadiPortDriver, colPrimaryMadiPortDriver.Redundancy);
      }
    }

    #region ctor

    public BuilderLoader()
    {
    }

    #endregion
  }
}
