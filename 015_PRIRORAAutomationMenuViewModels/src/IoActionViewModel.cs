using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
    /// <summary>
    /// One kind of input or output action of the selected cue (GPIO, event) as the cue details' action panels show it.
    /// It takes its state from the shared action list of its direction; an action kind that the operator links
    /// beside the action's settings (an event) says whether that link can be configured or applied, and makes it when
    /// the settings are applied.
    /// </summary>
    public abstract class IoActionViewModel : ContainerViewModel
    {
        protected IoActionViewModel(bool isInput)
        {
            IsInput = isInput;
        }

        /// <summary>True for an input action (a trigger of the cue), false for an output action.</summary>
        public bool IsInput { get; private set; }

        /// <summary>True when the action's own settings can be edited; an action kind with nothing to link always can.</summary>
        public virtual bool CanBeConfigured
        {
            get { return true; }
        }

        /// <summary>True when there is something to apply beside the action list's settings.</summary>
        public virtual bool CanBeApplied
        {
            get { return true; }
        }

        /// <summary>Called once the action list's settings have been sent; an action kind with nothing to link does nothing.</summary>
        public virtual void ActionWasApplied()
        {
        }

        public abstract void UpdateFromInputActionsListViewModel(AutomationInputActionsListViewModel inputActionVm);

        public abstract void UpdateFromOutputActionsListViewModel(AutomationOutputActionsListViewModel outputActionVm);
    }
}
