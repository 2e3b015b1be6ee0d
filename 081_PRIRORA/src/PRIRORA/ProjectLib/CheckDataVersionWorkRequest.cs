using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using System.IO;

namespace PRIRORA.ProjectLib
{
    [ProtoContract, DataContract]
    public class CheckDataVersionWorkRequest : ClientWorkRequest
    {
        /// Proxy-> Client CheckDataVersionWorkRequest
        /// 
        /// Called from main thread
	    /// Input from SSLprojectProxyClient.CheckDataVersion                   InputData: List<WorkElementData>    (List of ProjectItemFileData)
	    ///              OutputData: null      (return typed value in client thread instead of main thread)
	    ///              
	    /// Client      : CheckDataVersionWorkRequest   from RND and MultiOuputProcessingStub from RND
	    ///              Input: List<WorkElementData>    (List of ProjectItemFileData)
	    ///              Output: n/a
	    ///   
	    /// Services    : n/a
	    ///              Input: n/a
	    ///              Output: n/a

        public CheckDataVersionWorkRequest(string proxyTagName)
            : base(proxyTagName)
        {
            Description = "Check data version for " + proxyTagName;
        }

        private CheckDataVersionWorkRequest() { } // protobuf constructor

        protected override void DoTheClientWork(IProjectClient client)
        {
            try
            {
                // Only the BinaryProjectItemData entries are checked, and any other input types
                // are skipped. The ToList copies the filtered entries before the loop starts.
                foreach ( var item in InputData.OfType<BinaryProjectItemData>().ToList())
                {
                    client.CheckProjectItemDataVersion(item.ItemName, item.Data);
                }
            }

            catch (InvalidDataException ex)
            {
                throw new WorkRequestErrorException(ex.Message, ex);
            }
        }
    }
}
