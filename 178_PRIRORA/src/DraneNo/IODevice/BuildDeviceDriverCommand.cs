using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Diagnostics;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Diagnostic command to build device driver, and add it to Ion Net.
    /// </summary>
    [Export(typeof(IDeviceCommand))]
    internal sealed class BuildDeviceDriverCommand : IDeviceCommand
    {
        /// <summary>
        /// The command's name.
        /// </summary>
        private const string CommandName = "BuildDevice";

        /// <summary>
        /// The command's description.
        /// </summary>
        private const string CommandDescription = "Builds a device driver with the provided name and classification, and registers it into the system.";

        /// <summary>
        /// The device driver builder instance.
        /// </summary>
        private readonly OfflineDeviceDriversBuilder deviceDriverBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildDeviceDriverCommand"/> class.
        /// </summary>
        /// <param name="deviceDriverBuilder">The device driver builder to use for building.</param>
        [ImportingConstructor]
        public BuildDeviceDriverCommand(OfflineDeviceDriversBuilder deviceDriverBuilder)
        {
            this.deviceDriverBuilder = deviceDriverBuilder;
        }

        #region Argument Definitions

        /// <summary>
        /// The name of the device to be created.
        /// </summary>
        private static readonly MandatoryArgument DeviceNameArgument = new MandatoryArgument("deviceName", "Name to be given to the device.");

        /// <summary>
        /// Device classification to be used to create the new device.
        /// </summary>
        private static readonly MandatoryArgument ClassificationArgument = new MandatoryArgument("classification", "Classification of the device. Use SUPportedCLaSsifications command to see the supported classifications.");

        #endregion Argument Definitions

        /// <summary>
        /// Builds a diagnostic command that creates a new device driver with the provided classification and name.
        /// </summary>
        /// <returns>The diagnostic CmdBase.</returns>
        public CmdBase BuildCmd()
        {
            // Both arguments are mandatory, and they are given in order: name first, then
            // classification.
            return new Cmd(CommandName, CommandDescription, BuildDevice, new[] { DeviceNameArgument, ClassificationArgument });
        }

        /// <summary>
        /// Builds a diagnostic command that creates a new device driver with the provided classification and name.
        /// </summary>
        /// <param name="cmdArgs">The commands arguments.</param>
        private void BuildDevice(UserArgumentValues cmdArgs)
        {
            string deviceName;
            string deviceClassificationString;
            // The classification is read only if the name was read; if either is missing, the
            // invalid-arguments message is shown.
            if (cmdArgs.GetValueForArgument(DeviceNameArgument.Name, out deviceName) && cmdArgs.GetValueForArgument(ClassificationArgument.Name, out deviceClassificationString))
            {
                // A Classification is built from the raw string, so matching it against the
                // supported keys relies on Classification equality.
                var deviceClassification = new Classification(deviceClassificationString);

                // Unsupported classifications are rejected before the builder is called, so the
                // builder only sees types that have a registered factory.
                if (GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications.ContainsKey(deviceClassification))
                {
                    // The name must be unique among all hosts; the comparison is case-sensitive
                    // and culture-invariant (ordinal string Equals).
                    if (NetManager.Instance.Hosts.AllHosts.Any(delegate (Host host) { return host.Name.Equals(deviceName); }))
                    {
                        Console.WriteLine("Device name is already used.");
                        return;
                    }

                    // The builder may return null; nothing else reports why.
                    var deviceDriver = deviceDriverBuilder.BuildDeviceDriverFromSettings(new DeviceSettings { Name = deviceName, Classification = deviceClassification });
                    if (deviceDriver == null)
                    {
                        Console.WriteLine("It was not possible to build a device driver with the provided arguments.");
                        return;
                    }

                    // Offline devices have no real clock, so a fixed 48 kHz rate is forced for
                    // them.
                    deviceDriver.ForceOfflineSampleRate(SampleRate.Rate48KHZ);

                    return;
                }

                Console.WriteLine("Invalid classification. Use SUPportedCLaSsifications command to see the supported classifications.");
                return;
            }

            Console.WriteLine("Invalid arguments provided.");
        }
    }
}
