using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// How the I/Os in a slot are laid out.
    /// </summary>
    public enum Arrangement
    {
        Full,
        // How routing query results lay out their nested results (139).
        Contiguous,
        Stripe,
        Series,
        /// <summary>The I/Os of a physical port (e.g. a MADI port) in their order on it.</summary>
        Physical,
        // How the routing view models (140) read routing query results' nested results.
        Serial,
        Parent,
        SingleChainRing,
        /// <summary>The I/Os of the console's own routing (039's local I/O registries make their slots so).</summary>
        Router,
        // How the routing engine's query results (143) lay out their nested results: a domain
        // group's domains in a column, a category's members, and sub domains that go by their
        // components.
        Vertical,
        Category,
        Componentwise,
    }

    /// <summary>
    /// A group of I/Os within a sub host (e.g. a device's inputs).
    /// </summary>
    public class Slot : Domain
    {
        public Slot(SubHost subHost, ushort number, string name, Arrangement arrangement)
            : base(subHost, number, name, IoStyle.System)
        {
            ArrangementOfSubDomains = arrangement;
        }

        public Arrangement ArrangementOfSubDomains { get; set; }

        /// <summary>Whether the physical port the slot stands for is connected (e.g. a MADI port carrying channels).</summary>
        public bool IsConnected { get; set; }
    }
}
