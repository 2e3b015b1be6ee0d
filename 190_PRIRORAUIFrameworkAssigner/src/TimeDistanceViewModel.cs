/*
 * Groups a delay LED switch and a real-valued control as children, and builds both under the names
 * "Delay" and "TimeDistanceUnits" when loaded into an assigner scope.
 */
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public class TimeDistanceViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Assigner control viewmodels

        private LedSwitchAssignerControlViewModel _delay;

        public LedSwitchAssignerControlViewModel Delay
        {
            get { return _delay; }
            private set { _delay = value; }
        }
        private RealAssignerControlViewModel _timeDistanceUnits;

        public RealAssignerControlViewModel TimeDistanceUnits
        {
            get { return _timeDistanceUnits; }
            private set { _timeDistanceUnits = value; }
        }

        #endregion

        public TimeDistanceViewModel() : base()
        {
            // The properties are assigned inside the array initializer, so both are set before
            // AddChildren registers them.
            base.AddChildren(new ViewModel[] { Delay = new LedSwitchAssignerControlViewModel(),
                                               TimeDistanceUnits = new RealAssignerControlViewModel()});
        }

        // Entry methods
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Dictionary keys must be non-null and distinct, and the constructor guarantees both.
            Extensions.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>
            {
                { Delay, "Delay" },
                { TimeDistanceUnits, "TimeDistanceUnits" },
            });
        }
    }
}
