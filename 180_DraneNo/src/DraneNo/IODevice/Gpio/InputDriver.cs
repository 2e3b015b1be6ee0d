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
  /// Provides the implementation on input driver.
  /// </summary>
  sealed class InputDriver : InputDriverBase {
    private readonly SwitchDeviceParameter stateParameter;
    private readonly DeviceIO deviceIO;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="deviceIO">The deviceIO input</param>
    public InputDriver(DeviceIO deviceIO)
      : base(1) {

      // The DeviceIO is kept so Index and the trace line can read its NetIO on every update.
      this.deviceIO = deviceIO;
      // Only the first switch parameter is used; when there is none, StateParameter stays null and
      // no updates are subscribed.
      stateParameter = deviceIO.DeviceParameters.OfType<SwitchDeviceParameter>().FirstOrDefault();

      // Without a switch parameter this driver never receives events and so never applies states.
      if (StateParameter != null) {
        StateParameter.ValueUpdated += OnStateValueUpdated;
      }
    }

    /// <summary>
    /// Trace source
    /// </summary>
    static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.Gpio.InputDriver", SourceLevels.Information);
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
    /// Gets the Gpi device IO index
    /// </summary>
    /// <value>The Gpi device IO index input</value>
    public override int Index { get { return DeviceIO.NetIO.Index; } }

    /// <summary>
    /// Event method on the state parameter to update the gpi input pins
    /// </summary>
    /// <param name="sender">The sender input</param>
    /// <param name="e">The e input</param>
    private void OnStateValueUpdated(object sender, System.EventArgs e) {
      // Logs the current States before the new value is applied, so the trace shows the value
      // being replaced.
      traceSource.TraceInformation("Received GPI Input data from Dante device address '{0}' {1}", NetManager.Instance.Domains.Lookup(DeviceIO.NetIO.Address), this.States);
      // Each update is pushed as a one-pin collection, matching the single pin passed to the base
      // constructor.
      base.ApplyStates(ToGpioCollection());
    }

    /// <summary>
    /// Method to update state.
    /// </summary>
    /// <returns>The to gpio collection</returns>
    private GpioCollection ToGpioCollection() {
      // The pin is numbered 1, so pin numbering here starts at 1, not 0.
      return new GpioCollection(
          new Gpio(
            1,
            this.StateParameter.FormattedValue ? Gpio.State.Set : Gpio.State.NotSet));
    }
  }
}
