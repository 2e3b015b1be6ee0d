/*
 * Declares the WCF duplex contract between the project server and its clients. A client opens a
 * required session on IProjectService by calling ProjectServiceVersion or Subscribe, and it
 * receives server calls through IProjectServiceCallback. Unsubscribe ends the session.
 */
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ProjectLib;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;

namespace PRIRORA.ProjectLib
{
    [ServiceContract]
    public interface IProjectServiceCallback : IKeepAlive
    {
        [OperationContract(IsOneWay = true)]
        void ExecuteWorkRequest(ClientWorkRequest e);

        /// <summary>
        /// Not one-way, so the caller waits for the client to return its status.
        /// </summary>
        [OperationContract]
        ProcessingStatus GetProcessingStatus();

        [OperationContract(IsOneWay = true)]
        void PingClient(string message);
    }

    public enum RequestType
    {
        Add,
        Remove,
    }

    public interface IProjectCallback
    {
        void DoCallback(ProxyClientDetails details, CallbackOpType callbackOpType);
    }

    public delegate void ServerAvailabilityChanged(bool connected);

    [ServiceContract(Namespace = "http://PRIRORA.ProjectLib",
                    CallbackContract = typeof(IProjectServiceCallback),
                    SessionMode = SessionMode.Required)]
    [ProtoBuf.ProtoContractAttribute]
    public interface IProjectService : IDuplexKeepAlive, IKeepAlive
    {
        [OperationContract(IsInitiating = true)]
        int ProjectServiceVersion();

        [OperationContract(IsInitiating = true)]
        void Subscribe(System.Guid guid, ClientSubscriptionData subData);

        /// <summary>
        /// Marks the session as terminating, so no later call can use it.
        /// </summary>
        [OperationContract(IsOneWay = true, IsTerminating = true)]
        void Unsubscribe(System.Guid guid);

        /// <summary>
        /// Not initiating, so Subscribe or ProjectServiceVersion must already have opened the
        /// session.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = false)]
        void Ping(System.Guid guid, string message);

        [OperationContract(IsOneWay = true, IsInitiating = false)]
        void ReturnRequestReply(System.Guid guid, ClientWorkRequest request);
    }
}
