/*
 * Single-port variant of the VTL count manager, built with SinglePort regularity. It turns a VTL
 * count received from a function into a dual-domain channel range that ends at channel 512. Input
 * functions replace the port's DualDomainChannels and output functions replace its
 * DualDomainOutputs. Displays show each range's starting offset, not the count. The constructor
 * subscribes to configuration changes, builds both function sets, hooks their events and then
 * fills the displays.
 */
namespace DanteHC.Bridge
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using PRIRORA.DanteHC.Bridge.Config;
    using PRIRORA.DanteHC.Driver;
    using PRIRORA.IODevice.GenericControl;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;

    /// <summary>
    /// Class which handles VTL functions for Bridge
    /// </summary>
    [Export(typeof(IDanteHcInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class DanteHcDeviceVtlCountFunctionsManager : IDanteHcInitComponent
    {
        private const string InputFunctionGenerator = "DanteHcDeviceInputVtlCount";
        private const string OutputFunctionGenerator = "DanteHcDeviceOutputVtlCount";
        /// <summary>
        /// Upper limit of a range. A count is placed so that its range ends exactly here.
        /// </summary>
        private const int MaximumChannelsPerRange = 512;
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(DanteHcDeviceVtlCountFunctionsManager));

        /// <summary>
        /// Input and output functions are kept apart, each keyed by the port number the builder
        /// assigns.
        /// </summary>
        private readonly Dictionary<int, MethodServicePluginEventArgs> inputFunctions;
        private readonly Dictionary<int, MethodServicePluginEventArgs> outputFunctions;

        [ImportingConstructor]
        private DanteHcDeviceVtlCountFunctionsManager()
        {
            var configuration = HcDevicesConfigurationProvider.GlobalConfiguration;
            configuration.ConfigurationChanged += this.OnConfigurationChanged;

            this.inputFunctions = new DeviceFunctionsDictionaryBuilder<MethodServicePluginEventArgs>(DanteHcDeviceVtlCountFunctionsManager.InputFunctionGenerator, AssignerRegularity.SinglePort).BuildFunctions(this.CreateInputFunction);
            this.outputFunctions = new DeviceFunctionsDictionaryBuilder<MethodServicePluginEventArgs>(DanteHcDeviceVtlCountFunctionsManager.OutputFunctionGenerator, AssignerRegularity.SinglePort).BuildFunctions(this.CreateOutputFunction);

            foreach (var function in this.inputFunctions.Values)
            {
                function.captionInitializedAndurlInitialized += this.OnVtlCountReceived;
            }

            foreach (var function in this.outputFunctions.Values)
            {
                function.captionInitializedAndurlInitialized += this.OnVtlCountReceived;
            }

            this.UpdateDisplays();
        }

        /// <summary>
        /// Passes on the port, count and direction carried by the event, so one handler serves both
        /// input and output functions.
        /// </summary>
        private void OnVtlCountReceived(object sender, OutlineStreamPluginEventArgs e) => this.UpdateVtlCount(e.BlacklightPortNumber, e.VtlCount, e.Direction);

        private void UpdateVtlCount(int blacklightPortNumber, ushort vtlCount, DriveListPluginEventArgs direction)
        {
            // Counts above 512 are traced as errors and ignored. A count of exactly 512 is
            // accepted and gives offset 0.
            if (vtlCount > MaximumChannelsPerRange)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Invalid VTL count specified: {vtlCount}");
                return;
            }

            // Example: a count of 64 gives offset 448, so the range starts at 448 and its 64
            // channels reach 512. A count of 0 gives offset 512.
            var startingChannelOffset = MaximumChannelsPerRange - vtlCount;
            var globalConfig = HcDevicesConfigurationProvider.GlobalConfiguration;
            var deviceConfig = globalConfig.GetConfigurationAtBlacklightPortNumber(blacklightPortNumber);

            // captionSet is the direction given to input functions, so it replaces the input
            // channels. Any other direction replaces the outputs. Name and location are kept
            // either way.
            var updatedConfig =
                direction == DriveListPluginEventArgs.captionSet
                ? new DeviceConfiguration(blacklightPortNumber, deviceConfig.DeviceName, deviceConfig.Location, new DualDomainChannelsConfiguration((ushort)startingChannelOffset, vtlCount), deviceConfig.DualDomainOutputs, false)
                : new DeviceConfiguration(blacklightPortNumber, deviceConfig.DeviceName, deviceConfig.Location, deviceConfig.DualDomainChannels, new DualDomainChannelsConfiguration((ushort)startingChannelOffset, vtlCount), false);

            // The whole configuration for the port is replaced with the rebuilt one.
            globalConfig.UpdateDeviceConfiguration(updatedConfig);
        }

        private MethodServicePluginEventArgs CreateFunction(FunctionId functionId, DriveListPluginEventArgs direction) => new MethodServicePluginEventArgs(functionId, direction);

        private void OnConfigurationChanged(object sender, EventArgs e) => this.UpdateDisplays();

        private void UpdateDisplays()
        {
            var devicesByPortNumber = HcDevicesConfigurationProvider.GlobalConfiguration.DevicesByPortNumber;
            foreach (var portNumber in devicesByPortNumber.Keys)
            {
                if (this.inputFunctions.ContainsKey(portNumber))
                {
                    // The display gets the starting offset, so an input range set from a count of
                    // 64 shows 448.
                    this.inputFunctions[portNumber].SendToDisplays(new IntValueEventArgs(devicesByPortNumber[portNumber].DualDomainChannels.StartingChannelOffset));
                }

                if (this.outputFunctions.ContainsKey(portNumber))
                {
                    this.outputFunctions[portNumber].SendToDisplays(new IntValueEventArgs(devicesByPortNumber[portNumber].DualDomainOutputs.StartingChannelOffset));
                }
            }
        }

        /// <summary>
        /// Input functions get captionSet, which later makes UpdateVtlCount rewrite
        /// DualDomainChannels.
        /// </summary>
        private MethodServicePluginEventArgs CreateInputFunction(FunctionId functionId) => this.CreateFunction(functionId, DriveListPluginEventArgs.captionSet);

        /// <summary>
        /// Output functions get urlInitialized, which sends their counts to DualDomainOutputs.
        /// </summary>
        private MethodServicePluginEventArgs CreateOutputFunction(FunctionId functionId) => this.CreateFunction(functionId, DriveListPluginEventArgs.urlInitialized);
    }
}
