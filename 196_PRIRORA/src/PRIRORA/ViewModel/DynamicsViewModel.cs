/*
 * Groups the dynamics section's controls under one container: switches, LEDs, meters, the gate and
 * compressor models, their setup pages and an EQ. It binds them to assigner controls under a
 * shared name prefix. The constructor creates every child once and passes all fifteen to
 * AddChildren. The properties only expose those instances and cannot be replaced from outside.
 * LoadInScope builds a scope whose prefix adds this section's constant and the optional prefix,
 * registers the ten directly owned controls by name, and then hands the same scope to the
 * children.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class DynamicsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Appended to the incoming scope prefix in LoadInScope, ahead of m_optionalNamePrefix.
        /// </summary>
        public const string AssignerControlNamePrefix = "DynamicsSection.";

        // m_optionalNamePrefix is a string that all assigner control names are prefixed with.
        // This gets around potential name conflicts in cases where componontViewModels of type DynamicsViewModel occur
        // more than once in parants of that ViewModel.
        public string m_optionalNamePrefix = "";

        private LedSwitchAssignerControlViewModel m_dynAutoGain;
        private LedSwitchAssignerControlViewModel m_dynCompKeyListen;
        private LedSwitchAssignerControlViewModel m_dynGateKeyListen;
        private LedAssignerControlViewModel m_gateMeterIn;
        private MeterViewModel m_compressorMeter;
        private MeterViewModel m_gateMeter;
        private GateViewModel m_gate;
        private CompressorViewModel m_compressor;
        private CompGateSetupViewModel m_gateSetupViewModel;
        private CompGateSetupViewModel m_compressorSetupViewModel;
        private DynamicsEqViewModel m_eq;
        private LedSwitchAssignerControlViewModel m_selectDynCompPage;
        private LedSwitchAssignerControlViewModel m_selectDynGatePage;
        private LedSwitchAssignerControlViewModel m_selectDynCompFilters;
        private LedSwitchAssignerControlViewModel m_selectDynGateFilters;

        /// <summary>
        /// With the default empty prefix, names are the parent prefix plus
        /// AssignerControlNamePrefix. Give each instance a distinct prefix when one parent holds
        /// several.
        /// </summary>
        public DynamicsViewModel(string prefix = "")
        {
            m_optionalNamePrefix = prefix;
            // Each property is assigned inside the argument list, so every backing field is set
            // before AddChildren runs. The setters are private, so these are the only assignments
            // in this class.
            AddChildren(DynAutoGain = new LedSwitchAssignerControlViewModel(),
                DynCompKeyListen = new LedSwitchAssignerControlViewModel(),
                DynGateKeyListen = new LedSwitchAssignerControlViewModel(),
                GateMeterIn = new LedAssignerControlViewModel(),
                CompressorMeter = new MeterViewModel(),
                GateMeter = new MeterViewModel(),
                Gate = new GateViewModel(),
                Compressor = new CompressorViewModel(),
                GateSetup = new CompGateSetupViewModel(CompGateSetupViewModelMode.Gate),
                CompressorSetup = new CompGateSetupViewModel(CompGateSetupViewModelMode.Comp),
                Eq = new DynamicsEqViewModel(),
                SelectDynCompPage = new LedSwitchAssignerControlViewModel(),
                SelectDynGatePage = new LedSwitchAssignerControlViewModel(),
                SelectDynCompFilters = new LedSwitchAssignerControlViewModel(),
                SelectDynGateFilters = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Each property below only wraps its field, and the private setters keep the constructor's
        /// instance for the object's lifetime.
        /// </summary>
        public LedSwitchAssignerControlViewModel DynAutoGain
        {
            get { return m_dynAutoGain; }
            private set { m_dynAutoGain = value; }
        }

        public LedSwitchAssignerControlViewModel DynCompKeyListen
        {
            get { return m_dynCompKeyListen; }
            private set { m_dynCompKeyListen = value; }
        }

        public LedSwitchAssignerControlViewModel DynGateKeyListen
        {
            get { return m_dynGateKeyListen; }
            private set { m_dynGateKeyListen = value; }
        }

        public LedAssignerControlViewModel GateMeterIn
        {
            get { return m_gateMeterIn; }
            private set { m_gateMeterIn = value; }
        }

        public MeterViewModel CompressorMeter
        {
            get { return m_compressorMeter; }
            private set { m_compressorMeter = value; }
        }

        public MeterViewModel GateMeter
        {
            get { return m_gateMeter; }
            private set { m_gateMeter = value; }
        }

        public GateViewModel Gate
        {
            get { return m_gate; }
            private set { m_gate = value; }
        }

        public CompressorViewModel Compressor
        {
            get { return m_compressor; }
            private set { m_compressor = value; }
        }

        public CompGateSetupViewModel GateSetup
        {
            get { return m_gateSetupViewModel; }
            private set { m_gateSetupViewModel = value; }
        }

        public CompGateSetupViewModel CompressorSetup
        {
            get { return m_compressorSetupViewModel; }
            private set { m_compressorSetupViewModel = value; }
        }

        public DynamicsEqViewModel Eq
        {
            get { return m_eq; }
            private set { m_eq = value; }
        }

        public LedSwitchAssignerControlViewModel SelectDynCompPage
        {
            get { return m_selectDynCompPage; }
            private set { m_selectDynCompPage = value; }
        }

        public LedSwitchAssignerControlViewModel SelectDynGatePage
        {
            get { return m_selectDynGatePage; }
            private set { m_selectDynGatePage = value; }
        }

        public LedSwitchAssignerControlViewModel SelectDynCompFilters
        {
            get { return m_selectDynCompFilters; }
            private set { m_selectDynCompFilters = value; }
        }

        public LedSwitchAssignerControlViewModel SelectDynGateFilters
        {
            get { return m_selectDynGateFilters; }
            private set { m_selectDynGateFilters = value; }
        }


        /// <summary>
        /// Called with the parent's scope. The incoming scope is not changed; a new one is built
        /// from its values.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Regularity, Regular and Index are copied unchanged, but NamePrefix is extended. With
            // an incoming prefix of "Ch." and no optional prefix the result is
            // "Ch.DynamicsSection."; with optional prefix "B." it is "Ch.DynamicsSection.B.".
            var scope = new AssignerScope
            {
                Regularity = assignerScope.Regularity,
                Regular = assignerScope.Regular,
                Index = assignerScope.Index,
                NamePrefix = assignerScope.NamePrefix + AssignerControlNamePrefix + m_optionalNamePrefix,
            };

            // Dictionary keys must be distinct, so each control instance appears once, paired with
            // its name string. Gate, Compressor, GateSetup, CompressorSetup and Eq have no entry
            // here; this method reaches them only through LoadAllScopedChildren below.
            scope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>()
            {
                { DynAutoGain, "DynAutoGain" },
                { DynCompKeyListen, "DynCompKeyListen" },
                { DynGateKeyListen, "DynGateKeyListen" },
                { GateMeterIn, "GateMeterIn" },
                { CompressorMeter, "CompressorMeter" },
                { GateMeter, "GateMeter" },
                { SelectDynCompPage, "SelectDynCompPage" },
                { SelectDynGatePage, "SelectDynGatePage" },
                { SelectDynCompFilters, "SelectDynCompFilters" },
                { SelectDynGateFilters, "SelectDynGateFilters" },
            });

            // Runs after the direct controls are built, so the children receive the prefixed scope
            // rather than the caller's.
            LoadAllScopedChildren(scope);
        }
    }
}
