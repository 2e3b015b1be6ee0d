using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// One input or output of a slot, carrying some signals over one or more components.
    /// </summary>
    public class Io : Domain, ISumsSignals, ICarriesSignals
    {
        public Io(Slot slot, ushort number, IoStyle ioStyle, string name, Signals carriedSignals, uint summingCount)
            : base(slot, number, name, ioStyle)
        {
            CarriedSignals = carriedSignals;
            SummingCount = summingCount;
        }

        public ushort Index => Number;

        public Signals CarriedSignals { get; }

        /// <summary>
        /// How many sources this I/O may sum.
        /// </summary>
        public uint SummingCount { get; }

        /// <summary>
        /// Whether something is plugged into this I/O.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>The name of the I/O's signal format: the signals it carries (143's query results show it).</summary>
        public string GetFormatName() => CarriedSignals.ToString();
    }
}
