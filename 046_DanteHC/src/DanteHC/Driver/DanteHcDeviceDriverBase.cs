/*
 * Shared base for the DanteHC drivers that wires device parameters, GPI channels and ownership.
 * Once the IO is built and registered, it subscribes to the sync-on switch parameter and gives the
 * GPI macro parameters the ownership contexts of the Gpo-domain IO. From then on, each change to
 * that switch's value or enabled state recomputes whether the DHCP sub-host counts as connected.
 * Dispose removes the subscription before base disposal.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace DanteHC.Driver
{
    internal abstract partial class DanteHcDeviceDriverBase : PriroraDanteDeviceDriver, IOwnable
    {
        private LocalOwnershipEnforcer localOwnershipEnforcer;

        private List<DeviceParameter> _deviceParameters;

        private IBuildsPriroraConMonDeviceParameters deviceParametersBuilder;

        private SwitchDeviceParameter syncOnParameter;

        private OwnershipMacroDeviceParameter gpiDisableMacroParameter;

        private OwnershipMacroDeviceParameter gpiEnableMacroParameter;

        private OwnershipMacroDeviceParameter gpiDisableOrOnMacroParameter;

        private LocalOwnershipStateDeviceParameter localOwnershipParameter;

        internal DanteHcDeviceDriverBase(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
            PriroraAssert.Assert(host != null);
        }

        /// <summary>
        /// This reads through localOwnershipEnforcer without a null check, so the enforcer must be
        /// set before ownership is queried.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => localOwnershipEnforcer.OwnershipContext;

        public override string ParameterNamePrefix => "DanteHC.Device.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return deviceParametersBuilder;
        }

        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter => localOwnershipParameter;

        /// <summary>
        /// Neither DanteHC driver overrides this, so both share this GPI channel builder.
        /// </summary>
        protected override DeviceIOBuilder GetGpiChannelsBuilder()
        {
            return new PRIRORA.DanteHC.Driver.Construction.GpiChannelsBuilder();
        }

        /// <summary>
        /// The two local steps run before the base handler. RegisterOwnershipContexts reads
        /// DanteDeviceIO at this point, so it collects only the channels present now.
        /// </summary>
        protected override void HandleBuiltAndRegisteredIO()
        {
            SubscribeSyncOnParameter();
            RegisterOwnershipContexts();

            base.HandleBuiltAndRegisteredIO();
        }

        protected override void AttachDeviceParameters(PRIRORA.IONet.Domains.Host netHost)
        {
            base.AttachDeviceParameters(netHost);

            // The base parameters are attached first, then each non-null entry of the list; null
            // entries are skipped.
            foreach (var deviceParameter in _deviceParameters.WhereNotNull())
            {
                AttachParameter(deviceParameter);
            }
        }
        /// <summary>
        /// Every non-null macro gets the ownership contexts of all IO in the Gpo domain; if
        /// none match, each gets an empty array.
        /// </summary>
        private void RegisterOwnershipContexts()
        {
            // Null macro parameters are dropped, so when none is set the loop below does nothing.
            var ownershipMacroDeviceParameters = new[] { gpiDisableMacroParameter, gpiEnableMacroParameter, gpiDisableOrOnMacroParameter }.WhereNotNull().ToArray();
            // Only IO in the Gpo domain that also implements IOwnable contributes. A GpiOutput
            // with no enforcer adds a null context to this array.
            IOwnershipContext[] ownershipContexts = this.DanteDeviceIO.Where(io => io.OwnershipDomainId == DomainId.Gpo).OfType<IOwnable>().Select(ownable => ownable.OwnershipContext).ToArray();
            foreach (OwnershipMacroDeviceParameter ownershipMacroDeviceParameter in ownershipMacroDeviceParameters)
            {
                ownershipMacroDeviceParameter.RegisterOwnershipContexts(ownershipContexts);
            }
        }

        private void SubscribeSyncOnParameter()
        {
            var switchDeviceParameter = this.syncOnParameter;
            if (switchDeviceParameter is not null)
            {
                switchDeviceParameter.ValueUpdated += syncOnParameterOnValueUpdated;
                switchDeviceParameter.IsEnabledChanged += syncOnParameterOnIsEnabledChanged;
            }
        }

        private void UnsubscribeSyncOnParameter()
        {
            var switchDeviceParameter = this.syncOnParameter;
            if (switchDeviceParameter is not null)
            {
                switchDeviceParameter.ValueUpdated -= syncOnParameterOnValueUpdated;
                switchDeviceParameter.IsEnabledChanged -= syncOnParameterOnIsEnabledChanged;
            }
        }

        /// <summary>
        /// The sub-host is left untouched when either the switch parameter or the DHCP collection
        /// is absent. This runs only from the two event handlers, so the connection state changes
        /// only when the switch raises an event.
        /// </summary>
        private void UpdateDhcpSubHostConnection()
        {
            var switchDeviceParameter = this.syncOnParameter;
            var dhcpSubHost = GetDeviceIOCollection(SubHostId.Dhcp);

            if (switchDeviceParameter is not null && dhcpSubHost is not null)
                dhcpSubHost.SubHost.IsConnected = !switchDeviceParameter.IsEnabled || switchDeviceParameter.FormattedValue;
        }

        private void syncOnParameterOnValueUpdated(object _, ParameterValueEventArgs<bool> __)
        {
            UpdateDhcpSubHostConnection();
        }

        private void syncOnParameterOnIsEnabledChanged(object _, System.EventArgs __)
        {
            UpdateDhcpSubHostConnection();
        }

        /// <summary>
        /// Unsubscribing happens only on managed disposal. The finally block makes base disposal
        /// run even if unsubscribing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing) UnsubscribeSyncOnParameter();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
