using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteHC.Driver.Construction;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace DanteHC.Driver
{
    /// <summary>
    /// Base for both controller drivers. It ties the serial-domain GPIO ownership contexts to the
    /// device-level ownership parameters and keeps the serial sub-host connection in step with the
    /// status parameter.
    /// </summary>
    internal abstract class LineEditorPaneEditor : PriroraDanteDeviceDriver, IOwnable
    {
        private LocalOwnershipEnforcer ownershipEnforcer;
        private List<DeviceParameter> supplementalDeviceParameters;
        private IBuildsPriroraConMonDeviceParameters priroraConMonParameterBuilder;
        private SwitchDeviceParameter dhcStatusParameter;
        private OwnershipMacroDeviceParameter rootDeviceParameter;
        private OwnershipMacroDeviceParameter peerDeviceParameter;
        private OwnershipMacroDeviceParameter obsoleteDeviceParameter;
        private LocalOwnershipStateDeviceParameter dhcOwnerParameter;

        internal LineEditorPaneEditor(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
            PriroraAssert.Assert(host != null);
        }

        /// <summary>
        ///     The <see cref="IOwnershipContext"/> managed by this object, you can react to certain operations on it by calling methods on the given
        ///     <see cref="IOwnershipContext"/> or you can redirect <see cref="IOwnershipRequestReceiver"/> calls to a known
        ///     <see cref="IOwnershipContext"/> by calling methods on your <see cref="IOwnershipContext"/> that have the same
        ///     signature as the <see cref="IOwnershipRequestReceiver"/> methods.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get { return ownershipEnforcer.OwnershipContext; }
        }

        public override string ParameterNamePrefix
        {
            get { return "DanteHC.Device."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonParameterBuilder; // Provides the  standard HC PriroraConMon parameters.
        }

        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter
        {
            get { return dhcOwnerParameter; }
        }

        protected override DeviceIOBuilder GetGpiChannelsBuilder()
        {
            return new GpiChannelsBuilder();
        }

        /// <summary>
        /// Order matters here. The status subscription and the ownership wiring both read IO that
        /// exists only after build and registration, and they run before the base handling.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            SubscribeToStatusParameter();
            WireUpOwnershipContexts();
            base.HandleBuiltAndRegisteredIO();
        }

        protected override void AttachDeviceParameters(PRIRORA.IONet.Domains.Host netHost)
        {
            base.AttachDeviceParameters(netHost);

            // We want to put some parameters at the root level of our device, so
            // let's attach them here.
            foreach (var parameter in supplementalDeviceParameters.WhereNotNull())
            {
                AttachParameter(parameter);
            }
        }

        private void WireUpOwnershipContexts()
        {
            // Wire-up a list of the DeviceParameters that are ownable.
            var deviceParameters = new[]
                                       {
                                           rootDeviceParameter,
                                           peerDeviceParameter,
                                           obsoleteDeviceParameter,
                                       }.WhereNotNull().ToArray();

            // Wire-up a list of the IOwnershipContexts underlying the ownable DeviceIOs (discretes).
            var ownershipContexts =
                DanteDeviceIO.Where(io => io.OwnershipDomainId == DomainId.SerialDomain).OfType<IOwnable>().Select(ownable => ownable.OwnershipContext).ToArray();

            // Relate the controller to the GPIs.
            foreach (var ownershipParameter in deviceParameters)
            {
                // Each non-null ownership parameter gets the same array of contexts, so taking
                // ownership through any of them covers every serial-domain GPIO.
                ownershipParameter.RegisterOwnershipContexts(ownershipContexts);
            }
        }

        private void SubscribeToStatusParameter()
        {
            var statusParameter = dhcStatusParameter;
            if (statusParameter != null)
            {
                statusParameter.ValueUpdated += OnStatusValueUpdated;
                statusParameter.IsEnabledChanged += OnStatusIsEnabledChanged;
            }
        }

        private void UnsubscribeFromStatusParameter()
        {
            var statusParameter = dhcStatusParameter;
            if (statusParameter != null)
            {
                statusParameter.ValueUpdated -= OnStatusValueUpdated;
                statusParameter.IsEnabledChanged -= OnStatusIsEnabledChanged;
            }
        }

        /// <summary>
        /// Called on every status value or enablement change, so the sub-host state always follows
        /// the latest status.
        /// </summary>
        private void UpdateSerialSubHostConnection()
        {
            // The subhosts have been added so update them according to the current state.
            var statusParameter = dhcStatusParameter;
            var serialCollection = GetDeviceIOCollection(SubHostId.Serial);
            // Nothing is changed while the status parameter or the serial collection is absent.
            if ((statusParameter != null) && (serialCollection != null))
            {
                // A disabled status parameter leaves the serial sub-host connected. Only an
                // enabled parameter whose value is false marks it disconnected. For example,
                // enabled with false gives disconnected, and disabled with false gives connected.
                serialCollection.SubHost.IsConnected = !statusParameter.IsEnabled || statusParameter.FormattedValue;
            }
        }

        private void OnStatusValueUpdated(object? sender, ParameterValueEventArgs<bool> e)
        {
            UpdateSerialSubHostConnection();
        }

        private void OnStatusIsEnabledChanged(object? sender, EventArgs e)
        {
            UpdateSerialSubHostConnection();
        }

        /// <summary>
        /// Unsubscribing only when disposing stops status events from reaching a disposed driver.
        /// The base dispose still runs if the unsubscribe throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    UnsubscribeFromStatusParameter();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
