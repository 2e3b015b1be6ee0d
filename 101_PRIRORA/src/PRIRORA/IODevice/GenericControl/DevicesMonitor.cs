/*
 * Keeps one DeviceController per hosting index of a device host and attaches or detaches drivers
 * as devices are integrated or removed. The constructor asserts its inputs, creates host-wide
 * functions and subscribes to the collection's events, then connects devices already present. On
 * disconnect, a controller stays in the dictionary with its Device set to null, so a later device
 * at the same index reuses it. Every dictionary access holds a lock on _controllers. The virtual
 * hooks run after that lock is released.
 */
using System.Collections.Generic;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
  public class DevicesMonitor
  {
    private static readonly SeverityTraceSource
      Tracer = new SeverityTraceSource("DevicesMonitor");

    private readonly AssignerRegularity _deviceRegularity;

    /// <summary>
    /// The key is the driver's IndexOnHost.
    /// </summary>
    private readonly Dictionary<int, DeviceController> _controllers =
      new Dictionary<int, DeviceController>();

    public DevicesMonitor(IHostsDevices devicesHost,
      AssignerRegularity deviceRegularity)
    {
      PriroraAssert.Assert(devicesHost != null);
      PriroraAssert.Assert(deviceRegularity != AssignerRegularity.Disabled);

      _deviceRegularity = deviceRegularity;
      DeployHostFunctions(devicesHost);

      var deviceCollection = devicesHost.HostedDevices;
      // The subscription comes before the loop. A device integrated in between may be connected
      // twice, which ConnectDevice absorbs by reusing that index's controller.
      deviceCollection.HostedDeviceIntegrated += DeviceConnected;
      deviceCollection.RemovedDevice += DeviceDisconnected;

      foreach (var device in deviceCollection)
        ConnectDevice(device);
    }

    public HashSet<int> ControlledIndices
    {
      get
      {
        lock (_controllers)
        {
          // The keys are copied under the lock so callers can enumerate them without holding it.
          // Indices whose devices were removed are still included.
          return new HashSet<int>(_controllers.Keys);
        }
      }
    }

    public DeviceController GetDeviceControllerForHostingIndex(int hostingIndex)
    {
      DeviceController controller = null;
      lock (_controllers)
      {
        // An unknown index gives null. A removed device's index still gives its controller, whose
        // Device is null.
        if (_controllers.ContainsKey(hostingIndex))
          controller = _controllers[hostingIndex];
      }
      return controller;
    }

    private static void DeployHostFunctions(IHostsDevices hostsDevices)
    {
      PriroraAssert.Assert(hostsDevices != null);

      var deviceManager = hostsDevices;
      var deploymentRegularity = AssignerRegularity.Always;

      // No reference is kept here. The firmware function below stays reachable through the
      // handlers it registers on HostedDevices.
      new SupportedDeviceClassificationsAssignerFunction
        (deploymentRegularity, 0, 0, deviceManager);

      new DeviceFirmwareAssignerFunction
      (deploymentRegularity, 0, 0, deviceManager.HostedDevices);

    }

    private void ConnectDevice(DeviceDriverBase driver)
    {
      PriroraAssert.Assert(driver != null);

      var key = driver.IndexOnHost;
      lock (_controllers)
      {
        DeviceController controller;
        if (!_controllers.TryGetValue(key, out controller))
        {
          controller = BuildController(key);
        }
        // A driver connecting at an index that already has a controller replaces whatever device
        // that controller held.
        controller.Device = driver;
        _controllers[key] = controller;
      }
      // The hook runs outside the lock, so overrides do not block dictionary access.
      HandleControllerConnected(driver);
    }

    private void DisconnectDevice(DeviceDriverBase driver)
    {
      PriroraAssert.Assert(driver != null);
      var key = driver.IndexOnHost;
      lock (_controllers)
      {
        DeviceController controller;
        if (!_controllers.TryGetValue(key, out controller))
        {
          // An unknown index is logged and returns without calling the disconnect hook.
          Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Attempted to disconnect unknown device {0}", driver);
          return;
        }
        // The controller is kept for reuse when a device later connects at the same index.
        controller.Device = null;
      }
      HandleControllerDisconnected(driver);
    }

    private DeviceController BuildController(ushort index)
    {
      return new DeviceController(_deviceRegularity, index);
    }

    /// <summary>
    /// The base only asserts; derived monitors can override it to react after the controller has
    /// been updated.
    /// </summary>
    protected virtual void HandleControllerConnected
      (DeviceDriverBase deviceDriver)
    {
      PriroraAssert.Assert(deviceDriver != null);
    }

    protected virtual void HandleControllerDisconnected
      (DeviceDriverBase deviceDriver)
    {
      PriroraAssert.Assert(deviceDriver != null);
    }

    private void DeviceConnected
      (object sender, DeviceEventArgs e)
    {
      Tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, string.Format("{0} integrated", e.DeviceDriver.Classification));
      ConnectDevice(e.DeviceDriver);
    }

    private void DeviceDisconnected
      (object sender, DeviceEventArgs e)
    {
      Tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, string.Format("{0} removed", e.DeviceDriver.Classification));
      DisconnectDevice(e.DeviceDriver);
    }
  }
}
