using System;
using PRIRORA.IONet.Tagging;

namespace PRIRORA.IONet.Domains.Reporting
{
    /// <summary>
    /// Reports the changes of the tags of the published domains below an address (039: the logical
    /// devices' host), as the domains manager tells them.
    /// </summary>
    public sealed class GlobalTagChangesReporter
    {
        private readonly Address address;

        public GlobalTagChangesReporter(DomainsManager domainsManager, Address address)
        {
            this.address = address;
            domainsManager.DomainPropertyChanged += OnDomainPropertyChanged;
        }

        /// <summary>Raised when the tags of a domain below the address change.</summary>
        public event EventHandler<TagsEventArgs<Address>> TagsChanged;

        private void OnDomainPropertyChanged(object sender, EventArgs e)
        {
            if (e is TagsEventArgs<Address> tagsChange && address.Nests(tagsChange.Id))
                TagsChanged?.Invoke(this, tagsChange);
        }
    }
}
