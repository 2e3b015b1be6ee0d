namespace PRIRORA.DanteHC.Bridge.Reporting
{
    using System;
    using PRIRORA.DanteHC.Bridge.Config;
    using PRIRORA.DualDomainRouting;
    using PRIRORA.IONet;
    using PRIRORA.IONet.CoreComponents;

    /// <summary>
    /// Class which supplies the host ID given a blacklight port number
    /// </summary>
    public sealed class DanteHcHostIdProvider : IProvidesHostId
    {
        private static readonly HostID DefaultHostId = HostID.Default;

        private readonly string deviceName;

        /// <summary>
        /// Stays at the default until a domain name resolves to a real address.
        /// </summary>
        private HostID hostId = DefaultHostId;

        /// <summary>
        /// Initializes a new instance of the <see cref="DanteHcHostIdProvider"/> class.
        /// It uses the device name associated to the blacklightPort to get the device config and retrieve the host ID for this device.
        /// </summary>
        /// <param name="blacklightPortNumber">The blacklight port to use to lookup the host ID.</param>
        public DanteHcHostIdProvider(int blacklightPortNumber)
        {
            // A port with no configuration leaves the name null, which means no event
            // subscriptions and the default host ID for good.
            var config = HcDevicesConfigurationProvider.GlobalConfiguration.GetConfigurationAtBlacklightPortNumber(blacklightPortNumber);
            this.deviceName = config?.DeviceName;

            if (this.deviceName != null)
            {
                CoreComponentsImporter.DomainsManager.DomainRegistered += this.OnDomainRegistered;
                CoreComponentsImporter.DomainsManager.DomainUnregistered += this.OnDomainUnregistered;
                this.UpdateHostId();
            }
        }

        /// <summary>
        /// Event triggered when the host ID has been modified.
        /// </summary>
        public event EventHandler HostIdChanged;

        /// <summary>
        /// Gets or sets the host ID.
        /// </summary>
        public HostID HostId
        {
            get { return this.hostId; }

            private set
            {
                // Raises the event only on a real change, so repeated resolves of the same address
                // stay silent.
                if (this.hostId.Equals(value))
                {
                    return;
                }

                this.hostId = value;
                this.OnHostIdChanged();
            }
        }

        private void OnHostIdChanged()
        {
            this.HostIdChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateHostId()
        {
            if (this.deviceName == null)
            {
                this.HostId = HostID.Default;
            }
            else
            {
                var address = CoreComponentsImporter.DomainsManager.Resolve(new DomainName(this.deviceName), PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.None);
                // A fully masked result means the name did not resolve, and it is reported as the
                // default host ID.
                this.HostId = address != Address.FullyMasked ? address.HostID : HostID.Default;
            }
        }

        /// <summary>
        /// Updates the host ID when a host domain is registered.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RegistrationEventArgs{Address}" /> instance containing the event data.</param>
        private void OnDomainRegistered(object sender, RegistrationEventArgs<Address> e)
        {
            // Only host-ID registrations cause a new resolve; other address kinds are ignored.
            if (e.Item.IsHostID)
            {
                this.UpdateHostId();
            }
        }

        /// <summary>
        /// Updates the host ID when a host domain is unregistered.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RegistrationEventArgs{Address}" /> instance containing the event data.</param>
        private void OnDomainUnregistered(object sender, RegistrationEventArgs<Address> e)
        {
            // Removing the host's domain makes the next resolve fail, so the ID goes back to the
            // default.
            if (e.Item.IsHostID)
            {
                this.UpdateHostId();
            }
        }
    }
}
