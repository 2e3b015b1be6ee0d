using GenericDanteDevice;

using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

[assembly: AssemblyInfo("")]
namespace GenericDanteDevice
{
    /// <summary>
    /// The name "Generic" matches GenericDeviceClassification.ClassificationName; the 512 in both
    /// channel arguments is the default used when settings carry no capabilities.
    /// </summary>
    [DeviceClassification("Generic", false)]
    [DeviceSpecification(NumChannels,
        NumChannels, 0, 0, 0, 0)]
    internal sealed class GenericDanteDeviceDriver : DanteDeviceDriver
    {
        public GenericDanteDeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
            PriroraAssert.Assert(host != null);
        }
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("GenericDanteDevice");
        private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource("GenericDanteDevice(info)", System.Diagnostics.SourceLevels.Information);

        public override SeverityTraceSource Trace => TraceSource;
        public override SeverityTraceSource InfoTrace => InfoTraceSource;
        /// <summary>
        /// Left empty, so this driver builds no ConMon device host of its own.
        /// </summary>
        public override void BuildConMonDeviceHost()
        {
        }
        /// <summary>
        /// Overridden to return null. Only devices that have an on-board CPU for 
        /// managing their ConMon data should return a valid object here. If the CPU 
        /// is a lower-powered e.g. microcontroller, the ConMonMessagingGateway base 
        /// class can try to store and retrieve ConMon data for the device in question... 
        /// If that fails, the ConMonMessagingGateway class can provide generic ConMon 
        /// values itself.
        /// </summary>
        protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment)
        {
            return null;
        }


        protected override void ApplyPreIntegrationSettings(DeviceSettings deviceSettings)
        {
            base.ApplyPreIntegrationSettings(deviceSettings);
            // Settings without capabilities leave myCapabilities unchanged, so the counts keep
            // their previous source.
            if (deviceSettings is IHasCapabilities hasCapabilities)
            {
                myCapabilities = hasCapabilities.Capabilities;
            }
        }


        /// <summary>
        /// Every browsed device is accepted, whatever its properties.
        /// </summary>
        protected override bool IsCompatibleWithBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties)
        {
            return true;
        }

        /// <summary>
        /// Falls back to the base count until capabilities have been applied.
        /// </summary>
        protected override ushort GetAudioInputCount()
        {
            if (myCapabilities == null)
            {
                return base.GetAudioInputCount();
            }
            else
            {
                // The cast keeps only the low 16 bits, so a count above 65535 wraps; for example
                // 70000 becomes 4464.
                return (ushort)myCapabilities.NumInputs;
            }
        }
        protected override ushort GetAudioOutputCount()
        {
            if (myCapabilities == null)
            {
                return base.GetAudioOutputCount();
            }
            else
            {
                // Same 16-bit truncation as the input count.
                return (ushort)myCapabilities.NumOutputs;
            }
        }
        /// <summary>
        /// Null until ApplyPreIntegrationSettings sees settings that implement IHasCapabilities.
        /// </summary>
        Capabilities myCapabilities;
        const ushort NumChannels = 512;
    }
}
