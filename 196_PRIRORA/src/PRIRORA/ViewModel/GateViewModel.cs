/*
 * Holds the gate's controls and the two plots that depend on them. The controls are an in-circuit
 * switch, a meter, threshold, knee, range and slope values, and a duck-mode switch; the plots are
 * a timing view and a transfer-function view. Both views share the In switch as their
 * InCircuitSwitch. Toggling DuckMode switches the timing graph between a gain-reduction plot and a
 * gate-output plot. LoadInScope extends the given scope with "Gate.", loads the children, then
 * registers the seven direct controls by name.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class GateViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel m_in;
        private MeterViewModel m_meter;
        private RealAssignerControlViewModel m_threshold;
        private RealAssignerControlViewModel m_knee;
        private RealAssignerControlViewModel m_range;
        private RealAssignerControlViewModel m_slope;
        private CompGateTimingViewModel m_timing;
        private LedSwitchAssignerControlViewModel m_duckMode;
        private FpDynamicsSectionGateTransferFunctionViewModel m_transferFunction;

        public GateViewModel()
        {
            // Argument order matters: In and DuckMode are assigned before Timing and
            // TransferFunction are built. That way both initializers read a non-null In, and
            // GetPlotType reads a non-null DuckMode.
            AddChildren(In = new LedSwitchAssignerControlViewModel(),
                Meter = new MeterViewModel(),
                Threshold = new RealAssignerControlViewModel(),
                Knee = new RealAssignerControlViewModel(),
                Range = new RealAssignerControlViewModel(),
                Slope = new RealAssignerControlViewModel(),
                DuckMode = new LedSwitchAssignerControlViewModel(),
                Timing = new CompGateTimingViewModel(GetPlotType())
                {
                    InCircuitSwitch = In
                },
                TransferFunction = new FpDynamicsSectionGateTransferFunctionViewModel()
                {
                    InCircuitSwitch = In
                });
            // The constructor already set the initial plot type through GetPlotType, and this
            // subscription keeps it in step with later toggles.
            DuckMode.BoolLedStateChanged += OnDuckingModeChanged;
        }

        /// <summary>
        /// Maps the duck-mode LED: off (false) gives GainReduction, on gives GateOutput.
        /// </summary>
        private DynTimePlotType GetPlotType()
        {
            if (!DuckMode.BoolLedState)
            {
                return DynTimePlotType.GainReduction;
            }

            return DynTimePlotType.GateOutput;
        }

        private void OnDuckingModeChanged(object sender, EventArgs e)
        {
            // Replaces the plot type on the existing calculator rather than rebuilding Timing.
            Timing.GraphCalculator.PlotType = GetPlotType();
        }

        public LedSwitchAssignerControlViewModel In
        {
            get { return m_in; }
            private set { m_in = value; }
        }

        public MeterViewModel Meter
        {
            get { return m_meter; }
            private set { m_meter = value; }
        }

        public RealAssignerControlViewModel Threshold
        {
            get { return m_threshold; }
            private set { m_threshold = value; }
        }

        public RealAssignerControlViewModel Knee
        {
            get { return m_knee; }
            private set { m_knee = value; }
        }

        public RealAssignerControlViewModel Range
        {
            get { return m_range; }
            private set { m_range = value; }
        }

        public RealAssignerControlViewModel Slope
        {
            get { return m_slope; }
            private set { m_slope = value; }
        }

        public LedSwitchAssignerControlViewModel DuckMode
        {
            get { return m_duckMode; }
            private set { m_duckMode = value; }
        }

        public CompGateTimingViewModel Timing
        {
            get { return m_timing; }
            private set { m_timing = value; }
        }

        public FpDynamicsSectionGateTransferFunctionViewModel TransferFunction
        {
            get { return m_transferFunction; }
            private set { m_transferFunction = value; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is disposed when the using block ends, so both calls below must
            // stay inside it.
            using (AssignerScope scope = assignerScope.Extend("Gate."))
            {
                // Children load before the direct controls are built, the reverse of the order in
                // DynamicsViewModel.
                LoadAllScopedChildren(scope);

                // Timing and TransferFunction have no entry in this map; this method reaches them
                // only through LoadAllScopedChildren above.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    { In, "In" },
                    { Meter, "Meter" },
                    { Threshold, "Threshold" },
                    { Knee, "Knee" },
                    { Range, "Range" },
                    { Slope, "Slope" },
                    { DuckMode, "DuckMode" },
                });
            }
        }
    }
}
