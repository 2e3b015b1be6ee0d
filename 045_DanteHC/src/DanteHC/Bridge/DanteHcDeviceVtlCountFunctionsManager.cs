/*
 * Manages input and output VTL count functions for each Blacklight port. A count entered on a
 * function becomes a channel range ending at channel 512 and is written back into that port's
 * global device configuration. Configuration changes push the ranges' starting offsets to every
 * matching function's display. The constructor subscribes first, builds both function sets with
 * BlacklightPort regularity, hooks ValueEntered on each, and then fills the displays once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Driver;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace DanteHC.Bridge
{
    [Export(typeof (IDanteHcInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class DanteHcDeviceVtlCountFunctionsManager : IDanteHcInitComponent
    {
        private const string inputFunctionStem = "DanteHcDeviceInputVtlCount";
        private const string outputFunctionStem = "DanteHcDeviceOutputVtlCount";
        
        /// <summary>
        /// Separate maps let each port have an input function and an output function. Both are
        /// keyed by Blacklight port number.
        /// </summary>
        private readonly Dictionary<int, DanteHcAssistantSetFunction> inputFunctionsByPortNumber;
        private readonly Dictionary<int, DanteHcAssistantSetFunction> outputFunctionsByPortNumber;

        /// <summary>
        /// Static, so every instance writes to one trace source under this class name.
        /// </summary>
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DanteHcDeviceVtlCountFunctionsManager");

        [ImportingConstructor]
        private DanteHcDeviceVtlCountFunctionsManager()
        {
            // Never unsubscribed, so the shared part follows the configuration for its whole
            // lifetime.
            HcDevicesConfigurationProvider.GlobalConfiguration.ConfigurationChanged += OnConfigurationChanged;

            this.inputFunctionsByPortNumber = new DeviceFunctionsDictionaryBuilder<DanteHcAssistantSetFunction>(inputFunctionStem, AssignerRegularity.BlacklightPort).BuildFunctions(this.CreateInputFunction);
            this.outputFunctionsByPortNumber = new DeviceFunctionsDictionaryBuilder<DanteHcAssistantSetFunction>(outputFunctionStem, AssignerRegularity.BlacklightPort).BuildFunctions(this.CreateOutputFunction);
            foreach (var valVtlCountFunction in this.inputFunctionsByPortNumber.Values)
            {
                valVtlCountFunction.ValueEntered += this.OnVtlCountInput;
            }
            foreach (var valVtlCountFunction in this.outputFunctionsByPortNumber.Values)
            {
                valVtlCountFunction.ValueEntered += this.OnVtlCountInput;
            }
            
            this.UpdateDisplays();
        }

        /// <summary>
        /// Input and output functions share this handler. The entry's Direction tells them apart.
        /// </summary>
        private void OnVtlCountInput(object sender, VtlCountEntry e)
        {
            this.ApplyVtlCount(e.BlacklightPortNumber, e.VtlCount, e.Direction);
        }

        private void ApplyVtlCount(int portNumber, ushort vtlCount, AssistantSetTarget direction)
        {
            // 512 is the top of the channel range. Larger counts are traced as errors and change
            // nothing, while 512 itself gives offset 0.
            if (vtlCount > 512)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    string.Format("Invalid VTL count specified: {0}", vtlCount));
                return;
            }

            // Example: a count of 100 gives offset 412, so the range starts at 412 and its 100
            // channels end at 512.
            var startingChannelOffset = 512 - vtlCount;
            var globalConfiguration = HcDevicesConfigurationProvider.GlobalConfiguration;
            var currentConfiguration =
                globalConfiguration.GetConfigurationAtBlacklightPortNumber(portNumber);
            // Input functions are created with Primary, so that direction replaces
            // DualDomainChannels and any other direction replaces DualDomainOutputs. Name and
            // location are kept either way.
            var newConfiguration =
                direction == AssistantSetTarget.Primary
                ? new DeviceConfiguration(
                        portNumber,
                        currentConfiguration.DeviceName,
                        currentConfiguration.Location,
                        new DualDomainChannelsConfiguration((ushort)startingChannelOffset, vtlCount),
                        currentConfiguration.DualDomainOutputs)
                : new DeviceConfiguration(
                        portNumber,
                        currentConfiguration.DeviceName,
                        currentConfiguration.Location,
                        currentConfiguration.DualDomainChannels,
                        new DualDomainChannelsConfiguration((ushort)startingChannelOffset, vtlCount)
                        );
            // The configuration is replaced, not edited in place.
            globalConfiguration.UpdateDeviceConfiguration(newConfiguration);
        }

        private DanteHcAssistantSetFunction CreateFunction(FunctionId functionId, AssistantSetTarget direction)
        {
            return new DanteHcAssistantSetFunction(functionId, direction);
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            this.UpdateDisplays();
        }

        private void UpdateDisplays()
        {
            var deviceConfigurationsByBlacklightPortNumber = HcDevicesConfigurationProvider.GlobalConfiguration.DevicesByPortNumber;
            // Only ports that have a configuration are refreshed. A port that has functions but no
            // configuration keeps its old display value.
            foreach (var portNumber in deviceConfigurationsByBlacklightPortNumber.Keys)
            {
                if (this.inputFunctionsByPortNumber.ContainsKey(portNumber))
                {
                    this.inputFunctionsByPortNumber[portNumber]
                        .SendToDisplays(new IntValueEventArgs(
                            (int)deviceConfigurationsByBlacklightPortNumber[portNumber].DualDomainChannels.StartingChannelOffset));
                }
                if (this.outputFunctionsByPortNumber.ContainsKey(portNumber))
                {
                    this.outputFunctionsByPortNumber[portNumber]
                        .SendToDisplays(new IntValueEventArgs(
                            (int)deviceConfigurationsByBlacklightPortNumber[portNumber].DualDomainOutputs.StartingChannelOffset));
                }
            }
        }

        private DanteHcAssistantSetFunction CreateInputFunction(FunctionId functionId)
        {
            // Primary marks input functions, so ApplyVtlCount rewrites DualDomainChannels for
            // them.
            return this.CreateFunction(functionId, AssistantSetTarget.Primary);
        }

        private DanteHcAssistantSetFunction CreateOutputFunction(FunctionId functionId)
        {
            // Secondary is not Primary, so counts from output functions replace DualDomainOutputs.
            return this.CreateFunction(functionId, AssistantSetTarget.Secondary);
        }
    }
}
