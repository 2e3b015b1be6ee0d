using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// Asks the domain display name query service for the names the menus show for domains.
    /// </summary>
    public sealed class DomainDisplayStringQueryViewModel
    {
        private readonly ServiceClientContext context;
        private readonly IAccessesService<IDomainDisplayNameQueryService> service;

        public DomainDisplayStringQueryViewModel(IServiceClientContextProvider contextProvider)
        {
            PriroraAssert.Assert(contextProvider != null, "contextProvider is null");
            context = contextProvider.GetServiceClientContext(nameof(DomainDisplayStringQueryViewModel));
            service = ServiceConnector.ConfigureConnectionToRemoteService<IDomainDisplayNameQueryService>();
        }

        /// <summary>
        /// The display names of the domains at the addresses, in their order; null when the service
        /// cannot be reached.
        /// </summary>
        public IEnumerable<string> GetDisplayNames(IEnumerable<Address> addresses)
        {
            var asked = addresses.ToArray();
            return service.AccessService(names => names.GetDomainDisplayNames(asked)?.ToArray());
        }

        public override string ToString()
        {
            return context.ToString();
        }
    }
}
