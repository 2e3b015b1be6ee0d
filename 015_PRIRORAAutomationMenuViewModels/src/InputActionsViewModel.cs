using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.ViewModel.Events;

namespace PRIRORA.AutomationMenu.ViewModels
{
    /// <summary>
    /// The cue details' input actions panel: the selected input action of the selected cue, edited through the shared
    /// input action list (its type, GPIO and MIDI settings, armed and one-shot), with its GPIO items and the event
    /// module it is linked to. Armed and one-shot toggles, like the other settings, are sent only by ApplySettings.
    /// </summary>
    public class InputActionsViewModel : SelectablePanelViewModel, ILoadsInAssignerScope
    {
        public InputActionsViewModel(EventListDisplayViewModel eventList)
        {
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                { "InputActionsSelected", Selected = new LedSwitchAssignerControlViewModel() }
            };

            ActionsList = AutomationInputActionsListViewModel.Instance;

            AddChildren(
                GpIoAction = new GpIoActionViewModel(true),
                EventAction = new EventActionViewModel(ActionsList, eventList, true)
            );

            ActionsList.PropertyChanged += OnActionsListPropertyChanged;
            UpdateActions();
        }

        public LedSwitchAssignerControlViewModel Selected { get; private set; }

        public AutomationInputActionsListViewModel ActionsList { get; private set; }

        public GpIoActionViewModel GpIoAction { get; private set; }

        public EventActionViewModel EventAction { get; private set; }

        public void ToggleArmed()
        {
            ActionsList.SelectedActionArmed = !ActionsList.SelectedActionArmed;
        }

        public void ToggleOneShot()
        {
            ActionsList.SelectedActionOneShot = !ActionsList.SelectedActionOneShot;
        }

        /// <summary>
        /// Sends the selected action's settings; an event action then links its event module to the cue action
        /// when the module picked differs from the one linked.
        /// </summary>
        public void ApplySettings()
        {
            ActionsList.ApplyCurrentSettings();

            if (ActionsList.SelectedActionType == InputActionType.Event && EventAction.CanBeApplied)
            {
                EventAction.ActionWasApplied();
            }
        }

        /// <summary>The event action's displays are built under "Input.".</summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var inputScope = assignerScope.Extend("Input."))
            {
                LoadAllScopedChildren(inputScope);
            }
        }

        private void OnActionsListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateActions();
        }

        private void UpdateActions()
        {
            GpIoAction.UpdateFromInputActionsListViewModel(ActionsList);
            EventAction.UpdateFromInputActionsListViewModel(ActionsList);
        }
    }
}
