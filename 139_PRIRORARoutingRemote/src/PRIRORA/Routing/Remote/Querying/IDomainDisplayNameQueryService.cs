using System.Collections.Generic;
using System.ServiceModel;
using PRIRORA.IONet;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.Routing.Remote.Querying
{
    /// <summary>
    /// Gives the names the menus show for domains.
    /// </summary>
    [ServiceContract]
    public interface IDomainDisplayNameQueryService : IKeepAlive
    {
        /// <summary>
        /// The display names of the domains at the addresses, in their order.
        /// </summary>
        [OperationContract]
        IEnumerable<string> GetDomainDisplayNames(IEnumerable<Address> addresses);

        /// <summary>
        /// The display names of the domains at the level of the address, of the IO style and on
        /// the layers; null when the address names no domain.
        /// </summary>
        [OperationContract]
        IEnumerable<string> GetDomainDisplayNamesAtLevelOfAddress(Address address, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle, Layers layers);
    }
}
