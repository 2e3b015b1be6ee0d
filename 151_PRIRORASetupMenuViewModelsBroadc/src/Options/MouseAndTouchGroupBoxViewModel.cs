/*
 * Exposes one press-hold duration setting as a child view model. LoadInScope binds it to the scope
 * names "PressHoldDuration" and "PressHoldDurationText".
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class MouseAndTouchGroupBoxViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public MouseAndTouchGroupBoxViewModel()
        {
            AddChildren(PressHoldDuration = new DisplayStringAndRealValueViewModel());
        }

        public DisplayStringAndRealValueViewModel PressHoldDuration { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            PressHoldDuration.LoadInScope(assignerScope, "PressHoldDuration", "PressHoldDurationText");
        }
    }
}
