namespace PRIRORA.BulkIO
{
    using System.Linq;
    using IODevice;
    using IODevice.Memory;
    using IONet.Domains;
    using NetworkTypes.IODevice;
    using NetworkTypes.Redundancy;

    /// <summary>
    /// Primary MADI port driver of the main DSP core: the port's IO is published in the I/O net
    /// through its <see cref="MadiPortNetDomains"/>, and the units attached to it are hosted by its
    /// <see cref="BulkIODevicesHost"/>, which reads their control memory.
    /// </summary>
    public class MainDspCorePrimaryMadiPortDriver : PrimaryMadiPortDriver, MemoryController.IListener
    {
        private readonly MadiPortNetDomains madiPortNetDomains;
        private readonly BulkIODevicesHost devicesHost;

        public MainDspCorePrimaryMadiPortDriver(MadiPortNetDomains madiPortNetDomains, IMadiPortEnvironment portEnvironment)
            : base(madiPortNetDomains.MadiConnector, portEnvironment)
        {
            this.madiPortNetDomains = madiPortNetDomains;
            // The net domains register according to this port's redundancy.
            this.madiPortNetDomains.MadiRedundancyProvider = this;
            this.devicesHost = new BulkIODevicesHost(this);
            FinishInit();
        }

        public override RedundancyRank DspCoreRedundancyRank
        {
            get { return RedundancyRank.Main; }
        }

        /// <summary>
        /// The port's slot, IO and audio component domains in the I/O net.
        /// </summary>
        public MadiPortNetDomains MadiPortNetDomains
        {
            get { return this.madiPortNetDomains; }
        }

        /// <summary>
        /// The host of the units attached to the port.
        /// </summary>
        public BulkIODevicesHost DevicesHost
        {
            get { return this.devicesHost; }
        }

        /// <summary>
        /// Called with control memory that no hosted or conflicting device handles.
        /// </summary>
        public MemoryActivityHandler HandleUnaccountedActivityInMemory { get; set; }

        /// <summary>
        /// The port's configuration together with the settings of the devices it hosts.
        /// </summary>
        public override PortConfiguration Configuration
        {
            get
            {
                var configuration = base.Configuration;
                configuration.DevicesSettings = this.DevicesHost.HostedDevices.Select(device => device.Settings).ToArray();
                return configuration;
            }
        }

        /// <summary>
        /// Starts reading the connector's control memory: the whole memory is handed over at once,
        /// then each change as it comes.
        /// </summary>
        public void ExitProcess()
        {
            this.MadiConnector.MemoryController.SetListener(this);
        }

        void MemoryController.IListener.MemoryChangeHandler(int daisyChainIndex, int address, int count, uint[] changedMemory)
        {
            this.DevicesHost.ProcessIOControlMemory(daisyChainIndex, changedMemory, address, count);
        }

        protected override void RegisterIntoCurrentEnvironment(SubHost subHost)
        {
            base.RegisterIntoCurrentEnvironment(subHost);

            this.MadiPortNetDomains.RegisterIntoEnvironment(this.Environment, subHost, this.Name);
        }

        protected override void HandleNameChanged()
        {
            base.HandleNameChanged();

            // The port is first named while its base is built, before its net domains are set.
            this.MadiPortNetDomains?.ApplyNameToNetSlot(this.Name);
        }

        protected override void HandleIsFittedChanged()
        {
            base.HandleIsFittedChanged();

            this.MadiPortNetDomains.IsFitted = this.IsFitted;
        }

        protected override void ProcessChangedRedundancy(Redundancy newRedundancy, Redundancy oldRedundancy)
        {
            base.ProcessChangedRedundancy(newRedundancy, oldRedundancy);

            // Before the port joins an environment its domains are not built yet; registration
            // then follows the redundancy of that moment.
            if (this.IsIntegratedIntoEnvironment)
            {
                this.MadiPortNetDomains.AdjustRegistrationOfNetDomains();
            }
        }
    }
}
