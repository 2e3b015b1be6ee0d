/*
 * Shows a single device's online state as an LED. It starts Off and is marked NoHardware until a
 * driver is attached. The nested Factory builds one instance per regularity and regular ID, always
 * with index 0. Assigning DeviceDriver moves the SettingsChanged subscription from the old driver
 * to the new one, sets output validity and pushes the current state. After that, settings changes
 * that carry an online value send On or Off again.
 */
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// An Assigner function that is hosted per device and shows whether the
  /// device is online.
  /// </summary>
  public sealed class DeviceIsOnlineAssignerFunction :
    OutputOnlyAssignerFunction, IDeviceControlComponent
  {
    /// <summary>
    /// Default <see cref="DeviceIsOnlineAssignerFunction.Factory"/>.
    /// </summary>
    public class Factory : IBuildsDeviceControlComponent
    {
      IDeviceControlComponent IBuildsDeviceControlComponent.
        Build(AssignerRegularity regularity, int regular)
      {
        return new DeviceIsOnlineAssignerFunction(regularity, regular);
      }
    }

    private DeviceDriverBase _deviceDriver;

    /// <summary>
    /// Constructor for <see cref="DeviceIsOnlineAssignerFunction"/>.
    /// </summary>
    /// <param name="regularity">This function's regularity.</param>
    /// <param name="regular">This function's regular ID.</param>
    public DeviceIsOnlineAssignerFunction(AssignerRegularity regularity,
      int regular)
      : base(new FunctionId("DeviceIsOnline",
               regularity, regular, 0), DisplayAs.Led,
      LedValueEventArgs.Off)
    {
      SetOutputValidity(OutputValidity.NoHardware, true);
    }

    /// <summary>
    /// The device driver which created this function.
    /// </summary>
    public DeviceDriverBase DeviceDriver
    {
      get { return _deviceDriver; }
      set
      {
        // Re-assigning the same driver returns early, so the handler is never subscribed twice.
        if (_deviceDriver == value)
        {
          return;
        }
        if (_deviceDriver != null)
        {
          // The old driver is detached first, so its settings events stop driving this LED.
          _deviceDriver.SettingsChanged -= OnDeviceSettingsChanged;
        }
        _deviceDriver = value;
        if (_deviceDriver != null)
        {
          SetOutputValidity(OutputValidity.Valid, true);
          _deviceDriver.SettingsChanged += OnDeviceSettingsChanged;
          // The current state is pushed at once, because no settings event may arrive for a driver
          // that is already online.
          DisplayDeviceValue();
        }
        else
        {
          // Only the validity changes here; the last LED value is not resent.
          SetOutputValidity(OutputValidity.NoHardware, true);
        }
      }
    }

    private void OnDeviceSettingsChanged(object sender, SettingsEventArgs e)
    {
      var deviceSettings = e.Settings as DeviceSettings;
      if (deviceSettings != null)
      {
        // A null IsOnline means the change did not concern online state, so the LED is left as it
        // is.
        if (deviceSettings.IsOnline != null)
        {
          DisplayDeviceValue();
        }
      }
    }

    private void DisplayDeviceValue()
    {
      // A local copy keeps the null check and the IsOnline read on the same reference even if
      // DeviceDriver is reassigned meanwhile.
      var device = _deviceDriver;
      SendToDisplays((device != null && device.IsOnline) ? LedValueEventArgs.On : LedValueEventArgs.Off);
    }
  }
}
