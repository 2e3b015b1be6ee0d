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

        /// <summary>Whether the part the sub-host stands for is connected (046's Dante HC drivers set a sub-host's from a device switch).</summary>
        public new bool IsConnected { get; set; }
    }
}
