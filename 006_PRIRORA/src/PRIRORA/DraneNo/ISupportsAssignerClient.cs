using PRIRORA.NetworkTypes;

namespace PRIRORA.DraneNo
{
    /// <summary>
    /// This interface is the API for the Assigner 'proxy'. Clients that use the
    /// proxy should use this class entirely.
    /// </summary>
    public interface ISupportsAssignerClient
    {
        /// <summary>
        /// Moves the proxy to the service at the given location, reporting success as a boolean.
        /// </summary>
        bool ReassignToService(ServerLocation location);
        /// <summary>
        /// The timeout's unit is defined by the implementation.
        /// </summary>
        bool WaitForProxyFunctionsToConnect(ServerLocation location, int timeout);
        void ClearAllProxyFuncControlHandles(ServerLocation location);

        /// <summary>
        /// Called directly on the callback thread by the handler, while the two inject methods run
        /// on background tasks.
        /// </summary>
        void HandleBatchDisplay(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch);
        void InjectProxyAllDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m);
        void InjectProxyDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m);
    }
}
