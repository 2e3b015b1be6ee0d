using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using System.IO;

namespace PRIRORA.ProjectLib
{
    [ProtoContract, DataContract]
    public class LoadWorkRequest : ClientWorkRequest
    {
        /// Proxy-> Client LoadWorkRequest
        /// 
        /// called as result of Main Thread Project.SSLprojectProxyClient.Load 
	    /// Input from TransportClient.SSLprojectProxyClient             InputData: List<WorkElementData>    (List of ProjectItemFileData)
	    ///              OutputData: n/a       
	    ///              
	    /// Client      : LoadWorkRequest from RND and MultiOuputProcessingStub from RND
	    ///              Input: List<WorkElementData>    ( of ProjectItemFileData) 
	    ///              Output: n/a
	    ///   
	    /// Services    : SSLprojectServerClient.LoadProjectItemsTask.CompleteProject when it gets an ACK back from the request being sent
	    ///              Input: n/a

        public LoadWorkRequest( string proxyTagName, string nameOfItemToLoad)
            : base(proxyTagName)
        {
            // The item name is used only in the description. The data to load has to be put in
            // InputData separately by the caller.
            Description = "Load item " + nameOfItemToLoad + " for client " + proxyTagName;
        }

        private LoadWorkRequest() { } // protobuf constructor

        protected override void DoTheClientWork(IProjectClient client)
        {
            // This needs a BinaryProjectItemData as the first input entry. Anything else gives
            // null, and reading ItemName then throws outside the try, which ends up as a generic
            // error.
            var itemToLoad = InputData.FirstOrDefault() as BinaryProjectItemData;

            try
            {
                client.LoadProjectItem(itemToLoad.ItemName, itemToLoad.Data);
            }
            catch (InvalidDataException ex)
            {
                throw new WorkRequestErrorException(ex.Message, ex);
            }
        }
    }
}
