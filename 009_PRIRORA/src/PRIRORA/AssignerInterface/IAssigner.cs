using System.ServiceModel;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.AssignerInterface
{
    /// <summary>
    /// Sessions are required so that each client's duplex callback channel stays bound to its
    /// session.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, Namespace = "http://assigner.example/Service", Name = "TheAssignerService", CallbackContract = typeof(IAssignerServiceCallback))]
    [ProtoContract]
    public interface IAssignerService :  IDuplexKeepAlive
    {
        // used to check matching versions during initial handshake
        [OperationContract(IsInitiating = true)]
        int AssignerServiceVersion( );

        [OperationContract(IsInitiating = false, IsOneWay = true)]
        void SendMessage( string mess );

        /// <summary>
        /// Can open a session, so a client may subscribe without first asking for the version.
        /// </summary>
        [OperationContract(IsInitiating = true)]
        ServerSubscriptionReplyArgs UpdateSubscription(ClientSubscriptionRequestArgs clientArgs);


        /// <summary>
        /// Needs an existing session; it cannot be the first call a client makes.
        /// </summary>
        [OperationContract(IsInitiating = false)]
        int CreateProxyControl(int clientInstanceId, int functionHandle, FunctionId functionId );



        // is a one way method, because the client call back returns the rpc result
        [OperationContract(IsInitiating = false, IsOneWay = true)]
        void BatchInput(int clientInstanceId, AssignerBatchSend batch );


        // when the subscribing client connects for the first time, it gets the time on the server.
        // The client then uses that as the basic timing point of its time based events,
        // regardless of the server exiting and restarting.
        [OperationContract(IsInitiating = false)]
        long GetServerTicks( long clientTicks );

        /// <summary>
        /// One-way keep-alive; the client gets no confirmation that it arrived.
        /// </summary>
        [OperationContract(IsInitiating = false, IsOneWay = true)]
        void TellSeverWereAlive(int clientInstanceId);
    }


	/// <summary>
	/// Every member except the version query is one-way, so the server never waits on the client.
	/// </summary>
	[ServiceContract]
    public interface IAssignerServiceCallback : IKeepAlive
    {
		// ReSharper disable UnusedMethodReturnValue.Global
        [OperationContract]
        int AssignerServiceCallbackVersion( );

        // All the callbacks are one way, because the sent info is the rpc result. The client just calls the methods
        // and acts upon them. The aim being to reduce latency and not to clog the cooperative event loops that are
        // used on each end.
        [OperationContract(IsOneWay = true)]
        void ReturnMessage(string mess);

        /// <summary>
        /// Each callback echoes the server instance id and the client's own view of the server
        /// location, so the client can tell which server the reply came from.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReturnProxyDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, int functionHandle, MsgEventArgs e);

        [OperationContract(IsOneWay = true)]
        void ReturnProxyAllDisplayMessage(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, int functionHandle, MsgEventArgs e);

        [OperationContract(IsOneWay = true)]
        void ReturnBatch(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch);

        /// <summary>
        /// Asks the client to resynchronise with the given server instance.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PleaseResynchronise(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation);
    }
}
