/*
 * Keeps one device-name function per Blacklight port in step with the global device configuration.
 * The constructor subscribes to configuration changes, builds the functions, hooks their text
 * input and pushes the current names to their displays. A typed name replaces that port's
 * configuration with a new one that keeps the location and both channel ranges. Each configuration
 * change pushes every configured name back to the displays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Bridge.Functions;
using PRIRORA.DanteHC.Driver;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IDanteHcInitComponent))]
    internal class DanteHcDeviceNameFunctionsManager : IDanteHcInitComponent
    {
        private const string functionStem = "DanteHcDeviceName";

        /// <summary>
        /// Keyed by Blacklight port number, because the builder uses BlacklightPort regularity.
        /// </summary>
        private readonly Dictionary<int, DanteHcDeviceNameAssignerFunction> functionsByPortNumber;

        [ImportingConstructor]
        private DanteHcDeviceNameFunctionsManager()
        {
            // The handler is never unsubscribed, so this shared part stays attached to the global
            // configuration for as long as that configuration lives.
            HcDevicesConfigurationProvider.GlobalConfiguration.ConfigurationChanged += OnConfigurationChanged;

            this.functionsByPortNumber =
                new DeviceFunctionsDictionaryBuilder<DanteHcDeviceNameAssignerFunction>(functionStem, AssignerRegularity.BlacklightPort).BuildFunctions
                    (this.CreateFunction);
            foreach (var f in this.functionsByPortNumber.Values)
            {
                f.InputReceived += this.OnDeviceNameInput;
            }

            this.UpdateDisplays();
        }

        private void OnDeviceNameInput(object sender, TextValueEventArgs e)
        {
            var function = sender as DanteHcDeviceNameAssignerFunction;
            // Input from any sender that is not a name assigner function is ignored.
            if (function == null)
            {
                return;
            }

            // The function's Regular value is used as the Blacklight port number whose
            // configuration gets renamed.
            var portNumber = function.Regular;
            var deviceName = e.TxtValue;
            var globalConfiguration = HcDevicesConfigurationProvider.GlobalConfiguration;
            var currentConfiguration =
                globalConfiguration.GetConfigurationAtBlacklightPortNumber(portNumber);
            // A name typed for a port with no configuration is dropped, and no new configuration
            // is created for it.
            if (currentConfiguration == null)
            {
                return;
            }
            // A new configuration is built rather than the old one changed. Only the name differs,
            // so location, input channels and outputs carry over as they are.
            var newConfiguration = new DeviceConfiguration(
                                            portNumber,
                                            deviceName, 
                                            currentConfiguration.Location, 
                                            currentConfiguration.DualDomainChannels, 
                                            currentConfiguration.DualDomainOutputs);
            globalConfiguration.UpdateDeviceConfiguration(newConfiguration);
        }

        private DanteHcDeviceNameAssignerFunction CreateFunction(FunctionId functionId)
        {
            return new DanteHcDeviceNameAssignerFunction(functionId);
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            this.UpdateDisplays();
        }

        private void UpdateDisplays()
        {
            var devicesByPortNumber = HcDevicesConfigurationProvider.GlobalConfiguration.DevicesByPortNumber;
            // Only configured ports are visited. A function whose port has no configuration keeps
            // whatever its display already shows.
            foreach (var portNumber in devicesByPortNumber.Keys)
            {
                if (this.functionsByPortNumber.ContainsKey(portNumber))
                {
                    this.functionsByPortNumber[portNumber]
                        .SendToDisplays(
                        new TextValueEventArgs(devicesByPortNumber[portNumber].DeviceName));
                }
            }
        }
    }
}
