using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.IONet.Remote.Tagging
{
    /// <summary>
    /// Service for putting the server's global tags on its domains and taking them off.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.TaggingService", Name = "TaggingService")]
    public interface ITaggingService : IKeepAlive
    {
        [OperationContract]
        int TaggingServiceVersion();

        [OperationContract]
        bool AddGlobalTagToDomain(string tagName, Address domainAddress);

        [OperationContract]
        bool RemoveGlobalTagFromDomain(string tagName, Address domainAddress);
    }
}
