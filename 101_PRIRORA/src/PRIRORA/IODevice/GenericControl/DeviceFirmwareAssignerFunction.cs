/*
 * Publishes the firmware versions of every online device in a hosted device collection to the
 * displays as a single text-box value. The constructor subscribes to three collection events, and
 * each handler goes through UpdateControl. UpdateControl rebuilds the whole list from scratch by
 * walking OnlineDevices through FirmwareVersions. No version state is kept between updates. A
 * settings change causes an update only when it carries an online-state value.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// Assigner function that is responsible for showing all firmware version
  /// on devices.
  /// </summary>
  public sealed class DeviceFirmwareAssignerFunction :
    OutputOnlyAssignerFunction
  {
    private readonly DeviceCollection _hostedDevices;

    /// <summary>
    /// Constructor for <see cref="DeviceFirmwareAssignerFunction"/>.
    /// </summary>
    /// <param name="regularity">This function's regularity.</param>
    /// <param name="regular">This function's regular ID.</param>
    /// <param name="index">This function's index ID.</param>
    /// <param name="deviceCollection">Devices whose firmware versions are shown.</param>
    public DeviceFirmwareAssignerFunction(AssignerRegularity regularity, int regular,
      int index, DeviceCollection deviceCollection)
      : base("DeviceFirmware", regularity, regular, index,
         DisplayAs.TextBox, null)
    {
      _hostedDevices = deviceCollection;
      // Each of these events leads to a complete rebuild of the displayed version list.
      _hostedDevices.CollectionChanged += HostedDevicesChanged;
      _hostedDevices.SettingsChanged += DeviceSettingsChanged;
      _hostedDevices.FirmwareVersionsChanged += DeviceFirmwareVersionChanged;
    }

    private IEnumerable<DeviceDriverBase> OnlineDevices
    {
      // The filter is deferred, so online state is read when the list is built, not when the
      // function is constructed.
      get { return _hostedDevices.Where(d => d.IsOnline); }
    }

    private IEnumerable<VersionData> FirmwareVersions
    {
      get
      {
        foreach (var device in OnlineDevices)
        {
          VersionData[] deviceVersions;
          // A device contributes nothing if the call reports failure or gives a null array, and
          // null entries are skipped. For example, if one device returns false and another returns
          // [v1, null, v2], the list sent is v1, v2.
          if (device.GetFirmwareVersions(out deviceVersions) && deviceVersions != null)
          {
            foreach (var version in deviceVersions.WhereNotNull())
            {
              yield return version;
            }
          }
        }
      }
    }

    private void HostedDevicesChanged(object sender, System.EventArgs e)
    {
      UpdateControl();
    }

    private void DeviceSettingsChanged(object sender, SettingsEventArgs e)
    {
      var deviceSettings = e.Settings as DeviceSettings;
      if (deviceSettings != null)
      {
        // A null IsOnline means this settings change did not touch online state, so the set of
        // listed devices cannot have changed.
        if (deviceSettings.IsOnline != null)
        {
          UpdateControl();
        }
      }
    }

    private void DeviceFirmwareVersionChanged(object sender, DeviceEventArgs e)
    {
      UpdateControl();
    }

    private void UpdateControl()
    {
      // ToArray runs the iterator now, so the event carries a snapshot rather than a lazy query.
      SendToDisplays(new VersionListValueEventArgs(FirmwareVersions.ToArray()));
    }
  }
}
