using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Dynamics;

namespace PRIRORA.ViewModel
{
    /// <summary>
    /// The attack, hold and release times of a compressor or gate and the time graph they draw. The
    /// graph follows the three controls through a <see cref="DynTimeGraphCalcUpdater"/>; the
    /// in-circuit switch is the section's own, shown beside the graph.
    /// </summary>
    public class CompGateTimingViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>The graph's points, as many as the front panel's transfer function graphs have.</summary>
        public const int NumPlotPoints = 419;

        private LedSwitchAssignerControlViewModel _inCircuitSwitch;

        public CompGateTimingViewModel(DynTimePlotType plotType)
        {
            GraphCalculator = new DynTimeGraphCalc(NumPlotPoints, plotType);
            AddChildren(
                Attack = new RealAssignerControlViewModel(),
                Hold = new RealAssignerControlViewModel(),
                Release = new RealAssignerControlViewModel());
            GraphUpdater = new DynTimeGraphCalcUpdater(GraphCalculator)
            {
                AttackTimeVM = Attack,
                HoldTimeVM = Hold,
                ReleaseTimeVM = Release
            };
        }

        public RealAssignerControlViewModel Attack { get; private set; }

        public RealAssignerControlViewModel Hold { get; private set; }

        public RealAssignerControlViewModel Release { get; private set; }

        public DynTimeGraphCalc GraphCalculator { get; private set; }

        public DynTimeGraphCalcUpdater GraphUpdater { get; private set; }

        public LedSwitchAssignerControlViewModel InCircuitSwitch
        {
            get { return _inCircuitSwitch; }
            set
            {
                if (_inCircuitSwitch == value)
                    return;

                _inCircuitSwitch = value;
                OnPropertyChanged(nameof(InCircuitSwitch));
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Under the section's prefix, e.g. "Gate.Timing.Attack".
            using (var scope = assignerScope.Extend("Timing."))
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { Attack, nameof(Attack) },
                    { Hold, nameof(Hold) },
                    { Release, nameof(Release) },
                });
            }
        }
    }
}
