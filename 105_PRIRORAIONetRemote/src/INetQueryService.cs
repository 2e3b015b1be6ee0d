using System.ServiceModel;

using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.IONet.Remote
{
    /// <summary>
    /// Exposes functionality to access the NetQueryService providing cached server domain data
    /// .The domains range from the server view of a
    /// Node to the NT (objected based) view of a <see cref="T:PRIRORA.IONet.Domains.Device">Device</see>.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.NetQueryService", Name = "NetQueryService",
        CallbackContract = typeof (INetQueryServiceCallback))]
    public interface INetQueryService : IQueriesDomains, IQueriesTags, IQueriesLabelAssociations, IQueriesLogicals, ISubscribesServiceCallbacks, IKeepAlive
    {
        /// <summary>
        /// Version query for the combined contract.
        /// </summary>
        [OperationContract]
        int NetQueryServiceVersion();
    }
}
