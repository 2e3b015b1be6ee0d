namespace PRIRORA.ViewModel.IO
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Port specific streaming options
    /// </summary>
    public class MadiPortViewModel : ContainerViewModel, IHasParameterValueDisplayString, INotifyPropertyChanged
    {
        /// <summary>
        /// The name stem of the input route names control
        /// </summary>
        public const string InputRoutedDomainNamesControlNameStem = "Input Route Names";
        /// <summary>
        /// The name stem of the output route names control
        /// </summary>
        public const string OutputRoutedDomainNamesControlNameStem = "Output Route Names";
        /// <summary>
        /// The number of IO channels
        /// </summary>
        public const int IOCount = 64;
        /// <summary>
        /// Backing for <see cref="Regularity"/>
        /// </summary>
        private readonly AssignerRegularity m_regularity;
        /// <summary>
        /// Backing for <see cref="Regular"/>
        /// </summary>
        private readonly int m_regular;
        /// <summary>
        /// The index of the port in the assigner scope
        /// </summary>
        private readonly int m_index;
        /// <summary>
        /// The redundancy rank of the DSP core
        /// </summary>
        protected PRIRORA.NetworkTypes.Redundancy.RedundancyRank m_dspCoreRedundancyRank;
        /// <summary>
        /// Backing for <see cref="PortNumber"/>
        /// </summary>
        private short m_portNumber;
        /// <summary>
        /// Backing for <see cref="RankInRedundantPair"/>
        /// </summary>
        private short m_rankInRedundantPair;
        /// <summary>
        /// Backing for <see cref="RedundantPair"/>
        /// </summary>
        private PortPairViewModel m_redundantPair;
        /// <summary>
        /// Backing for <see cref="Lock"/>
        /// </summary>
        private LedAssignerControlViewModel m_lock;
        /// <summary>
        /// Backing for <see cref="SampleRate"/>
        /// </summary>
        private SampleRateAssignerControlViewModel m_sampleRate;
        /// <summary>
        /// Backing for <see cref="PeripheralSampleRate"/>
        /// </summary>
        private SampleRateAssignerControlViewModel m_peripheralSampleRate;
        /// <summary>
        /// Backing for <see cref="RedundancyEnabledState"/>
        /// </summary>
        private LedSwitchAssignerControlViewModel m_redundancyEnabledState;
        /// <summary>
        /// Backing for <see cref="Redundancy"/>
        /// </summary>
        private RedundancyAssignerControlViewModel m_redundancy;
        /// <summary>
        /// Backing for <see cref="SelectedValueDisplayString"/>
        /// </summary>
        private ValueDisplayStringViewModel m_version;
        /// <summary>
        /// Backing for <see cref="BulkInputs"/>
        /// </summary>
        private BulkIoViewModel[] m_bulkInputs;
        /// <summary>
        /// Backing for <see cref="BulkOutputs"/>
        /// </summary>
        private BulkIoViewModel[] m_bulkOutputs;

        /// <summary>
        /// Initializes a new instance of the <see cref="MadiPortViewModel"/> class.
        /// </summary>
        /// <param name="regularity">The regularity.</param>
        /// <param name="regular">The regular.</param>
        /// <param name="index">The index.</param>
        internal MadiPortViewModel(AssignerRegularity regularity, int regular, short index)
        {
            // The regularity, regular and index are fixed for the life of the port and feed every
            // scope built by BuildAssignerScope, so they must be set before any Load.
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;

            // The five controls are created once here and keyed by the function names in Load;
            // replacing one later would leave the new instance unbuilt.
            AddChildren(
                Lock = new LedAssignerControlViewModel(),
                SampleRate = new SampleRateAssignerControlViewModel(),
                PeripheralSampleRate = new SampleRateAssignerControlViewModel(),
                Redundancy = new RedundancyAssignerControlViewModel(),
                RedundancyEnabledState = new LedSwitchAssignerControlViewModel());

            // Each direction gets IOCount (64) bulk channels, one per MADI channel, loaded under
            // the "Input" and "Output" scope extensions.
            AddChildren(BulkInputs = BulkIoViewModel.BuildRange(IOCount));
            AddChildren(BulkOutputs = BulkIoViewModel.BuildRange(IOCount));
        }

        /// <summary>
        /// Gets the regularity.
        /// </summary>
        public AssignerRegularity Regularity { get { return m_regularity; } }

        /// <summary>
        /// Gets the regular.
        /// </summary>
        public int Regular { get { return m_regular; } }

        /// <summary>
        /// Gets or sets the port number.
        /// </summary>
        public short PortNumber
        {
            get { return m_portNumber; }
            set
            {
                // Returning on an unchanged value keeps PropertyChanged quiet and avoids
                // recomputing the rank.
                if (m_portNumber == value)
                {
                    return;
                }

                m_portNumber = value;
                OnPropertyChanged(nameof(PortNumber));
                // The rank depends only on the port number, so it is refreshed after every real
                // change to keep the two in step.
                UpdateRankInRedundantPair();
            }
        }

        /// <summary>
        /// Gets the rank of this port in its redundant pair.
        /// </summary>
        public short RankInRedundantPair
        {
            get { return m_rankInRedundantPair; }
            private set
            {
                if (m_rankInRedundantPair == value)
                {
                    return;
                }

                m_rankInRedundantPair = value;
                OnPropertyChanged(nameof(RankInRedundantPair));
            }
        }

        /// <summary>
        /// Gets the redundant pair.
        /// </summary>
        public PortPairViewModel RedundantPair { get { return m_redundantPair; } internal set { m_redundantPair = value; } }

        /// <summary>
        /// Gets the lock indicator.
        /// </summary>
        public LedAssignerControlViewModel Lock { get { return m_lock; } private set { m_lock = value; } }

        /// <summary>
        /// Gets the sample rate.
        /// </summary>
        public SampleRateAssignerControlViewModel SampleRate { get { return m_sampleRate; } private set { m_sampleRate = value; } }

        /// <summary>
        /// Gets the peripheral sample rate.
        /// </summary>
        public SampleRateAssignerControlViewModel PeripheralSampleRate { get { return m_peripheralSampleRate; } private set { m_peripheralSampleRate = value; } }

        /// <summary>
        /// Gets the redundancy enabled state.
        /// </summary>
        public LedSwitchAssignerControlViewModel RedundancyEnabledState { get { return m_redundancyEnabledState; } private set { m_redundancyEnabledState = value; } }

        /// <summary>
        /// Gets the active redundant port.
        /// </summary>
        public RedundancyAssignerControlViewModel Redundancy { get { return m_redundancy; } private set { m_redundancy = value; } }

        /// <summary>
        /// Gets or sets the selected value display string.
        /// </summary>
        public ValueDisplayStringViewModel SelectedValueDisplayString { get { return m_version; } protected set { m_version = value; } }

        /// <summary>
        /// Gets the bulk inputs.
        /// </summary>
        public BulkIoViewModel[] BulkInputs { get { return m_bulkInputs; } private set { m_bulkInputs = value; } }

        /// <summary>
        /// Gets the bulk outputs.
        /// </summary>
        public BulkIoViewModel[] BulkOutputs { get { return m_bulkOutputs; } private set { m_bulkOutputs = value; } }

        /// <summary>
        /// Builds the assigner scope of this port.
        /// </summary>
        /// <param name="namePrefix">The name prefix.</param>
        /// <returns>The assigner scope.</returns>
        public AssignerScope BuildAssignerScope(string namePrefix = "")
        {
            // When redundant DSP is supported, the prefix starts with the DSP core rank, for
            // example a rank named Main and prefix "X" give "MainDspCore.X"; otherwise the prefix
            // is used unchanged.
            return new AssignerScope
            {
                Regularity = Regularity,
                Regular = Regular,
                Index = m_index,
                NamePrefix = global::Options.Options.SupportsRedundantDsp
                    ? m_dspCoreRedundancyRank.ToString() + "DspCore." + namePrefix
                    : namePrefix
            };
        }

        /// <summary>
        /// Updates the rank in the redundant pair from the port number.
        /// </summary>
        private void UpdateRankInRedundantPair()
        {
            // Port numbers are taken as one based, so port 1 becomes index 0 before the parity
            // test.
            int zeroBasedPort = PortNumber - 1;
            // Odd ports get rank 1 and even ports rank 2, for example port 3 gives (2 % 2) + 1 = 1
            // and port 4 gives (3 % 2) + 1 = 2. Port 0 gives -1 % 2 + 1 = 0, because C# keeps the
            // sign of the dividend.
            RankInRedundantPair = (short)(zeroBasedPort % 2 + 1);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only the references are cleared here; the children were registered through
                    // AddChildren, and their own disposal is left to the base class.
                    Lock = null;
                    SampleRate = null;
                    PeripheralSampleRate = null;
                    Redundancy = null;
                    RedundancyEnabledState = null;
                    SelectedValueDisplayString = null;
                    BulkInputs = null;
                    BulkOutputs = null;
                }
            }
            finally
            {
                // The base disposal runs in finally so it still happens if clearing a property
                // throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Loads the assigner controls of the port.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // One scope serves both the named controls and the bulk channels, and it is disposed
            // once all of them are loaded.
            using (var scope = BuildAssignerScope())
            {
                Extensions.BuildAssignerControls(scope, new Dictionary<IBuildsAssignerControl, string>
                {
                    { Lock, "Lock" },
                    { SampleRate, "SampleRate" },
                    { PeripheralSampleRate, "PeripheralSampleRate" },
                    { Redundancy, "ActiveRedundantPort" },
                    { RedundancyEnabledState, "RedundancyEnabledState" }
                });
                // The bulk inputs and outputs share the port scope and differ only by the
                // extension, so the two name sets cannot collide.
                Extensions.Load(scope.Extend("Input"), BulkInputs.AsEnumerable());
                Extensions.Load(scope.Extend("Output"), BulkOutputs.AsEnumerable());
            }
        }
    }
}
