namespace PRIRORA.BulkIO
{
    using NetworkTypes.IODevice;
    using NetworkTypes.Redundancy;

    /// <summary>
    /// Driver of the primary port of a MADI connector: the port takes its global, lock status and
    /// redundancy status indices, and its sample rate, from the connector.
    /// </summary>
    public abstract class PrimaryMadiPortDriver : MadiPortDriver
    {
        private readonly MadiConnector madiConnector;

        /// <summary>
        /// Names the port within its card; without one the port is named "Port n" after its card.
        /// </summary>
        private readonly IMadiPortEnvironment portEnvironment;

        protected PrimaryMadiPortDriver(MadiConnector madiConnector, IMadiPortEnvironment portEnvironment)
            : base(madiConnector.Index, madiConnector.LockStatusIndex, madiConnector.RedundancyStatusIndex)
        {
            this.madiConnector = madiConnector;
            this.portEnvironment = portEnvironment;

            this.SampleRate = madiConnector.SampleRateStatus.SampleRate ?? NetworkTypes.SampleRate.None;
            madiConnector.SampleRateStatus.SampleRateChanged += (sender, args) => this.SampleRate = args.SampleRate;
        }

        /// <summary>
        /// The connector whose IO slots the port carries.
        /// </summary>
        public MadiConnector MadiConnector
        {
            get { return this.madiConnector; }
        }

        public override string NameWithinHost
        {
            get
            {
                var environment = this.portEnvironment;
                if (environment == null)
                {
                    return base.NameWithinHost;
                }

                var host = this.Host;
                return environment.GetPortName(this.IndexOnHost, host?.Name, this.AssociateWithGroup, host?.Index ?? 0);
            }
        }

        /// <summary>
        /// Ports pair up on their card: the port at an even index is the main port of its pair and
        /// the next port its backup.
        /// </summary>
        public override void ConfigureRedundancy(RedundancyScheme redundancyScheme, bool isReadOnly = false, bool? enable = default)
        {
            var rank = this.IndexOnHost % 2 == 1 ? RedundancyRank.Backup : RedundancyRank.Main;
            this.ConfigureRedundancy(redundancyScheme, rank, isReadOnly, enable);
        }
    }
}
