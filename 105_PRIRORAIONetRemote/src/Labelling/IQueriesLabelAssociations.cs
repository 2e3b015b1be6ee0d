using System.ServiceModel;
using PRIRORA.IONet.Labelling;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Remote.Labelling
{
    /// <summary>
    /// Expose functionality to access NetQueryService for reading cached server label association data.
    /// </summary>
    [ServiceContract]
    public interface IQueriesLabelAssociations
    {
        [OperationContract]
        int QueriesLabelAssociationsVersion();

        /// <summary>
        /// Returns every association at once; it is used to fill the whole cache.
        /// </summary>
        [OperationContract]
        LabelAssociation[] GetLabelAssociations();
    }
}
