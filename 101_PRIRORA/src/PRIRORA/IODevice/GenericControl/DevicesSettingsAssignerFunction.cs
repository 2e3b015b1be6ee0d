using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// Assigner function that is responsible for showing the settings of all
  /// hosted devices.
  /// </summary>
  public sealed class DevicesSettingsAssignerFunction :
    AssignerFunction
  {

    /// <summary>
    /// Trace source for this class.
    /// </summary>
    private static readonly SeverityTraceSource Tracer =
      new SeverityTraceSource("DevicesSettingsAssignerFunction");

    /// <summary>
    /// The initial value passed to the base holds every device's settings at construction.
    /// </summary>
    private readonly DeviceCollection _hostedDevices;

    /// <summary>
    /// Constructor for <see cref="DevicesSettingsAssignerFunction"/>.
    /// </summary>
    /// <param name="regularity">This function's regularity.</param>
    /// <param name="regular">This function's regular ID.</param>
    /// <param name="index">This function's index ID.</param>
    /// <param name="deviceCollection">Devices whose settings are shown.</param>
    public DevicesSettingsAssignerFunction(AssignerRegularity regularity, int regular,
      int index, DeviceCollection deviceCollection)
      : base("DevicesSettings", regularity, regular, index,
         DisplayAs.Custom, new DevicesSettingsValueEventArgs(deviceCollection.Settings().ToArray()),
         InputValidity.Valid, OutputValidity.Valid,
         DisplayUnits.Always, LedColourType.Normal, true)
    {
      _hostedDevices = deviceCollection;
      // Only integration and removal refresh the display; changes to an existing device's settings
      // are not pushed here.
      _hostedDevices.HostedDeviceIntegrated += HostedDeviceCollectionChanged;
      _hostedDevices.RemovedDevice += HostedDevicesChanged;
    }

    private void SendAllSettings()
    {
      SendToDisplays(new DevicesSettingsValueEventArgs(_hostedDevices.Settings().ToArray()));
    }

    private void HostedDeviceCollectionChanged(object sender, EventArgs e)
    {
      Tracer.TraceEvent(TraceEventType.Information, 0,
        "{0} has been notified that hosted devices have changed", Id);
      SendAllSettings();
    }

    private void HostedDevicesChanged(object sender, DeviceEventArgs e)
    {
      Tracer.TraceEvent(TraceEventType.Information, 0,
        "{0} has been notified that a hosted device has been removed.", Id);
      SendAllSettings();
    }

    /// <summary>
    /// Any DevicesSettingsValueEventArgs input is treated as a refresh request and its content is
    /// ignored; other input only gets traced.
    /// </summary>
    protected override void Input(ValueEventArgs e)
    {
      Tracer.TraceEvent(TraceEventType.Information, 0,
        "{0} got request to refresh", Id);
      if (e is DevicesSettingsValueEventArgs)
      {
        SendAllSettings();
      }
    }
  }
}
