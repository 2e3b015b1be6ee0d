/*
 * Exports one shared FX loop controller whose MadiIoRange is built from the audio engine's FX loop
 * connector, lock-status and redundancy-status indices, and which creates one range driver and one
 * controller per range index. Title and short name come from the EffectsLoop sub-host labeller
 * when one is registered, otherwise the defaults. When the FX loop is optional, a hardware control
 * assigned to LocalIoFitted reports whether the card is fitted, and each change updates connection
 * 0 and the sub-host's IsConnected flag; otherwise FinishInit marks connection 0 connected once.
 */
namespace PRIRORA.ConsoleIO
{
    using System.ComponentModel.Composition;
    using System.Linq;

    using PRIRORA.AssignerLib;
    using PRIRORA.AudioEngineLib;
    using PRIRORA.BulkIO;
    using PRIRORA.BulkIO.GenericControl;
    using PRIRORA.IONet;
    using PRIRORA.RoutingEngine;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IONet.Parameters;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    using Options;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(GlobalController))]
    public sealed class GlobalFxLoopController : BulkIOFamilyController
    {
        #region Constructors

        /// <summary>
        /// The static index arrays in the base call are set before any instance exists, and the
        /// title and shortName initialisers have already run, so the labeller only overwrites those
        /// defaults.
        /// </summary>
        public GlobalFxLoopController()
            : base(new MadiIoRange(MadiConnectorIndices, LockStatusIndices, RedundancyStatusIndices, ConsoleSampleRateStatus.Instance, TdmScheme.Dual))
        {
            ILabelsSubHost labeller = Singleton<SubHostLabellersRegistry>.Instance.GetLabeller(SubHostID.EffectsLoop);
            if (labeller != null)
            {
                this.title = labeller.Title;
                this.shortName = labeller.ShortName;
            }

            // Without an optional FX loop there is no fitted signal to watch; FinishInit reports
            // the connection instead.
            if (!Options.HasOptionalFxLoop)
            {
                return;
            }
            
            var fxControl = new EventAssignerControl(
                new ControlId("FxLoopCardFittedFunction", AssignerRegularity.Hardware));

            fxControl.DisplayChanged += this.OnFxLoopFittedChanged;
            Assigner.TheAssigner.AssignById(
                fxControl,
                new FunctionId("LocalIoFitted", AssignerRegularity.Hardware),
                AssignerFunctionLocation.Local);
        }

        #endregion //Constructors

        #region Constants

        private const string DefaultTitle = "FX Loop";
        private static readonly int[] MadiConnectorIndices = AudioEngineLib.AudioEngine.FxLoopMadiConnectorIndices.ToArray();
        private const string DefaultShortName = "FX";
        private const SubHostID FxLoopSubHostId = SubHostID.EffectsLoop;
        private static readonly int[] LockStatusIndices = AudioEngineLib.AudioEngine.FxLoopLockStatusIndices.ToArray();
        private static readonly int[] RedundancyStatusIndices = AudioEngineLib.AudioEngine.FxLoopRedundancyStatusIndices.ToArray();
        private const bool IsActiveByDefault = true;

        #endregion // Constants

        #region Data Members

        private readonly string title = DefaultTitle;
        private readonly string shortName = DefaultShortName;

        #endregion //Data Members

        #region Utilities

        /// <summary>
        /// Only BoolValueEventArgs is accepted: the bool goes to connection index 0 and then to the
        /// EffectsLoop SubHost domain. Any other args type, or a domain that is not a SubHost, hits
        /// an assertion failure.
        /// </summary>
        private void OnFxLoopFittedChanged(object sender, ValueEventArgs args)
        {
            var eventArgs = args as BoolValueEventArgs;
            if (eventArgs != null)
            {
                this.SetConnectionStatus(0, eventArgs.BoolValue);

                var subHostDomain = this.GetSubHostDomain() as SubHost;
                if (subHostDomain != null)
                {
                    subHostDomain.IsConnected = eventArgs.BoolValue;
                }
                else
                {
                    PriroraAssert.Fail(
                        string.Format("Could not get the SubHost Domain for {0}", SubHostID.EffectsLoop));
                }
                return;
            }

            PriroraAssert.Fail(string.Format("Invalid args received: {0}", args));
        }

        /// <summary>
        /// Looks up the domain whose address joins the local host's ID with the EffectsLoop
        /// sub-host ID.
        /// </summary>
        private Domain GetSubHostDomain()
        {
            return
                NetManager.Instance.Domains.GetDomain(
                    new Address(
                        Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID,
                        (ushort)SubHostID.EffectsLoop));
        }

        #endregion // Utilities

        #region Overriden Functions

        protected override void FinishInit()
        {
            base.FinishInit();

            if (!Options.HasOptionalFxLoop)
            {
                this.SetConnectionStatus(0, true);
            }
        }

        #endregion // Overriden Functions

        #region Overriden Properties

        protected override AssignerRegularity Regularity
        {
            get
            {
                return AssignerRegularity.EffectsLoop;
            }
        }

        /// <summary>
        /// One MADI port per FX loop connector index, so four indices give four ports per range.
        /// </summary>
        public override int NumMadiPortsPerRange
        {
            get
            {
                return MadiConnectorIndices.Length;
            }
        }

        #endregion // Overriden Properties

        #region External Polymorphic Collaborations

        protected override MadiPortRangeDriver[] GetMadiPortRangeDrivers()
        {
            // Every range driver gets the same title and short name and the EffectsLoop
            // regularity.
            return this.RangeIndices.Select(this.CreateRangeDriver).ToArray<MadiPortRangeDriver>();
        }

        protected override MadiPortRangeController[] GetMadiPortRangeControllers(MadiPortRangeDriver[] madiPortRangeDrivers)
        {
            // Array order is kept, so controller i wraps driver i; the second argument is always
            // null.
            return
                madiPortRangeDrivers.Select(driver => new MadiPortRangeController(driver, null))
                    .ToArray();
        }

        #endregion // External Polymorphic Collaborations

        #region Internal Utilities

        private FxLoopMadiPortRangeDriver CreateRangeDriver(int rangeIndex)
        {
            // Range drivers start active whatever the FX loop option; connectors come from the
            // base class for this range index.
            var driver = new FxLoopMadiPortRangeDriver(
                this.title,
                rangeIndex,
                this.GetMadiConnectors(rangeIndex),
                this.Regularity,
                this.shortName)
            { IsActive = true };

            return driver;
        }

        #endregion // Internal Utilities
    }
}
