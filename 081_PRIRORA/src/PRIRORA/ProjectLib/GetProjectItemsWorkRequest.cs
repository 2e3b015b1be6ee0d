using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    [ProtoContract, DataContract]
    public class GetProjectItemsWorkRequest : ClientWorkRequest
    {
        /// Proxy-> Client GetProjectItemsWorkRequest
        /// 
        /// Called on a GetProjectItems rqst from Project when a new connection is made in order to get a list of all project items 
	    /// Input from ProjectView.SSLprojectProxyClient.WorkRequestCompleted                   InputData: n/a
	    ///              OutputData: ProjectItemsNameData         
	    ///              
	    /// Client      : GetProjectItemsWorkRequest      from RND and MultiOuputProcessingStub from RND
	    ///              Input: n/a
	    ///              Output: ProjectItemsNameData 
	    ///   
	    /// Services    : SSLprojectServerClient.GetProjectItemsTask.CompleteTask when it gets a response from request
	    ///              Input: List<WorkElementData>     // of ProjectItemsNameData

        public GetProjectItemsWorkRequest(string proxyTagName)
            : base(proxyTagName)
        {
            Description = "Get all items names for " + proxyTagName;
        }

        /// <summary>
        /// The names are copied with ToList so that OutputData holds a fixed list. If
        /// GetPermanentProjectItemsNames returns null, ToList throws and the request ends with an
        /// error.
        /// </summary>
        protected override void DoTheClientWork(IProjectClient client)
        {
            ProjectItemsNameData projectItems = new ProjectItemsNameData()
            {
                ProjectItemNames = client.GetPermanentProjectItemsNames().ToList()
            };
            OutputData.Add(projectItems);
        }
    }
}
