namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates switch_vlan_control messages.
    /// </summary>
    public class SwitchVlanControlMessageFactory
    {
    }
}
