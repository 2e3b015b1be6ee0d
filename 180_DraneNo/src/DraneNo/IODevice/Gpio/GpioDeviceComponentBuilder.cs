namespace DraneNo.IODevice.Gpio {
  using PRIRORA.GpiIO;
  using PRIRORA.IODevice;
  using System.ComponentModel.Composition;
  using PRIRORA.DraneNo.IODevice;
  using PRIRORA.DraneNo.IODevice.Construction;
  using PRIRORA.DraneNo.IODevice.Control;
  using PRIRORA.DraneNo.IODevice.Gpio;
  using PRIRORA.DraneNo.IODevice.Routing.Streaming;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// The GpioDeviceComponentBuilder is the builder class exported to the Mef components, creating GPI/O drivers for integrated devices.
  /// </summary>
  [Export(typeof(DeviceComponentBuilder))]
  sealed class GpioDeviceComponentBuilder : DeviceComponentBuilder {
    /// <summary>
    /// The shared registry instance is captured once and used for every device that integrates
    /// later.
    /// </summary>
    private readonly GpiIoRegistry gpiIoRegistry;

    /// <summary>
    /// The Constructor gets GpiIoRegistry
    /// </summary>
    private GpioDeviceComponentBuilder()
      : base() {
      // The builder is created by MEF through the Export, so it takes no constructor arguments.
      gpiIoRegistry = GpiIoRegistry.Instance;
    }

    /// <summary>
    /// The HandleDeviceIntegrated method inherits from the DeviceComponentBuilder which is aware of all the IODevice to start creating GPI/O Drivers.
    /// </summary>
    /// <param name="danteDeviceDriver">The danteDeviceDriver passed in know for passing down GPI and GPO deviceIO for creating GPI and GPO driver list.</param>
    protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver) {
      // Call BaseClass
      base.HandleDeviceIntegrated(danteDeviceDriver);

      // Get the collection for GPI/O
      var subHostDeviceIO = danteDeviceDriver.GetDeviceIOCollection(SubHostId.Gpi);
      // Devices with no GPIO sub-host return null and get no drivers.
      if (subHostDeviceIO != null) {
        // The port driver is not stored; the registry registrations are what keep its drivers
        // reachable.
        new GpioPortDriver(subHostDeviceIO).RegisterRoutableIO(gpiIoRegistry);
      }
    }
  }
}
