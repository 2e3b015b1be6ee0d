using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    [ProtoContract, DataContract]
    public class SaveWorkRequest : ClientWorkRequest                // called from project - calling client save using SaveRequestDataMode
    {
	    /// Proxy-> Client SaveWorkRequest
	    ///  
	    /// called as result of Main Thread Project.SSLprojectProxyClient.Save 
	    /// Input from TransportClient.SSLprojectProxyClient             InputData: List<WorkElementData>    (WorkElementStringData)	; Mode as field
	    ///              OutputData: n/a    (let complete in main thread instead of client thread)
	    ///              
	    /// Client      : SaveWorkRequest    from RND and MultiOuputProcessingStub from RND
	    ///              Input:	List<WorkElementData>    (WorkElementStringData)	; Mode as field
	    ///              Output: SaveableBinaryItemData
	    ///   
	    /// Services    : SSLprojectServerClient.SaveProjectItemTask.ReceiveSaveWorkRequestResult  when it gets a response from request
	    ///              Input: List<WorkElementData>     (of SaveableBinaryItemData)

        [ProtoMember(1), DataMember]
        private readonly SaveRequestDataMode m_dataMode;

        public SaveWorkRequest( string itemName, string proxyTagName, SaveRequestDataMode mode)
            : base(proxyTagName)
        {
            m_dataMode = mode;
            Description = string.Format("{0} {1} for {2}", mode, itemName, proxyTagName);
            InputData.Add(new WorkElementStringData() { StringData = itemName });
        }

        private SaveWorkRequest() { } // protobuf constructor

        protected override void DoTheClientWork(IProjectClient client)
        {
            byte[] data = null;
            // An empty or wrongly typed input skips the save instead of throwing.
            if( InputData.FirstOrDefault() is WorkElementStringData)
            {
                string itemName = (InputData.FirstOrDefault() as WorkElementStringData).StringData;
                data = client.SaveProjectItem(itemName, m_dataMode);
            }

            // A null save result adds no output entry, and the request still reports ExecutedOk.
            if (data != null)
            {
                OutputData.Add(new SaveableBinaryItemData(ProxyClientTagName, data));
            }
        }
    }
}
