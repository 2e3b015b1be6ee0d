using System.Diagnostics;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace GenericDanteDevice
{
    /// <summary>
    /// This is an example IO Device driver for a device that has no ConMon support.
    /// </summary>
    [PRIRORA.NetworkTypes.IODevice.DeviceClassification(GenericDeviceClassification.ClassificationName, false)]
    [DeviceSpecification(MaxChannels, MaxChannels, 0, 0, 0, 0)]
    internal sealed class GenericDevice : DanteDeviceDriver
    {
        /// <summary>
        /// Used for both the declared input and output limits in the specification attribute.
        /// </summary>
        private const ushort MaxChannels = 512;
        private Capabilities capabilities;

        public GenericDevice(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
            PriroraAssert.Assert(host != null);
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GenericDanteDevice");

        private static readonly SeverityTraceSource infoTrace =
            new SeverityTraceSource("GenericDanteDevice(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        public override SeverityTraceSource InfoTrace
        {
            get { return infoTrace; }
        }

        public override void BuildConMonDeviceHost()
        {
            // No Con Mon support built into this device
        }

        /// <summary>
        /// Returning null tells the base driver there is no ConMon gateway for this device.
        /// </summary>
        protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment)
        {
            // This device has no ConMon support
            return null;
        }

        /// <summary>
        /// Check for any specific configuration
        /// </summary>
        protected override void ApplyPreIntegrationSettings(DeviceSettings deviceSettings)
        {
            // The base settings are applied first, then capabilities are read; settings without
            // capabilities leave any earlier value unchanged.
            base.ApplyPreIntegrationSettings(deviceSettings);

            // Example of applying capability sourced input/output count.     
            var capable = deviceSettings as IHasCapabilities;

            if (capable != null)
            {
                capabilities = capable.Capabilities;
            }
        }

        /// <summary>
        /// Always true, so any browsed device is accepted and this driver can claim devices that
        /// other drivers would also match.
        /// </summary>
        protected override bool IsCompatibleWithBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties)
        {
            // This device is compatible with all other devices
            return true;
        }

        protected override ushort GetAudioInputCount()
        {
            // Capabilities stay null until pre-integration settings that implement
            // IHasCapabilities arrive, so the base driver's count is used until then.
            if (capabilities == null)
            {
                return base.GetAudioInputCount();
            }

            // Narrowing cast: a reported count above 65535 would wrap rather than fail, so the
            // device's capabilities are trusted to stay within ushort range.
            return (ushort)capabilities.NumInputs;
        }

        protected override ushort GetAudioOutputCount()
        {
            if (capabilities == null)
            {
                return base.GetAudioOutputCount();
            }

            return (ushort)capabilities.NumOutputs;
        }
    }
}
