/*
 * WCF callback contract that lets the service push node payloads and status text to a subscribed
 * client.
 */
using System.ServiceModel;

namespace PRIRORA.AssignerGroups
{
    [ServiceContract]
    public interface IGroupDebugCallbackService
    {
        [OperationContract]
        int GetVersion();

        [OperationContract]
        void HandleNodeData(GroupTreeNodeData nodeData);

        [OperationContract]
        void HandleStatusData(string statusData);
    }
}
