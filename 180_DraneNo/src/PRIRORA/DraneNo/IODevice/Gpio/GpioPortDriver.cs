namespace PRIRORA.DraneNo.IODevice.Gpio {
  using GpiIO;
  using PRIRORA.IODevice;
  using System.Linq;
  using global::DraneNo.IODevice.Gpio;
  using UtilsLib;

  /*!
\brief A class that describes a GPIO port device driver on a range-limited Dante device.

\details
The GpioPortDriver class implements a GPIO interface to a range-limited Dante device. Such devices may
have more than one GPIO port driver. For example 0 to n GPI module, and 0 to m GPO module.
  */
  public sealed class GpioPortDriver {

    /*!
\brief A read-only field that aggregates 0 to n DraneNo.IODevice.Gpio.InputDriver .

\details
The InputDriver class inherits from GpiIO.InputDriverBase . Exists iff there are Gpi Ports
The size of inputDrivers is 0 to n.
  */
    private readonly InputDriver[] inputDrivers;

    /*!
\brief A read-only field that aggregates 0 to m DraneNo.IODevice.Gpio.OutputDriver .

\details
The OutputDriver class inherits from GpiIO.OutputDriverBase . Exists iff there are Gpo Ports
The size of outputDrivers is 0 to m.
  */
    private readonly OutputDriver[] outputDrivers;

    /*!
    \brief Initializes a new instance of the GpioPortDriver class

    \details The constructor initializes the read-only fields. Creates DeviceIO driver collection
    for Gpio inputs and DeviceIO driver collection for Gpio outputs.

    \param deviceIOCollection A DeviceIOCollection that is a collection of a DeviceIO objects.
    \see PRIRORA.IODevice.DeviceIO
  */
    public GpioPortDriver(DeviceIOCollection deviceIOCollection) {
      // The collection must be non-null because both driver arrays are built from it here and
      // never rebuilt; the fields are read-only.
      PriroraAssert.Assert(deviceIOCollection != null, "deviceIOCollection != null");

      // Inputs are built before outputs, but neither depends on the other, so the order carries no
      // rule.
      inputDrivers = CreateInputDrivers(deviceIOCollection);
      outputDrivers = CreateOutputDrivers(deviceIOCollection);
    }

    /*!
    \brief Creates DraneNo.IODevice.Gpio.InputDriver of the Gpi input list.

    \details The method creates 1 to n DraneNo.IODevice.Gpio.InputDriver from the Gpi input list.

    \param deviceIOCollection A PRIRORA.IODevice.DeviceIOCollection that is a collection of a PRIRORA.IODevice.DeviceIO objects.
    \see PRIRORA.IODevice.DeviceIO
    \retval array of DraneNo.IODevice.Gpio.InputDriver, or null if there are no inputs
  */
    private static InputDriver[] CreateInputDrivers(DeviceIOCollection deviceIOCollection) {
      PriroraAssert.Assert(deviceIOCollection != null, "deviceIOCollection != null");

      // The sequence is materialised once so the emptiness check and the projection below see the
      // same items.
      var deviceIOList = deviceIOCollection.Inputs.ToArray();
      // An empty input list yields null rather than an empty array, so every reader of
      // inputDrivers has to null-check it.
      if (deviceIOList.Length == 0) {
        return null;
      }

      // One InputDriver per input DeviceIO, in collection order; each driver subscribes to its
      // switch parameter in its constructor.
      return deviceIOList.Select(deviceIO => new InputDriver(deviceIO)).ToArray();
    }

    /*!
    \brief Creates DraneNo.IODevice.Gpio.OutputDriver of the Gpo output list.

    \details The method creates 1 to n DraneNo.IODevice.Gpio.OutputDriver from the Gpo output list.

    \param deviceIOCollection A PRIRORA.IODevice.DeviceIOCollection that is a collection of a PRIRORA.IODevice.DeviceIO objects.
    \see PRIRORA.IODevice.DeviceIO
    \retval array of DraneNo.IODevice.Gpio.OutputDriver, or null if there are no outputs
  */
    private static OutputDriver[] CreateOutputDrivers(DeviceIOCollection deviceIOCollection) {
      PriroraAssert.Assert(deviceIOCollection != null, "deviceIOCollection != null");

      // The sequence is materialised once so the emptiness check and the projection below see the
      // same items.
      var deviceIOList = deviceIOCollection.Outputs.ToArray();
      // An empty output list yields null rather than an empty array, so every reader of
      // outputDrivers has to null-check it.
      if (deviceIOList.Length == 0) {
        return null;
      }

      // One OutputDriver per output DeviceIO, in collection order.
      return deviceIOList.Select(deviceIO => new OutputDriver(deviceIO)).ToArray();
    }

    /*!
    \brief Used to register sources and destinations with the provided GpiIO.GpiIoRegistry object.
    @param gpiIoRegistry A GpiIO.GpiIoRegistry object to register sources and destinations with.
  */
    public void RegisterRoutableIO(GpiIoRegistry gpiIoRegistry) {
      PriroraAssert.Assert(gpiIoRegistry != null, "gpiIoRegistry != null");

      // if inputDriver exists, register the input driver as a source
      if (inputDrivers != null) {
        // The null check above is required because CreateInputDrivers returns null, not an empty
        // array, when there are no inputs.
        foreach (var inputDriver in inputDrivers) {
          // Each input is keyed by its NetIO so the registry can expose it as a routable source.
          gpiIoRegistry.Sources.Register(inputDriver, inputDriver.DeviceIO.NetIO);
        }
      }

      // if outputDrivers exists, register the outputDrivers as destination
      if (outputDrivers != null) {
        // The null check above is required because CreateOutputDrivers returns null, not an empty
        // array, when there are no outputs.
        foreach (var outputDriver in outputDrivers) {
          // Each output is keyed by its NetIO so routed states reach UpdateHardware on this
          // driver.
          gpiIoRegistry.Dests.Register(outputDriver, outputDriver.DeviceIO.NetIO);
        }
      }
    }
  }
}
