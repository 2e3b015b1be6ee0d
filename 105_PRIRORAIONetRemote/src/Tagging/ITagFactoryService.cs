using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.IONet.Remote.Tagging
{
    /// <summary>
    /// Service for making, removing and ordering the server's global tags; clients learn of the
    /// results through the query service notifications.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.TagFactoryService", Name = "TagFactoryService")]
    public interface ITagFactoryService : IKeepAlive
    {
        [OperationContract]
        int TagFactoryServiceVersion();

        /// <summary>False when a tag of that name is already registered.</summary>
        [OperationContract]
        bool CreateGlobalTag(string tagName, bool isTopLevel);

        [OperationContract]
        bool DeleteGlobalTag(string tagName);

        /// <summary>
        /// Moves the tag to <paramref name="newTagIndex"/> (zero-based; negative indexes count back
        /// from the end).
        /// </summary>
        [OperationContract]
        bool MoveGlobalTag(string tagName, int newTagIndex);

        [OperationContract]
        bool SortGlobalTags(bool topLevelOnly, bool recursive);
    }
}
