/*
 * Builds a routing ready query for the named device through AudinateMessage.Build, with its
 * message type and a text label.
 */
namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates routing_ready_query messages.
    /// </summary>
    public class RoutingReadyQueryMessageFactory
    {
        public TxMessage BuildMessage(string deviceName)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.RoutingReadyQuery, "routing ready query");
        }
    }
}
