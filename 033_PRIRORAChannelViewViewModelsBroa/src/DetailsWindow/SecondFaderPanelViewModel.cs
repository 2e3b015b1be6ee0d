/*
 * Exposes the second fader's gain and its reset button, and binds them when a parent loads this
 * view model into its scope. LoadInScope extends the caller's scope with the prefix
 * "SecondFaderControl.". Inside that extended scope it builds Gain under "Gain" and Reset under
 * "ResetButton".
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class SecondFaderPanelViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private SelectableRealAssignerControlData gain;

        private LedSwitchAssignerControlViewModel reset;

        public SecondFaderPanelViewModel()
        {
            AddChildren(Gain = new SelectableRealAssignerControlData(), Reset = new LedSwitchAssignerControlViewModel());
        }

        public SelectableRealAssignerControlData Gain
        {
            get
            {
                return gain;
            }
            private set { gain = value; }
        }

        public LedSwitchAssignerControlViewModel Reset
        {
            get
            {
                return reset;
            }
            private set { reset = value; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Only the extended scope is disposed here, by the using statement right after the
            // build.
            using (var secondFaderScope = assignerScope.Extend("SecondFaderControl."))
                secondFaderScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {
                    Gain, "Gain"
                },
                {
                    Reset, "ResetButton"
                },
            });
        }
    }
}
