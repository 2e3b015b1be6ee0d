namespace DraneNo.IODevice.Gpio {
  using PRIRORA.DraneNo.IODevice.Control;
  using PRIRORA.IODevice;
  using System.Diagnostics;
  using System.Linq;
  using PRIRORA.GpiIO;
  using PRIRORA.NetworkTypes.GpioLib;
  using PRIRORA.IONet;
  using PRIRORA.UtilsLib;
  using PRIRORA.Severity;

  /// <summary>
  /// Provides the implementation on output driver.
  /// </summary>
  sealed class OutputDriver : OutputDriverBase {
    private readonly SwitchDeviceParameter stateParameter;
    private readonly DeviceIO deviceIO;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="deviceIO">The deviceIO input</param>
    public OutputDriver(DeviceIO deviceIO)
      : base(1) {

      // The DeviceIO is kept so Index and the trace line can read its NetIO on every update.
      this.deviceIO = deviceIO;
      // Only the first switch parameter on the DeviceIO is used for writing output states.
      stateParameter = deviceIO.DeviceParameters.OfType<SwitchDeviceParameter>().FirstOrDefault();
    }

    /// <summary>
    /// Trace source
    /// </summary>
    static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.Gpio.OutputDriver", SourceLevels.Information);
    /// <summary>
    /// Gets the state parameter
    /// </summary>
    /// <value>The state parameter</value>
    private SwitchDeviceParameter StateParameter { get { return stateParameter; } }
    /// <summary>
    /// Gets the deviceIO object.
    /// </summary>
    /// <value>The deviceIO</value>
    public DeviceIO DeviceIO { get { return deviceIO; } }

    /// <summary>
    /// Gets the Gpo device IO index
    /// </summary>
    /// <value>The Gpo device IO index input</value>
    public override int Index { get { return DeviceIO.NetIO.Index; } }

    /// <summary>
    /// Method used to update Gpio output pins with applied states.
    /// </summary>
    protected override void UpdateHardware() {
      traceSource.TraceInformation("Updating Dante device address '{0}' GPO states with {1}", NetManager.Instance.Domains.Lookup(DeviceIO.NetIO.Address), this.States);
      //Updates the gpio output pins
      foreach (var gpio in this.States.GpioList.WhereNotNull()) {
        // Converts the 1-based pin number to a zero-based offset, e.g. pin 1 becomes 0.
        int iGpioNumber = gpio.Number - 1;
        // The driver has one pin, so only offset 0 passes; any other pin number is ignored.
        if (iGpioNumber >= 0 && iGpioNumber < 1) {
          // The on state is written as true and every other state as false.
          this.StateParameter.RequestSet(gpio.Status == Gpio.State.Set);
        }
      }
    }
  }
}
