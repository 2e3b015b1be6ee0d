/*
 * Pairs a client's identification with the WCF operation context captured when it subscribed, so
 * the relay service can reach that client's callback channel, check that it is still open, and
 * match it by session ID when the channel closes or faults.
 */
using PRIRORA.NetworkDatabaseLib;

using System.ServiceModel;

namespace PRIRORA.ModalDialogLib.Network
{
    public class ClientConnection
    {

        public ClientConnection(ClientIdentification id)
        {
            Id = id;
        }
        
        public ClientIdentification Id { get; private set; }

        public OperationContext Context { get; set; }

        public IContextChannel Channel
        {
            get
            {
                // With no context there is no channel, so this returns null and lets ChannelOpen
                // and ToString report that instead of throwing.
                if (Context == null)
                {
                    return null;
                }

                return Context.Channel;
            }
        }

        public bool ChannelOpen
        {
            get { return Channel != null && Channel.State == CommunicationState.Opened; }
        }

        public override string ToString()
        {
            return Id + " Channel=" + (Channel != null ? Channel.State.ToString() : "null");
        }
    }
}
