using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    [ProtoContract, DataContract]
    public class ClearWorkRequest : ClientWorkRequest
    {
        /// Proxy-> Client ClearWorkRequest
        /// 
        /// Called from Project when a new connection is made in order to tell each client to clear its file list
	    /// Input from Project.SSLprojectProxyClient.WorkRequestCompleted                   InputData: WorkElementStringData    (ItemName)
	    ///                                                  Output: n/a
	    ///              OutputData: not used         (let complete in main thread instead of client thread) 
	    ///              
	    /// Client      : ClearWorkRequest                           from RND and MultiOuputProcessingStub from RND
	    ///              Input: n/a
	    ///              Output: Unresolved List<string>
	    ///   
	    /// Services    : SSLprojectServerClient.ClearUnresolvedNames
	    ///              Input: Unresolved List<string>

        public ClearWorkRequest(string itemName, string proxyTagName)
            : base(proxyTagName)
        {
            Description = "Clear item " + itemName + " for " + proxyTagName;
            // The item name goes into the first input entry, which DoTheClientWork reads back.
            InputData.Add(new WorkElementStringData() { StringData = itemName });
        }

        private ClearWorkRequest() { } // protobuf constructor

        protected override void DoTheClientWork(IProjectClient client)
        {
            // This needs a WorkElementStringData as the first input entry. If the list is empty or
            // holds another type, the cast gives null, and the NullReferenceException becomes a
            // generic error in Execute.
            string itemName = (InputData.FirstOrDefault() as WorkElementStringData).StringData;     
            client.ClearProjectItem(itemName);
        }
    }
}
