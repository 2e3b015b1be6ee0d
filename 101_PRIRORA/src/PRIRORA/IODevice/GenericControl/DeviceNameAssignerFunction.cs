/*
 * Shows a device's name as a text box and renames the device when text input arrives. Assigning
 * DeviceDriver moves the NameChanged subscription to the new driver, recalculates validity and
 * displays the new name. Every later NameChanged event redisplays it. All driver access goes
 * through the DoWithDeviceDriver helpers, which do nothing, or return the default value, when no
 * driver is attached.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// An Assigner function that is hosted per device and shows the device's name.
  /// </summary>
  public class DeviceNameAssignerFunction :
    AssignerFunction, IDeviceControlComponent
  {
    /// <summary>
    /// Default <see cref="DeviceNameAssignerFunction.Factory"/>.
    /// </summary>
    public class Factory : IBuildsDeviceControlComponent
    {
      /// <summary>
      /// This name becomes the FunctionId name, combined with the given regularity and regular and
      /// an index of 0.
      /// </summary>
      private const string LegendID = "DeviceName";

      IDeviceControlComponent IBuildsDeviceControlComponent.
        Build(AssignerRegularity regularity, int regular)
      {
        return new DeviceNameAssignerFunction
          (new FunctionId(LegendID, regularity, regular, 0));
      }
    }

    /// <summary>
    /// Internal trace source.
    /// </summary>
    private static readonly SeverityTraceSource Tracer =
      new SeverityTraceSource("DeviceNameAssignerFunction",
        SourceLevels.Information);

    private DeviceDriverBase _deviceDriver;

    /// <summary>
    /// Constructor for <see cref="DeviceNameAssignerFunction"/>.
    /// </summary>
    /// <param name="id">This function's ID.</param>
    public DeviceNameAssignerFunction(FunctionId id)
      : base(id, DisplayAs.TextBox, null,
             InputValidity.NoHardware, OutputValidity.NoHardware,
             DisplayUnits.Always, LedColourType.Normal, true)
    {
    }

    /// <summary>
    /// The device driver which created this function.
    /// </summary>
    public DeviceDriverBase DeviceDriver
    {
      get { return _deviceDriver; }
      set
      {
        // Assigning the same driver again returns early, so NameChanged is not subscribed twice.
        if (value == _deviceDriver)
        {
          return;
        }

        // The order matters: unsubscribe from the old driver before the swap and subscribe to the
        // new one after it. Otherwise the old driver would keep triggering redisplays.
        DoWithDeviceDriver(UnsubscribeFromDevice);
        _deviceDriver = value;
        DoWithDeviceDriver(SubscribeToDevice);

        // RecalcValidity reads DeviceName from the new driver, so it must run after the
        // assignment.
        RecalcValidity();
        // With a null driver nothing is sent, so the last displayed name stays on the displays.
        DisplayNewName();
      }
    }

    private string DeviceName
    {
      // This is null both when no driver is attached and when the driver's Name is null.
      // RecalcValidity treats both cases as NoHardware.
      get { return DoWithDeviceDriver(d => d.Name); }
    }

    #region Private functions

    private TDoWithDeviceDriver DoWithDeviceDriver<TDoWithDeviceDriver>
      (Func<DeviceDriverBase, TDoWithDeviceDriver> func)
    {
      var device = _deviceDriver;
      if (device != null)
      {
        return func(device);
      }
      // For the string used by DeviceName this default is null.
      return default(TDoWithDeviceDriver);
    }

    private void DoWithDeviceDriver(Action<DeviceDriverBase> action)
    {
      var device = _deviceDriver;
      if (device != null)
      {
        action(device);
      }
    }

    /// <summary>
    /// Called by base class with new text values.
    /// </summary>
    /// <param name="e">New value.</param>
    protected override void Input(ValueEventArgs e)
    {
      var textValueEventArgs = e as TextValueEventArgs;
      // Input that is not text, such as a refresh value, is ignored.
      if (textValueEventArgs == null) { return; }

      DoWithDeviceDriver(device =>
      {
        // The message is logged before the assignment, so it records the old name next to the new
        // one.
        Tracer.TraceEvent(TraceEventType.Information,
          0,
          "Renaming device driver's name from {0} to {1}",
          device.Name, textValueEventArgs.TxtValue);
        // The assignment is returned only so the lambda matches the Func overload. The result is
        // discarded.
        return device.Name = textValueEventArgs.TxtValue;
      });
    }

    private void RecalcValidity()
    {
      if (DeviceName != null)
      {
        SetInputValidity(InputValidity.Valid, false);
        SetOutputValidity(OutputValidity.Valid, false);
      }
      else
      {
        SetInputValidity(InputValidity.NoHardware, false);
        SetOutputValidity(OutputValidity.NoHardware, false);
      }
      PrepareAgain();
    }

    private void DisplayNewName()
    {
      DoWithDeviceDriver(DisplayDeviceName);
    }

    private void OnDeviceNameChanged(object sender, EventArgs e)
    {
      DisplayNewName();
    }

    private void UnsubscribeFromDevice(DeviceDriverBase device)
    {
      device.NameChanged -= OnDeviceNameChanged;
    }

    private void SubscribeToDevice(DeviceDriverBase device)
    {
      device.NameChanged += OnDeviceNameChanged;
    }

    private void DisplayDeviceName(DeviceDriverBase device)
    {
      // The driver's current Name is sent whatever its value, including null.
      SendToDisplays(new TextValueEventArgs(device.Name));
    }
    #endregion Private functions
  }
}
