namespace PRIRORA.BulkIO
{
    using System.Collections.Generic;
    using System.Linq;
    using IODevice;
    using NetworkTypes;
    using NetworkTypes.IODevice;
    using NetworkTypes.Redundancy;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// MADI port range SigNet device driver.
    /// </summary>
    /// <remarks>Derived driver classes for each device containing MADI ports will typically implement an indexer property
    /// to make individual MADI port drivers retrievable.
    /// Similarly instantiated drivers which include redundant MADI port pairs will typically implement an indexed property
    /// to make individual redundant pair drivers retrievable.</remarks>
    public abstract partial class MadiPortRangeDriver : Card, IRedundantDspCoreComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MadiPortRangeDriver"/> class.
        /// </summary>
        /// <param name="index">Index of the MADI port range signet device.</param>
        /// <param name="primaryMadiPorts">Primary ports in this instance.</param>
        /// <param name="dspCoreRedundancyRank">Whether this card plays a significant role in a redundant DSP core instance.</param>
        /// <remarks>This constructor will generally be called by a device constructor.</remarks>
        protected MadiPortRangeDriver(
            int index,
            IEnumerable<PrimaryMadiPortDriver> primaryMadiPorts,
            RedundancyRank dspCoreRedundancyRank = RedundancyRank.Main)
            : this(index, primaryMadiPorts, Enumerable.Empty<SecondaryMadiPortDriver>(), dspCoreRedundancyRank)
        {
            PriroraAssert.Assert(primaryMadiPorts != null, "primaryMadiPorts != null");
            // The chained constructor has already consumed the sequence, so these checks run after
            // construction; a lazily built sequence is enumerated more than once.
            PriroraAssert.Assert(PriroraAssert.ForAll(primaryMadiPorts, port => port != null), "PriroraAssert.ForAll(primaryMadiPorts, port => port != null)");
        }

        /// <summary>
        /// Shared constructor: copies both port sequences, claims every port as its host, and
        /// builds redundant pairs only from main DSP core primary ports that can be paired.
        /// </summary>
        protected MadiPortRangeDriver(
            int index,
            IEnumerable<PrimaryMadiPortDriver> primaryMadiPorts,
            IEnumerable<SecondaryMadiPortDriver> secondaryMadiPorts,
            RedundancyRank dspCoreRedundancyRank)
        {
            PriroraAssert.Assert(primaryMadiPorts != null, "primaryMadiPorts != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(primaryMadiPorts, port => port != null), "PriroraAssert.ForAll(primaryMadiPorts, port => port != null)");
            PriroraAssert.Assert(secondaryMadiPorts != null, "secondaryMadiPorts != null");
            // Each sequence is enumerated here and again by ToArray below, so a lazy sequence with
            // side effects runs twice.
            PriroraAssert.Assert(PriroraAssert.ForAll(secondaryMadiPorts, port => port != null), "PriroraAssert.ForAll(secondaryMadiPorts, port => port != null)");

            propStoreID = index;
            // Set before the ports are copied and claimed, so the rank is already in place when
            // the ports get their host.
            this.DspCoreRedundancyRank = dspCoreRedundancyRank;
            // Copied to arrays so later changes to the caller's sequences do not alter this card's
            // port set.
            this.primaryMadiPorts = primaryMadiPorts.ToArray();
            this.secondaryMadiPorts = secondaryMadiPorts.ToArray();

            // MadiPorts yields primary ports first, then secondary ports, so both kinds get this
            // card as their host.
            foreach (var port in this.MadiPorts)
            {
                port.Host = this;
            }

            // Only main DSP core primary ports take part in pairing; other primary port types and
            // all secondary ports are ignored.
            var mainDspPrimaryPorts = this.primaryMadiPorts.OfType<MainDspCorePrimaryMadiPortDriver>().ToArray();

            // When there are no such ports, or they cannot be paired, madiPortPairs stays null and
            // RedundantMadiPortPairs returns an empty sequence.
            if (mainDspPrimaryPorts.Length > 0 && mainDspPrimaryPorts.CanBePaired())
            {
                this.madiPortPairs = RedundantMadiPortPairDriver.Build(mainDspPrimaryPorts);
            }
        }

        /// <summary>
        /// Gets the short classification text of this device.
        /// </summary>
        public abstract string ShortClassification { get; }

        /// <summary>
        /// Gets the device index value.
        /// </summary>
        /// <remarks>Device indexes must be unique within each device type.</remarks>
        public int Index
        {
            get
            {
                return this.propStoreID;
            }
        }

        /// <summary>
        /// Gets or sets the SigNet device regularity status.
        /// </summary>
        public AssignerRegularity Regularity
        {
            get
            {
                return this.regularity;
            }

            protected set
            {
                this.regularity = value;
            }
        }

        /// <summary>
        /// Gets the device configuration properties.
        /// </summary>
        public CardConfiguration Configuration
        {
            get
            {
                // Only primary ports contribute to the configuration; secondary ports are left
                // out.
                var primaryMadiPortsConfigurations = primaryMadiPorts.Select(port => port.Configuration).ToArray();

                return new CardConfiguration(this.Index, this.Name, primaryMadiPortsConfigurations);
            }
        }

        /// <summary>
        /// Gets an enumerable object for all the MADI ports in this object.
        /// </summary>
        public IEnumerable<MadiPortDriver> MadiPorts
        {
            get
            {
                return Enumerables.Flatten<MadiPortDriver>(this.PrimaryMadiPortDrivers, this.SecondaryMadiPorts);
            }
        }

        /// <summary>
        /// Gets an enumerable object for all the primary driver MADI ports in this object.
        /// </summary>
        public IEnumerable<PrimaryMadiPortDriver> PrimaryMadiPortDrivers
        {
            get
            {
                var result = primaryMadiPorts;
                // The fields are assigned in the constructor, so the null fallback only matters
                // for members called before that assignment.
                return result ?? Enumerable.Empty<PrimaryMadiPortDriver>();
            }
        }

        /// <summary>
        /// Gets an enumerable object for all the secondary driver MADI ports in this object.
        /// </summary>
        public IEnumerable<SecondaryMadiPortDriver> SecondaryMadiPorts
        {
            get
            {
                var result = secondaryMadiPorts;
                return result ?? Enumerable.Empty<SecondaryMadiPortDriver>();
            }
        }

        /// <summary>
        /// Gets an enumerable object for all the redundant MADI port driver pairs in this object.
        /// </summary>
        public IEnumerable<RedundantMadiPortPairDriver> RedundantMadiPortPairs
        {
            get
            {
                return this.madiPortPairs == null ? Enumerable.Empty<RedundantMadiPortPairDriver>() : this.madiPortPairs.AsEnumerable();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device performs a redundant role in a redundant case.
        /// </summary>
        public RedundancyRank DspCoreRedundancyRank
        {
            get
            {
                return this.dspCoreRedundancyRank;
            }

            private set
            {
                this.dspCoreRedundancyRank = value;
            }
        }

        /// <summary>
        /// Gets the MADI port driver with the given zero-based port index, if it exists.
        /// </summary>
        /// <param name="zeroBasedPortIndex">Zero based port index.</param>
        /// <returns>MADI port driver if available, otherwise null</returns>
        public PrimaryMadiPortDriver GetPrimaryMadiPort(uint zeroBasedPortIndex)
        {
            // The index is unsigned, so a negative index cannot be passed and one upper-bound
            // check covers every out-of-range value; for example, with 4 ports, index 4 returns
            // null.
            if (zeroBasedPortIndex >= this.primaryMadiPorts.Length)
            {
                return null;
            }

            return this.primaryMadiPorts[zeroBasedPortIndex];
        }

        /// <summary>
        /// Responds to changes in this card SigNet's name.
        /// </summary>
        /// <param name="oldName">The old name of the SigNet port.</param>
        protected override void HandleNameChanged(string oldName)
        {
            // The base call runs first so that each port reads this card's new name when it
            // refreshes its own.
            base.HandleNameChanged(oldName);

            foreach (var madiPort in MadiPorts)
            {
                madiPort.RefreshName();
            }
        }

        /// <summary>
        /// Handles any special case code required when this card driver is activated or deactivated.
        /// </summary>
        /// <remarks>
        /// The active states of MADI ports in this driver are synchronised with their parent driver's
        /// when the Active state is changed.  Thus there is no need for drivers on cards with ports
        /// to handle this themselves.
        /// </remarks>
        protected override void HandleIsActiveChanged()
        {
            base.HandleIsActiveChanged();

            var isActive = this.IsActive;

            foreach (var madiPort in MadiPorts)
            {
                // Every port, secondary ports included, takes the card's active state, overwriting
                // any state set on the port directly.
                madiPort.IsActive = isActive;
            }
        }

        /// <summary>
        /// Handles changes in the SigNet's fitted state.
        /// </summary>
        /// <remarks>
        /// The fitted states of MADI ports in this driver are synchronised with their parent driver's
        /// when their parent's fitted state changes, so there is no need for drivers on cards with ports to
        /// handle their fitted state themselves.
        /// In addition, cards such as MADI port range drivers may have MADI port sub driver objects which are
        /// only fitted in some configurations.  To handle that situation, override the MadiPortShouldBeFiited()
        /// method and call this RefreshAllMadiPortIsFittedStates() method, below, when the required config is changed.
        /// </remarks>
        protected override void HandleIsFittedChanged()
        {
            base.HandleIsFittedChanged();

            // A special case... MADI port SigNet's must respond to fitted status changes on
            // the MadiPortRange driver which contains them...
            this.RefreshAllMadiPortIsFittedStates();
        }

        /// <summary>
        /// Determines if the given MADI port driver should be fitted in this SigNet card instance.
        /// </summary>
        /// <param name="madiPortDriver">A MADI port driver contained within this instance.</param>
        /// <returns>True if this MADI port driver should be fitted.</returns>
        /// <remarks>
        /// Override for any special case context based fitted status requirements.
        /// In some situations the MADI port SigNet objects may be fitted or not fitted, depending on the parent SigNet's configuration,
        /// for example on the MADI interleaved port range device, only even numbered ports are fitted if there is a complimentary
        /// odd numbered port with an adjacent index.
        /// </remarks>
        protected virtual bool MadiPortShouldBeFitted(MadiPortDriver madiPortDriver)
        {
            // Reads base.IsFitted, the card's own fitted state, so by default every port is fitted
            // exactly when the card is.
            return base.IsFitted;
        }

        /// <summary>
        /// Determines the correct fitted state for each child port, and applies it.
        /// </summary>
        public void RefreshAllMadiPortIsFittedStates()
        {
            foreach (var madiPort in this.MadiPorts)
            {
                // The derived override decides each port's state, so call this again whenever a
                // configuration it depends on changes.
                madiPort.IsFitted = this.MadiPortShouldBeFitted(madiPort);
            }
        }

        /// <summary>
        /// Gets a string which identifies this devive's classification, index and name.
        /// </summary>
        /// <returns>A single line string which identifies this device uniquely and usefully.</returns>
        public override string ToString()
        {
            var result = this.ShortClassification;
            var myName = this.Name;

            // With no name, the result is the classification alone, without a trailing space.
            if (!string.IsNullOrEmpty(myName))
            {
                result += " " + myName;
            }

            return result;
        }
    }
}
