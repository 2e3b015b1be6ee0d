/*
 * WCF duplex contract for browsing the function and control trees, with IGroupDebugCallbackService
 * as its callback. The request operations return void, so any node data they produce can only
 * reach the client through that callback.
 */
using System.ServiceModel;

using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.AssignerGroups
{
    [ServiceContract(Namespace           = "http://PRIRORA.AssignerGroupDebugService",
                     CallbackContract    = typeof(IGroupDebugCallbackService))]
    public interface IGroupDebugService : IKeepAlive
    {
        [OperationContract]
        int GetVersion();

        [OperationContract]
        void Subscribe();

        [OperationContract]
        void Unsubscribe();

        [OperationContract]
        void RequestRootNode(RootNodeType rootNodeType);

        [OperationContract]
        void RequestChildrenOf(RootNodeType rootNodeType, int nodeGuid);

        [OperationContract]
        void RequestDetailedData(RootNodeType rootNodeType, int nodeGuid);
    }
}
