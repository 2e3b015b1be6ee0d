/*
 * A WCF service contract that lets a client register or unregister its session for service
 * callbacks.
 */
using System.ServiceModel;

namespace PRIRORA.RemotingFramework
{
    [ServiceContract]
    public interface ISubscribesServiceCallbacks
    {
        [OperationContract]
        void SubscribeCallback();

        [OperationContract]
        void UnsubscribeCallback();
    }
}
