/*
 * Exposes a delay state and an all-pass state as two LED assigner child controls. When loaded into
 * an assigner scope, both are registered under the names "DelayState" and "AllPassState".
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Channel
{
    public class AllPassBoxViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public AllPassBoxViewModel()
        {
            // Assigning inside the AddChildren call sets each property before the control is added
            // as a child.
            AddChildren(
                DelayState = new LedAssignerControlViewModel(),
                AllPassState = new LedAssignerControlViewModel());
        }

        public LedAssignerControlViewModel DelayState { get; private set; }
        public LedAssignerControlViewModel AllPassState { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {DelayState,      "DelayState"},
                    {AllPassState,    "AllPassState"}
                });
        }
    }
}
