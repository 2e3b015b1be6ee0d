namespace DanteHC.Bridge
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using PRIRORA.DanteHC.Bridge.Config;
    using PRIRORA.DanteHC.Bridge.Functions;
    using PRIRORA.DanteHC.Driver;
    using PRIRORA.IODevice.GenericControl;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Class which handles Name functions for Bridge
    /// </summary>
    [Export(typeof(IDanteHcInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class DanteHcDeviceNameFunctionsManager : IDanteHcInitComponent
    {
        private const string FunctionGenerator = "DanteHcDeviceName";

        private readonly Dictionary<int, DanteHcDeviceNameAssignerFunction> functions;

        /// <summary>
        /// Subscribes to configuration changes before building the functions, so any change made
        /// afterwards refreshes the name displays.
        /// </summary>
        [ImportingConstructor]
        private DanteHcDeviceNameFunctionsManager()
        {
            var configuration = HcDevicesConfigurationProvider.GlobalConfiguration;
            configuration.ConfigurationChanged += this.OnConfigurationChanged;

            // One name function per single port, keyed by that port number; the handlers and
            // display lookups below rely on that key.
            this.functions = new DeviceFunctionsDictionaryBuilder<DanteHcDeviceNameAssignerFunction>(DanteHcDeviceNameFunctionsManager.FunctionGenerator, AssignerRegularity.SinglePort).BuildFunctions(this.CreateFunction);
            foreach (var function in this.functions.Values)
            {
                function.InputReceived += this.OnInputReceived;
            }

            this.UpdateDisplays();
        }

        private void OnInputReceived(object sender, TextValueEventArgs e)
        {
            if (sender is DanteHcDeviceNameAssignerFunction function)
            {
                // The function's Regular value is taken as the Blacklight port number of the
                // device being renamed.
                var portNumber = function.Regular;
                var deviceName = e.TxtValue;
                var globalConfig = HcDevicesConfigurationProvider.GlobalConfiguration;
                // A port with no stored configuration has nothing to rename, so the input is ignored.
                var deviceConfig = globalConfig.GetConfigurationAtBlacklightPortNumber(portNumber);
                if (deviceConfig == null)
                {
                    return;
                }
                // Only the name changes; location and both channel ranges are carried over from
                // the current configuration.
                globalConfig.UpdateDeviceConfiguration(new DeviceConfiguration(portNumber, deviceName, deviceConfig.Location, deviceConfig.DualDomainChannels, deviceConfig.DualDomainOutputs, false));
            }
        }

        private DanteHcDeviceNameAssignerFunction CreateFunction(FunctionId functionId) => new DanteHcDeviceNameAssignerFunction(functionId);

        private void OnConfigurationChanged(object sender, EventArgs e) => this.UpdateDisplays();

        /// <summary>
        /// Ports with configuration but no matching function are skipped, and ports with a function
        /// but no configuration are left untouched.
        /// </summary>
        private void UpdateDisplays()
        {
            var devicesByPortNumber = HcDevicesConfigurationProvider.GlobalConfiguration.DevicesByPortNumber;
            foreach (var portNumber in devicesByPortNumber.Keys)
            {
                if (this.functions.ContainsKey(portNumber))
                {
                    this.functions[portNumber].SendToDisplays(new TextValueEventArgs(devicesByPortNumber[portNumber].DeviceName));
                }
            }
        }
    }
}
