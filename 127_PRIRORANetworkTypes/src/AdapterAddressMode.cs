/*
 * Adapter address modes, where DHCP is an alias sharing Dhcp's value 0.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AdapterAddressMode
    {
        Dhcp,
        Fixed,
        DHCP = Dhcp,
    }
}
