namespace PRIRORA.IONet
{
    /// <summary>
    /// The addresses a routing query is limited to. (The routing view models (140) build one per
    /// routable domain of the XY routing grid; the routing engine's query services (143) take
    /// it.)
    /// </summary>
    public sealed class AddressingScope
    {
        private readonly Address[] addresses;

        private AddressingScope(Address[] addresses)
        {
            this.addresses = addresses;
        }

        /// <summary>
        /// A scope of the addresses (a copy of them).
        /// </summary>
        public static AddressingScope Build(Address[] addresses)
        {
            return new AddressingScope((Address[])addresses.Clone());
        }

        public AddressingScope DeepClone()
        {
            return Build(addresses);
        }
    }
}
