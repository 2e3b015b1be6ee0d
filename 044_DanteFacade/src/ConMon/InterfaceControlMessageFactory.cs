/*
 * Builds the interface query message for a named device by passing its message type and a text
 * label to AudinateMessage.Build.
 */
namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates interface_control messages.
    /// </summary>
    public class InterfaceControlMessageFactory
    {
        public TxMessage BuildMessage(string deviceName)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.InterfaceQuery, "interface query");
        }
    }
}
