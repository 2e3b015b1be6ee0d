using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    [ProtoContract, DataContract]
    public class CommandModeWorkRequest: ClientWorkRequest
    {
        /// Proxy-> Client CommandModeWorkRequest
        /// 
        /// Called from main thread
	    /// Input from SSLprojectProxyClient.NotifyCommandModeChange                   InputData: n/a     ( mode available as field)
	    ///              OutputData: n/a          (no op)
	    ///              
	    /// Client      : CommandModeWorkRequest      from RND and MultiOuputProcessingStub from SCC, MOS, TE
	    ///              Input: n/a      ( mode available as field)
	    ///              Output: n/a 
	    ///   
	    /// Services    : PRIRORAProjectCommandMode.CommandMode.Set from  client command mode setter (called on main thread for client remote lib & shistory only
	    ///              Input: bool setter, CommandMode newMode
	    ///              Output: n/a

        [ProtoMember(1), DataMember]
        private CommandMode m_newMode;

         public CommandModeWorkRequest( string proxyTagName, CommandMode newMode)        // CommandMode type is clone of TransportClient.CommandMode
            : base(proxyTagName)
        {
            m_newMode = newMode;
            Description = string.Format("Command mode change to {0} for {1}", newMode, proxyTagName);
        }

        private CommandModeWorkRequest() { } // protobuf constructor

        protected override void DoTheClientWork(IProjectClient client)
        {
            // No output is produced; the client only gets the mode change.
            client.NotifyCommandModeChange(m_newMode);     
        }

    }
}
