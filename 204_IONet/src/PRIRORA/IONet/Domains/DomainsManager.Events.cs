using System;
using PRIRORA.IONet.Tagging;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// What happens to the published domains, told as it happens (e.g. to the network clients).
    /// </summary>
    public sealed partial class DomainsManager
    {
        /// <summary>Raised after a domain is published, for each domain published.</summary>
        public event EventHandler<RegistrationEventArgs<Address>> DomainRegistered;

        /// <summary>
        /// Raised when a property of a published domain changes: its name
        /// (<see cref="NameChangedEventArgs{T}"/>), network status (<see cref="NetworkStatusEventArgs{T}"/>), tags
        /// (<see cref="TagsEventArgs{T}"/>) or aliasing (<see cref="AliasingConfigurationEventArgs"/>).
        /// </summary>
        public event EventHandler<EventArgs> DomainPropertyChanged;

        /// <summary>Raised when the network parameters of a published domain change.</summary>
        public event EventHandler<Parameters.ParametersEventArgs<Address>> DomainParametersChanged;

        /// <summary>Raised when a published domain's name changes.</summary>
        public event EventHandler<NameChangedEventArgs<Address>> DomainNameChanged;

        /// <summary>Raised when a published host is put in a group.</summary>
        public event EventHandler<Groups.DomainGroupingEventArgs> DomainGroupChanged;

        /// <summary>Raised when the layers of a published domain change.</summary>
        public event EventHandler<LayersEventArgs<Address>> DomainLayersChanged;

        /// <summary>Follows the changes of a domain being published; they are told while it is published.</summary>
        private void Follow(Domain domain)
        {
            domain.NameChanged += (sender, e) => TellPropertyChanged(domain, () => new NameChangedEventArgs<Address>(domain.Address, e.OldName, e.NewName));
            domain.NameChanged += (sender, e) =>
            {
                if (IsPublished(domain)) { DomainNameChanged?.Invoke(this, new NameChangedEventArgs<Address>(domain.Address, e.OldName, e.NewName)); }
            };
            domain.NetStatusChanged += (sender, e) => TellPropertyChanged(domain, () => e);
            domain.TagsChanged += (sender, e) => TellPropertyChanged(domain, () => new TagsEventArgs<Address>(domain.Address, domain.Tags));
            domain.AliasingConfigurationChanged += (sender, e) => TellPropertyChanged(domain, () => e);
            domain.ParametersChanged += (sender, e) =>
            {
                if (IsPublished(domain)) { DomainParametersChanged?.Invoke(this, new Parameters.ParametersEventArgs<Address>(domain.Address)); }
            };
            domain.LayersChanged += (sender, e) =>
            {
                if (IsPublished(domain)) { DomainLayersChanged?.Invoke(this, new LayersEventArgs<Address>(domain.Address, domain.Layers)); }
            };
        }

        private void TellPropertyChanged(Domain domain, Func<EventArgs> change)
        {
            if (IsPublished(domain)) { DomainPropertyChanged?.Invoke(this, change()); }
        }

        private bool IsPublished(Domain domain) => GetDomain(domain.Address) == domain;
    }
}
