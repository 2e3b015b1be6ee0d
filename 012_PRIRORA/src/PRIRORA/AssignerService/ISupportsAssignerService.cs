/*
 * Contract that AssignerService uses to reach the component hosting it. Subscribers are added by
 * object and removed by client instance id, and proxy controls are created and expired. Batched
 * client input, assignments and status messages are passed through.
 */
namespace PRIRORA.AssignerService
{
    using NetworkTypes;

    public interface ISupportsAssignerService
    {
        void AddSubscriberInstance(AssignerServiceSubscriberInfo assignerServiceSubscriberInfo);

        void RemoveSubscriberInstance(int clientInstanceId);

        int CreateProxyControl(int clientInstanceId, int functionHandle, FunctionId functionId);

        void ExpireProxyControl(int clientInstanceId, int controlHandle, int functionHandle, FunctionId functionId);

        void HandleBatchInput(int clientInstanceId, AssignerBatchSend batch);

        void MakeAssignmentForClient(int clientInstanceId, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation);

        void SendStatusMessage(MsgEventArgs message);
    }
}
