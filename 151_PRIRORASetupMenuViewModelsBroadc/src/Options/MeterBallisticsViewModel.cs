/*
 * Holds four meter settings: peak hold, overload hold, attack ratio and release ratio. Each
 * setting lives in its own DisplayStringAndRealValueViewModel child, which the constructor creates
 * and registers. LoadInScope then binds each child to two names in the given scope.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class MeterBallisticsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// These constants are the scope names for each setting. Appending TextPostfix gives the
        /// second name, so PeakHoldDuration is bound to "PeakHoldDuration" and
        /// "PeakHoldDurationText".
        /// </summary>
        const string PeakHoldDurationPostfix = "PeakHoldDuration";
        const string OverloadHoldDurationPostfix = "OverloadHoldDuration";
        const string AttackRatioPostfix = "AttackRatio";
        const string ReleaseRatioPostfix = "ReleaseRatio";
        const string TextPostfix = "Text";

        public MeterBallisticsViewModel()
        {
            AddChildren(PeakHoldDuration = new DisplayStringAndRealValueViewModel());
            AddChildren(OverloadHoldDuration = new DisplayStringAndRealValueViewModel());

            AddChildren(AttackRatio = new DisplayStringAndRealValueViewModel());
            AddChildren(ReleaseRatio = new DisplayStringAndRealValueViewModel());
        }

        public DisplayStringAndRealValueViewModel PeakHoldDuration { get; private set; }
        public DisplayStringAndRealValueViewModel OverloadHoldDuration { get; private set; }

        public DisplayStringAndRealValueViewModel AttackRatio { get; private set; }
        public DisplayStringAndRealValueViewModel ReleaseRatio { get; private set; }


        /// <summary>
        /// Relies on the constructor having created all four children, which it always does before
        /// this can be called.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            PeakHoldDuration.LoadInScope(assignerScope, PeakHoldDurationPostfix, PeakHoldDurationPostfix + TextPostfix);
            OverloadHoldDuration.LoadInScope(assignerScope, OverloadHoldDurationPostfix, OverloadHoldDurationPostfix + TextPostfix);

            AttackRatio.LoadInScope(assignerScope, AttackRatioPostfix, AttackRatioPostfix + TextPostfix);
            ReleaseRatio.LoadInScope(assignerScope, ReleaseRatioPostfix, ReleaseRatioPostfix + TextPostfix);
        }

    }
}
