using System.ServiceModel;

namespace PRIRORA.ModalDialogLib.Network
{
    public interface IModalDialogServiceCallback
    {
        /// <summary>
        /// Handle a dialog list from the network
        /// </summary>
        /// <param name="dialogListData"></param>
        [OperationContract(IsOneWay = true)]
        void ReturnDialogs(DialogListData dialogListData);

        /// <summary>
        /// Handle a dialog response from the network
        /// </summary>
        /// <param name="responseData"></param>
        [OperationContract(IsOneWay = true)]
        void ReturnResponse(DialogResponseData responseData);
    }
}
