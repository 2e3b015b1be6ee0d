namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// One channel of an I/O (e.g. left or right of a stereo input); it shares the I/O's style.
    /// </summary>
    public class Component : Domain, ISumsSignals, ICarriesSignals
    {
        public Component(Io io, ushort number, string name, Signals carriedSignals, uint summingCount)
            : base(io, number, name, io.IOStyle)
        {
            CarriedSignals = carriedSignals;
            SummingCount = summingCount;
        }

        public Signals CarriedSignals { get; }

        public uint SummingCount { get; }

        /// <summary>Whether the component is connected to what it stands for (e.g. a Dante channel).</summary>
        public bool IsConnected { get; set; }
    }
}
