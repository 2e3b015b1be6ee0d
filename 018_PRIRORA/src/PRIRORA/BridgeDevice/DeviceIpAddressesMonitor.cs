/*
 * Keeps a table of assigner functions and points each one at the device the detector currently
 * reports for its port. The constructor subscribes to the detector's detect, configuration-change
 * and removal events, then fills the table through a builder given the name and the BlacklightPort
 * regularity. Detection and configuration changes both go through AssignDeviceDriver, which looks
 * up a function by the configuration's TdmPortNumber and stores the event's device there. The
 * table is the only state the handlers share.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DualDomainRouting;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;

namespace PRIRORA.BridgeDevice {
    public abstract class DeviceIpAddressesMonitor<TDeviceConfiguration> where TDeviceConfiguration: ISpecifiesDualDomainDevice {
        /// <summary>
        /// Keys come from the builder, and lookups match them against TdmPortNumber, so a port with
        /// no entry is silently skipped.
        /// </summary>
        private readonly Dictionary<int, DeviceIpAddressesAssignerFunction> assignerFunctions;

        protected DeviceIpAddressesMonitor(ConfiguredDeviceDetector configuredDeviceDetector, string name) {
            configuredDeviceDetector.DetectedConfiguredDevice += OnDetectedConfiguredDevice;
            configuredDeviceDetector.PreConfiguredDeviceRemoved += OnPreConfiguredDeviceRemoved;
            configuredDeviceDetector.DeviceConfigurationChanged += OnDeviceConfigurationChanged;

            assignerFunctions = new DeviceFunctionsDictionaryBuilder<DeviceIpAddressesAssignerFunction>(name, AssignerRegularity.BlacklightPort)
                .BuildFunctions(CreateAssignerFunction);
        }

        private DeviceIpAddressesAssignerFunction CreateAssignerFunction(FunctionId assignerFunction) {
            return new DeviceIpAddressesAssignerFunction(assignerFunction);
        }

        private void OnDetectedConfiguredDevice(object sender, ConfiguredDualDomainDeviceEventArgs eventArgs) {
            AssignDeviceDriver(eventArgs);
        }

        private void OnPreConfiguredDeviceRemoved(object sender, DanteDeviceEventArgs eventArgs) {
            // Matches by device reference, so every function holding this device is
            // cleared.
            foreach (var damAssigner in assignerFunctions.Values.Where(assigner => assigner.DeviceDriver == eventArgs.DanteDevice)) {
                damAssigner.DeviceDriver = null;
            }
        }

        private void OnDeviceConfigurationChanged(object sender, ConfiguredDualDomainDeviceEventArgs eventArgs) {
            AssignDeviceDriver(eventArgs);
        }

        private void AssignDeviceDriver(ConfiguredDualDomainDeviceEventArgs assignerFunction) {
            // The cast throws InvalidCastException if the configuration is not of the subclass's
            // TDeviceConfiguration type.
            var deviceConfiguration = (TDeviceConfiguration) assignerFunction.DeviceConfiguration;
            DeviceIpAddressesAssignerFunction function;

            if (assignerFunctions.TryGetValue(deviceConfiguration.TdmPortNumber, out function)) {
                // This overwrites any earlier driver for this port, and the functions of other
                // ports are left untouched.
                function.DeviceDriver = assignerFunction.DanteDevice;
            }
        }
    }
}
