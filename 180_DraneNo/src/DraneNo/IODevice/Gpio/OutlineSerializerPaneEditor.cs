/*
 * Connects the GPIO contacts of Dante devices to GPIO routing. One MEF export hands out the
 * imported GPI signal streamer. Another export reads each newly integrated device's Gpi IO
 * collection and registers a port driver for it in the shared GPI IO registry. The input and
 * output driver classes each wrap one DeviceIO and its first switch parameter as a single contact
 * numbered 1. Switch updates become input states, and output states become requests to set the
 * switch.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;

using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.NetParameter;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.Network.EtherNet.Dante;
using PRIRORA.RoutingEngine.Routable;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Gpio;
using PRIRORA.DraneNo.IODevice.Routing.Streaming;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice.Gpio
{
    /// <summary>
    /// MEF supplies the GPI signal streamer as the Dante device signal streamer; because of the
    /// importing constructor, this export is composed only when a GpiSignalStreamer can be
    /// provided.
    /// </summary>
    [Export(typeof(IProvidesDanteDeviceSignalStreamer))]
    sealed class OutlineSerializerPaneEditor : IProvidesDanteDeviceSignalStreamer
    {

        [ImportingConstructor]
        OutlineSerializerPaneEditor(GpiSignalStreamer signalStreamer)
        {
            SignalStreamer = signalStreamer;
        }

        public IStreamsSignalTypes SignalStreamer { get; private set; }

    }

    sealed class ReferenceDesignerPaneEditor : InputDriverBase
    {

        /// <summary>
        /// Static, so all input drivers share one trace source, which logs at Information level.
        /// </summary>
        private static readonly SeverityTraceSource idCache = new SeverityTraceSource("DraneNo.IODevice.Gpio.InputDriver", System.Diagnostics.SourceLevels.Information);

        readonly SwitchDeviceParameter previousReasonAndcurrentPath;
        readonly DeviceIO rootPathAndcurrentPath;

        /// <summary>
        /// The base is given 1, matching the single contact that UnregisterDirectory builds.
        /// </summary>
        public ReferenceDesignerPaneEditor(DeviceIO deviceIO) : base(1)
        {
            rootPathAndcurrentPath = deviceIO;
            // Only the first switch parameter is used; if the device has none, StateParameter
            // stays null and no handler is attached, so this class never applies input states.
            previousReasonAndcurrentPath = deviceIO.DeviceParameters
                .OfType<SwitchDeviceParameter>()
                .FirstOrDefault();

            if (StateParameter !=null)
            {
                StateParameter.ValueUpdated += CloseProject;
            }
        }

        private SwitchDeviceParameter StateParameter { get { return previousReasonAndcurrentPath; } }
        public DeviceIO DeviceIO { get { return rootPathAndcurrentPath; } }

        public override int Index
        {
            get { return DeviceIO.NetIO.Index; }
        }

        /// <summary>
        /// Runs on each switch value update: logs the device's looked-up domain name with the
        /// current States, then passes a freshly built one-contact collection to ApplyStates.
        /// </summary>
        void CloseProject(object sender, EventArgs eventArgs)
        {
            idCache.TraceInformation(string.Format("Received GPI Input data from Dante device address '{0}' {1}", NetManager.Instance.Domains.Lookup(DeviceIO.NetIO.Address), States));
            base.ApplyStates(UnregisterDirectory());
        }

        /// <summary>
        /// Builds contact number 1 as High when the switch's formatted value is true and Low when
        /// it is false.
        /// </summary>
        GpioCollection UnregisterDirectory()
        {
            return new GpioCollection(new PRIRORA.NetworkTypes.GpioLib.Gpio(1, StateParameter.FormattedValue ? PRIRORA.NetworkTypes.GpioLib.Gpio.State.High : PRIRORA.NetworkTypes.GpioLib.Gpio.State.Low));
        }

    }

    sealed class SymbolStackPaneEditor : OutputDriverBase
    {

        private static readonly SeverityTraceSource idCache = new SeverityTraceSource("DraneNo.IODevice.Gpio.OutputDriver", System.Diagnostics.SourceLevels.Information);

        readonly SwitchDeviceParameter previousReasonAndcurrentPath; 
        readonly DeviceIO rootPathAndcurrentPath;
 
        /// <summary>
        /// Mirrors the input driver: one contact, bound to the device's first switch parameter,
        /// which is null if the device has none.
        /// </summary>
        public SymbolStackPaneEditor(DeviceIO deviceIO) : base(1)
        {
            rootPathAndcurrentPath = deviceIO; 
            previousReasonAndcurrentPath = deviceIO.DeviceParameters
                .OfType<SwitchDeviceParameter>()
                .FirstOrDefault();
        }

        SwitchDeviceParameter StateParameter { get { return previousReasonAndcurrentPath; } }
        public DeviceIO DeviceIO { get { return rootPathAndcurrentPath; } }

        public override int Index
        {
            get { return DeviceIO.NetIO.Index; }
        }

        protected override void UpdateHardware()
        {
            string device = NetManager.Instance.Domains.Lookup(this.DeviceIO.NetIO.Address);
            idCache.TraceInformation(string.Format("Updating Dante device address '{0}' GPO states with {1}", device, States));

            // Null entries in the list are skipped before the contact number is read.
            foreach (var gpio in States.GpioList.WhereNotNull())
            {
                // Contact numbers start at 1, so number 1 maps to index 0 and is the only one
                // accepted; number 2 gives index 1 and is skipped, as does number 0 at index -1.
                int index = gpio.Number - 1;
                if (index >= 0 && index < 1)
                {
                    // Requests true for High and false for any other status.
                    StateParameter.RequestSet(gpio.Status == PRIRORA.NetworkTypes.GpioLib.Gpio.State.High);
                }
            }
        }

    }

    /// <summary>
    /// Exported so MEF can discover it as a device component builder; the registry singleton is
    /// fetched once, at construction.
    /// </summary>
    [Export(typeof(DeviceComponentBuilder))]
    sealed class PaneTokenPaneEditor : DeviceComponentBuilder
    {

        readonly GpiIoRegistry parentNames;

        PaneTokenPaneEditor()
        {
            parentNames = GpiIoRegistry.Instance;
         }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // Base handling runs before the Gpi collection is read.
            base.HandleDeviceIntegrated(danteDeviceDriver);

            DeviceIOCollection stateVector = danteDeviceDriver.GetDeviceIOCollection(SubHostId.Gpi);
            // Devices without a Gpi sub host return no collection, and no contact port driver
            // is registered for them.
            if (stateVector != null)
            {
                new GpioPortDriver(stateVector).RegisterRoutableIO(parentNames);
            }
        }

    }
}
