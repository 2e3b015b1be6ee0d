namespace PatchRouting
{
    using PRIRORA.IONet;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// A Direct Route specification.
    /// </summary>
    internal class DatabaseAttributePaneEditor
    {
        /// <summary>
        /// Backing field for SourceAddress.
        /// </summary>
        private readonly Address sourceAddress;

        /// <summary>
        /// Backing field for DestAddress.
        /// </summary>
        private readonly Address destAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseAttributePaneEditor"/> class.
        /// </summary>
        /// <param name="sourceAddress">
        /// The source address.
        /// </param>
        /// <param name="destAddress">
        /// The destination address.
        /// </param>
        public DatabaseAttributePaneEditor(
            Address sourceAddress = default,
            Address destAddress = default)
        {
            // At least one of the two addresses must be non-default. A spec with only one set is
            // allowed.
            PriroraAssert.Assert(sourceAddress != default(Address) || destAddress != default(Address));

            this.sourceAddress = sourceAddress;
            this.destAddress = destAddress;
        }

        /// <summary>
        /// Gets the source address.
        /// </summary>
        public Address SourceAddress => this.sourceAddress;

        /// <summary>
        /// Gets the destination address.
        /// </summary>
        public Address DestAddress => this.destAddress;
    }
}
