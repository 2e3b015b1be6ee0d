/*
 * Builds switch VLAN messages for a named device through AudinateMessage.Build: a plain query, and
 * a control message whose label shows the enum name and whose payload is the enum value cast to
 * uint.
 */
namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates switch_vlan_control messages.
    /// </summary>
    public class SwitchVlanControlMessageFactory
    {
        public TxMessage BuildQueryMessage(string deviceName)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.SwitchVlanQuery, "switch VLAN query");
        }

        public TxMessage BuildControlMessage(string deviceName, SwitchVlanId switchVlanId)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.SwitchVlanControl, "switch VLAN " + switchVlanId, (uint)switchVlanId);
        }
    }
}
