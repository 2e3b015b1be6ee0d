/*
 * WCF contract for changing domain data on the server: deleting one offline host by HostID,
 * purging offline hosts with their addresses returned, and renaming a domain by address.
 */
using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.IONet.Remote.Domains
{
    [ServiceContract(Namespace = "http://PRIRORA.DomainsManagementService", Name = "DomainsManagementService")]
    public interface IDomainsManagementService : IKeepAlive
    {
        #region IKeepAlive implementation

        /// <summary>
        /// Version operation kept in the keep-alive region of the contract.
        /// </summary>
        [OperationContract]
        int DomainsManagementServiceVersion();

        #endregion

        [OperationContract]
        bool DeleteOfflineHost(HostID hostId);
        [OperationContract]
        Address[] PurgeOfflineHosts();

        /// <summary>
        /// Set the name of a Domain on the server.
        /// </summary>
        [OperationContract]
        bool SetDomainName(Address address, string newName);
    }
}
