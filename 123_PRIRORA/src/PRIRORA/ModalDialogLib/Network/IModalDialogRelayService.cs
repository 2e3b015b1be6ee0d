/*
 * Defines the duplex WCF contract that clients call on the relay service, with
 * IModalDialogServiceCallback as the callback contract, so the service can push dialog lists and
 * responses back over each subscriber's session.
 */
using PRIRORA.NetworkUtils.Platform;

using System.ServiceModel;

namespace PRIRORA.ModalDialogLib.Network
{
    #region Server-side service interface

    [ServiceContract(Namespace = "http://PRIRORA.ModalDialogLib", CallbackContract = typeof (IModalDialogServiceCallback))]
    public interface IModalDialogRelayService : IKeepAlive
    {
        [OperationContract]
        void Subscribe(ClientIdentification client);

        [OperationContract]
        void UpdateDialogs(ClientIdentification client, DialogListData data);
        
        [OperationContract]
        void DialogResponse(ClientIdentification client, DialogResponseData data);
    }

    #endregion
}
