/*
 * Adds or removes the remote client tags that tie a console IP address to a slot on the server.
 * Each call builds a network tag and a channels tag for the IP address. It also builds a meter
 * bridge tag when a bridge address is given. Each tag carries the network group looked up in
 * NetworkDatabase and the slot index. The call then registers all the tags with the server's
 * client list or removes them all, tracing an error if any step reports failure.
 */
using System.Linq;
using System.ServiceModel;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ProjectLib
{
    public class RemoteClientDataAssignments
    {
        private static readonly SeverityTraceSource s_trace = 
            new SeverityTraceSource( "RemoteClientDataAssignments",  System.Diagnostics.SourceLevels.Warning);

        private readonly Server m_server;
        /// <summary>
        /// Serializes DoSlotAssignCommand calls on this instance, so the add or remove steps of two
        /// commands never interleave.
        /// </summary>
        private readonly object m_dataLock = new object();                //  separation of slot assignments from state changes 

        public RemoteClientDataAssignments(Server server)
        {
            m_server = server;
        }

        public void DoSlotAssignCommand(SlotAssignmentCommand cmd, string ipAddr, int slotIndex, string meterBridgeIpAddr)
        {
            lock (m_dataLock)
            {
                var console = NetworkDatabase.Instance.GetNetworkGroup(ipAddr);

                // The slot index is converted to uint, so a negative value wraps; for example, -1
                // becomes 4294967295.
                var network = new TagAssignmentData(ComponentType.NetworkClient, ipAddr, console,                   (uint)slotIndex, -1);
                var channels = new TagAssignmentData(ComponentType.ChannelsClient, ipAddr, console,                 (uint)slotIndex, -1);

                TagAssignmentData meters = null;
                // A null bridge address means no meter bridge tag is built, added or removed.
                if (meterBridgeIpAddr != null)
                {
                    var bridge = NetworkDatabase.Instance.GetNetworkGroup(meterBridgeIpAddr);
                    meters = new TagAssignmentData(ComponentType.MeterBridgeClient, meterBridgeIpAddr, bridge, (uint)slotIndex, -1);
                }

                // Any command other than AddClients takes the removal branch.
                if (cmd == SlotAssignmentCommand.AddClients)
                {

                    // The && operator stops at the first failure: if the network tag is not added,
                    // the channels and meter tags are not tried, and tags already added stay in
                    // place.
                    bool ok = m_server.Clients.AddTagForRemote(network) && m_server.Clients.AddTagForRemote(channels);
                    if (meters != null)
                    {
                        ok = ok && m_server.Clients.AddTagForRemote(meters);
                    }
                    if (!ok)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                            string.Format("DoSlotAssignCommand: failed to add tags for \"{0}=>{1}\".",
                            ipAddr, slotIndex) +
                            "Meter bridge IP \"" + meterBridgeIpAddr + "\"");
                    }
                }
                else // restore (we always assume all we need to restore was attached before...) 
                {
                    // Removal follows the same short-circuit order, so a failed network removal
                    // skips the remaining removals.
                    bool ok = m_server.Clients.RemoveTag(network) && m_server.Clients.RemoveTag(channels);
                    if (meters != null)
                    {
                        ok = ok && m_server.Clients.RemoveTag(meters);
                    }
                    if (!ok)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                            string.Format("DoSlotAssignCommand: failed to remove tags for \"{0}=>{1}\". ",
                            ipAddr, slotIndex) +
                            "Meter bridge IP \"" + meterBridgeIpAddr + "\"");
                    }
                }
            }
        }
    }
}
