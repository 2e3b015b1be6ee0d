using System.ServiceModel;
using PRIRORA.IONet.Logicals;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.IONet.Remote.Logicals
{
    /// <summary>
    /// Service for making, re-aliasing and removing the server's logical devices; clients learn of
    /// the results through the query service notifications.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.LogicalsFactoryService", Name = "LogicalsFactoryService")]
    public interface ILogicalsFactoryService : IKeepAlive
    {
        [OperationContract]
        int LogicalsFactoryServiceVersion();

        /// <summary>
        /// The address of the new logical device, or <see cref="Address.FullyMasked"/> when it is
        /// not made.
        /// </summary>
        [OperationContract]
        Address CreateLogical(LogicalDevice logicalDevice);

        /// <summary>
        /// Points the logical component at <paramref name="logicalAddress"/> at the domain at
        /// <paramref name="newComponentAddress"/>.
        /// </summary>
        [OperationContract]
        bool ReplaceLogicalComponentAlias(Address logicalAddress, Address newComponentAddress);

        [OperationContract]
        bool DestroyLogical(Address logicalAddress);
    }
}
