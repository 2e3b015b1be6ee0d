/*
 * WCF contract for changing label associations on the server, each binding an Address to a ushort
 * label id; register, update and deregister each return a bool.
 */
using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Remote.Labelling
{
    /// <summary>
    /// Expose functionality to access LabellingService of the NetSetup for registering/lookuping <see cref="Address">Addresses</see>
    /// and labels.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.Labelling", Name = "LabellingService")]
    public interface ILabellingService : IKeepAlive
    {
        #region IKeepAlive implementation

        /// <summary>
        /// Version operation kept in the keep-alive region of the contract.
        /// </summary>
        [OperationContract]
        int LabellingServiceVersion();

        #endregion

        [OperationContract]
        bool RegisterLabelAssociation(Address associatedAddress, ushort labelId);

        [OperationContract]
        bool UpdateLabelAssociation(Address associatedAddress, ushort newLabelId);

        [OperationContract]
        bool DeregisterLabelAssociation(Address associatedAddress);
    }
}
