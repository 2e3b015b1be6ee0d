using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    // project side use pair is: MultiOutputProxyClient.WaitForOpComplete, which calls Project body in event handler
    [ProtoContract, DataContract]
    public class WaitForLoadCompletionWorkRequest : ClientWorkRequest
    {
        /// Proxy-> Client WaitForLoadCompletionWorkRequest
        /// 
        /// Called from main thread
	    /// Input from MultiOutputProxyClient.WaitForLoadCompletion(string itemName)               InputData: WorkElementStringData    (itemName)      
	    ///              OutputData: n/a           ;   status requests have no data
	    ///              
	    /// Client      : WaitForLoadCompletionWorkRequest from RND and MultiOuputProcessingStub from RND
	    ///              Input: List<WorkElementData>    (of WorkElementStringData   (itemName) )
	    ///              Output: n/a

        public WaitForLoadCompletionWorkRequest( string itemName, string proxyTagName )
            : base(proxyTagName)
        {
            Description = "Wait for asynchronous tasks on item " + itemName;
            InputData.Add(new WorkElementStringData() { StringData = itemName });
        }

        private WaitForLoadCompletionWorkRequest() { } 

        protected override void DoTheClientWork(IProjectClient client)
        {
            var itemName = (InputData.FirstOrDefault() as WorkElementStringData).StringData;
            // The unsaved flag is cleared only after the wait returns. Clearing it before then
            // could let a load still in progress mark the item as modified again.
            client.WaitForLoadCompletion(itemName);

            // after item has been async loaded, the client is now done with it.  tell client its in a pure state, no modifications
            client.ClearUnsavedStatusFlag(itemName);
        }
    }
}
