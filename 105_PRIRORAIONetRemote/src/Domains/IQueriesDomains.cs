using System.ServiceModel;

using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;

namespace PRIRORA.IONet.Remote.Domains
{
    /// <summary>
    /// Expose functionality to access NetQueryService for reading cached server domain data (top down).
    /// The domains range from the server view of a <see cref="NetworkPort">NetworkPort</see>.
    /// </summary>
    [ServiceContract]
    public interface IQueriesDomains
    {
        /// <summary>
        /// Version query used alongside the keep-alive to check which contract the server supports.
        /// </summary>
        [OperationContract]
        int QueriesDomainsVersion();

        [OperationContract]
        DomainSerializationContainer GetDomainByAddress(Address address);
        [OperationContract]
        HostID[] GetHostIdsInGroup(string groupName);
        [OperationContract]
        GroupingID GetHostGroupingId(HostID hostId);
        [OperationContract]
        HostID GetLocalHostId();
        [OperationContract]
        SubHostIdProvider GetSubHostIdProvider(string name);
    }
}
