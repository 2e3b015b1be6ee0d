using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    [ProtoContract, DataContract]
    public class GetItemsStatusWorkRequest : ClientWorkRequest
    {
        /// Proxy-> Client GetItemsStatusWorkRequest
        /// 
        /// Called from main thread
	    /// Input from SSLprojectProxyClient.GetClientProjectItemsStatus                   InputData: n/a
	    ///              OutputData: n/a         ;   status requests have no data
	    ///              
	    /// Client      : GetItemsStatusWorkRequest   from RND and MultiOuputProcessingStub from RND
	    ///              Input: n/a
	    ///              Output: List<ProjectItemStatusData> 
	    ///   
	    /// Services    : SSLprojectServerClient.GetClientProjectItemsStatus.CompleteTask when it gets a response from request
	    ///              Input: List<WorkElementData>     ( of ProjectItemStatusData) 

        [ProtoMember(1), DataMember]
        private readonly ItemsGetMode m_mergeMode;
        public GetItemsStatusWorkRequest(string proxyTagName, ItemsGetMode mode)
            : base(proxyTagName)
        {
            Description = string.Format("Get save status of all items for {0} ({1} mode)", proxyTagName, mode);
            m_mergeMode = mode;
        }

        private GetItemsStatusWorkRequest() { } // protobuf constructor

        protected override void DoTheClientWork(IProjectClient client)
        {
            // Only MergeRequests turns merging on; every other ItemsGetMode value passes false.
            var itemsStatus = client.GetAllProjectItemsStatus(m_mergeMode == ItemsGetMode.MergeRequests).ToList();
            // back in client, add ProjectItemStatusData to output queue... 
            itemsStatus.ForEach( (captionSet)=>
                { 
                    // The client's own status object is given this request's tag before it is
                    // copied. The ProjectItemStatusData constructor is what sets that tag on the
                    // copy.
                    captionSet.ClientName = ProxyClientTagName;             // identify the client tag in the RemoteClient item status object
                    OutputData.Add( new ProjectItemStatusData( captionSet.ClientName, captionSet.ItemName, captionSet.ItemType, captionSet.ModStatus));	
                });
        }
    }
}
