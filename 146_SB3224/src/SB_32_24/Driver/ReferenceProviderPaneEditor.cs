/*
 * Driver class that wires its analogue input channels to device-wide parameters once all IO
 * exists. GetAudioDeviceIOBuilder supplies OutlineTokenPaneEditor, whose inputs are
 * BookmarkTypePaneEditor channels. After the base class has built and registered IO,
 * HandleBuiltAndRegisteredIO takes the Analog sub-host collection and runs three passes over its
 * inputs. The first hands each channel the shared channel-count parameter. The second registers
 * one value per channel with _priroRaMessage. The third registers the flattened per-channel
 * sequences with _priroRaMessageIndicator. The nested WindowScopePaneEditor factory creates
 * instances from a host and an index on that host.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
// ReSharper disable CompareOfFloatsByEqualityOperator

namespace SB_32_24.Driver
{
    /// <summary> 
    /// Device driver for the SB 32.24 B.
    /// </summary>
    [DeviceContracts]
    [SB_32_24_Specification(InputChannelsPerModule: 32, OutputChannelsPerModule: 0,
        InputToInputRoutingDelay: 0, InputToInputRoutingDelayMaximum: 0, InputToInputRoutingDelayStep: 0,
        InputToOutputRoutingDelay: 0, InputToOutputRoutingDelayMaximum: 0, InputToOutputRoutingDelayStep: 0,
        ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 32.24 B", false)]
    internal sealed class ReferenceProviderPaneEditor : XmlFileProviderPaneEditor
    {
        private List<DeviceParameter> _parameters;
        private IBuildsPriroraConMonDeviceParameters _priroraConMonDeviceParametersBuilder;
        private LogicalOrDeviceParameter _priroRaMessage;
        private LogicalOrDeviceParameter _priroRaMessageIndicator;
        private LocalOwnershipStateDeviceParameter _localOwnership;
        private IntDeviceParameter _channelCount;

        /// <summary>
        /// The base constructor calls FinishInit before this body runs, so anything it reaches in
        /// this class sees these fields at their default values.
        /// </summary>
        public ReferenceProviderPaneEditor(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

        /// <summary>
        /// Static, so every driver of this class shares one trace source and one information-level
        /// source.
        /// </summary>
        private static readonly SeverityTraceSource Class = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver");
        private static readonly SeverityTraceSource InfoClass = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver(info)", SourceLevels.Information);
        public override SeverityTraceSource Trace => Class;
        public override SeverityTraceSource InfoTrace => InfoClass;

        public override string ParameterNamePrefix => "SB_32_24.DeviceB."; 

        /// <summary>
        /// Returns the same object as UpdateProjectAndSplitFunction, so both base-class hooks see
        /// one ownership parameter.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter => _localOwnership; 
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        { 
            return new OutlineTokenPaneEditor();
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        { 
            return null;
        }

        /// <summary>
        /// The three passes run before the base call. Each Cast throws InvalidCastException if any
        /// Analog input is not a BookmarkTypePaneEditor.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            var inputs = GetDeviceIOCollection(SubHostId.Analog); 
            GenerateFileAndSplitFunction(inputs); 
            ToggleOptionsAndSplitFunction(inputs); 
            DetachComponentAndSplitFunction(inputs);
            
            base.HandleBuiltAndRegisteredIO();
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            // Base parameters are attached first, then this driver's own list.
            base.AttachDeviceParameters(netHost);

            foreach (var parameter in _parameters.WhereNotNull())
            {
                AttachParameter(parameter);
            }
        }

        protected override LocalOwnershipStateDeviceParameter UpdateProjectAndSplitFunction()
        {
            return _localOwnership;
        }

        public void GenerateFileAndSplitFunction(DeviceIOCollection channels)
        {
            PriroraAssert.Assert(channels != null);

            foreach (BookmarkTypePaneEditor channel in  channels.Inputs.Cast<BookmarkTypePaneEditor>())
            {
                channel.UpdatePaneAndSplitFunction(_channelCount); 
            }
        }

        private void ToggleOptionsAndSplitFunction(DeviceIOCollection channels) 
        {
            PriroraAssert.Assert(channels != null); 
            // ToArray takes one value per input channel in collection order. With 32 inputs,
            // _priroRaMessage receives a 32-element array.
            var bools = channels.Inputs.Cast<BookmarkTypePaneEditor>().Select(channel => channel.DetachLineAndSplitFunction) .ToArray();

            _priroRaMessage.RegisterSwitchParameters(bools);  
        }

        public void DetachComponentAndSplitFunction(DeviceIOCollection channels)
        {
            PriroraAssert.Assert(channels != null);
            // SelectMany flattens the sequence of every channel into one array. For example, 32
            // channels yielding two items each register 64 switch parameters.
            var phantoms = channels.Inputs.Cast<BookmarkTypePaneEditor>().SelectMany(channel => channel.CloseOutlineAndSplitFunction).ToArray(); 
            
            _priroRaMessageIndicator.RegisterSwitchParameters(phantoms);
        }


        /// <summary>
        /// Factory for this driver. DeviceType reports ReferenceProviderPaneEditor through the
        /// generic argument, and CreateDevice returns a new driver for each host and index.
        /// </summary>
        internal sealed class WindowScopePaneEditor : RegistryProviderPaneEditor<ReferenceProviderPaneEditor>
        {
            internal WindowScopePaneEditor(SB_32_24_B_DeviceClassification deviceClassification) : base(deviceClassification) { }
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new ReferenceProviderPaneEditor(host, indexOnHost);
            } 
        }
    }
} 
