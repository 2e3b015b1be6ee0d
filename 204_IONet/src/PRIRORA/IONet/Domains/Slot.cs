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
    }
}
