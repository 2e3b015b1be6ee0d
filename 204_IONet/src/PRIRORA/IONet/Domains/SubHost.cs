using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// A part of a host (a card, a device's I/O block) that holds slots.
    /// </summary>
    public class SubHost : Domain
    {
        public SubHost(Host host, ushort number, string name)
            : base(host, number, name, IoStyle.System)
        {
        }
    }
}
