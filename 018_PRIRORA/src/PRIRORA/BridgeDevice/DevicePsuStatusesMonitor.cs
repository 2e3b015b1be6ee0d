/*
 * Maintains one PSU-status assigner function per BlacklightPort regular and binds each to the
 * device the detector reports for that port. The constructor stores the name and subscribes to the
 * detect, configuration-change and removal events, then builds the table keyed by each function's
 * Regular. Detection and configuration changes both call AssignDeviceDriver, which matches the
 * configuration's TdmPortNumber against that key. Removal clears the device from every function
 * that holds it.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DualDomainRouting;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;

namespace PRIRORA.BridgeDevice {
    public abstract class DevicePsuStatusesMonitor<TDeviceConfiguration> where TDeviceConfiguration: ISpecifiesDualDomainDevice {
        private string functionName;
        private const AssignerRegularity assignerRegularity = AssignerRegularity.BlacklightPort;
        private readonly Dictionary<int, DevicePsuStatusesAssignerFunction> assignerFunctions;

        protected DevicePsuStatusesMonitor(ConfiguredDeviceDetector configuredDeviceDetector, string functionName) {
            // This is set before the table is built, because CreateFunctionId reads FunctionName
            // for every id.
            FunctionName = functionName;

            configuredDeviceDetector.DetectedConfiguredDevice += OnDetectedConfiguredDevice;
            configuredDeviceDetector.DeviceConfigurationChanged += OnDeviceConfigurationChanged;
            configuredDeviceDetector.PreConfiguredDeviceRemoved += OnPreConfiguredDeviceRemoved;

            assignerFunctions = BuildAssignerFunctions();
        }

        /// <summary>
        /// Setting this after construction does not rename functions that are already built, since
        /// each FunctionId received the string at build time.
        /// </summary>
        protected string FunctionName {
            get { return functionName; }
            set { functionName = value; }
        }

        private Dictionary<int, DevicePsuStatusesAssignerFunction> BuildAssignerFunctions() {
            // ToDictionary throws ArgumentException if two functions report the same Regular, so
            // duplicate regulars abort construction.
            return assignerRegularity.AllRegulars().Select(CreateFunctionId)
                .Select(functionId => new DevicePsuStatusesAssignerFunction(functionId))
                .ToDictionary(function => function.Regular, function => function);
        }

        private FunctionId CreateFunctionId(int regular) {
            // Every id shares the name and the regularity and differs only in its regular.
            return new FunctionId(FunctionName, AssignerRegularity.BlacklightPort, regular, 0);
        }

        private void AssignDeviceDriver(ConfiguredDualDomainDeviceEventArgs eventArgs) {
            var deviceConfiguration = (TDeviceConfiguration) eventArgs.DeviceConfiguration;
            DevicePsuStatusesAssignerFunction assignerFunction;

            // Ports with no matching key are ignored, and a match replaces any previous driver.
            if (assignerFunctions.TryGetValue(deviceConfiguration.TdmPortNumber, out assignerFunction)) {
                assignerFunction.DeviceDriver = eventArgs.DanteDevice;
            }
        }

        private void OnDetectedConfiguredDevice(object sender, ConfiguredDualDomainDeviceEventArgs eventArgs) {
            AssignDeviceDriver(eventArgs);
        }

        private void OnDeviceConfigurationChanged(object sender, ConfiguredDualDomainDeviceEventArgs eventArgs) {
            AssignDeviceDriver(eventArgs);
        }

        private void OnPreConfiguredDeviceRemoved(object sender, DanteDeviceEventArgs eventArgs) {
            // Every function holding this device is cleared, even if several ports share it.
            foreach (var assigner in assignerFunctions.Values.Where(function => function.DeviceDriver == eventArgs.DanteDevice)) {
                assigner.DeviceDriver = null;
            }
        }
    }
}
