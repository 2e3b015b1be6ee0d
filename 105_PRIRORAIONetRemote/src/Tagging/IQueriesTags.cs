using System.ServiceModel;
using PRIRORA.IONet.Tagging;

namespace PRIRORA.IONet.Remote.Tagging
{
    /// <summary>
    /// Expose functionality to access NetQueryService for reading the server's global tags.
    /// </summary>
    [ServiceContract]
    public interface IQueriesTags
    {
        [OperationContract]
        int QueriesTagsVersion();

        /// <summary>
        /// Returns every global tag at once; it is used to fill the whole cache.
        /// </summary>
        [OperationContract]
        GlobalTag[] GetGlobalTags();
    }
}
