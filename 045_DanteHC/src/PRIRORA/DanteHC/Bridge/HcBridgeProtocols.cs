namespace PRIRORA.DanteHC.Bridge
{
    using PRIRORA.Blacklight;
    using PRIRORA.BulkIO;
    using PRIRORA.DualDomainRouting;
    using PRIRORA.DraneNo;

    /// <summary>
    /// Specifies the communications protocols used by the bridge.
    /// </summary>
    public sealed class HcBridgeProtocols : ISpecifiesDualDomainProtocols
    {
        /// <summary>
        /// The TDM protocol is the shared Blacklight instance, exposed only through the interface.
        /// </summary>
        private readonly BlacklightCommunicationsProtocol tdmProtocol;

        /// <summary>
        /// Initializes a new instance of the <see cref="HcBridgeProtocols"/> class.
        /// </summary>
        public HcBridgeProtocols()
        {
            // Every instance refers to the same protocol object, so comparing by reference works.
            this.tdmProtocol = BlacklightCommunicationsProtocol.Instance;
        }

        /// <summary>
        /// Gets the Dante communications protocol in use.
        /// </summary>
        /// <value>
        /// Since we are on HC we can only have Tempest products in the network
        /// </value>
        public DanteCommunicationsProtocol DanteProtocol => DanteCommunicationsProtocol.Instance;

        /// <summary>
        /// Gets the TDM communications protocol in use.
        /// </summary>
        TdmCommunicationsProtocol ISpecifiesDualDomainProtocols.TdmProtocol => this.tdmProtocol;
    }
}
