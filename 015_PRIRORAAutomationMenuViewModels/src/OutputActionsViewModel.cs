using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.ViewModel.Events;

namespace PRIRORA.AutomationMenu.ViewModels
{
    /// <summary>
    /// The cue details' output actions panel: the selected output action of the selected cue, edited through the shared
    /// output action list (its type, GPIO and MIDI settings, armed and one-shot), with its GPIO items and the event
    /// module it is linked to. Armed and one-shot toggles, like the other settings, are sent only by ApplySettings; the
    /// point in the cue's crossfade where the action fires is sent as soon as it is set.
    /// </summary>
    public class OutputActionsViewModel : SelectablePanelViewModel, ILoadsInAssignerScope
    {
        public OutputActionsViewModel(EventListDisplayViewModel eventList)
        {
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                { "OutputActionsSelected", Selected = new LedSwitchAssignerControlViewModel() }
            };

            ActionsList = AutomationOutputActionsListViewModel.Instance;

            AddChildren(
                GpIoAction = new GpIoActionViewModel(false),
                EventAction = new EventActionViewModel(ActionsList, eventList, false)
            );

            ActionsList.PropertyChanged += OnActionsListPropertyChanged;
            UpdateActions();
        }

        public LedSwitchAssignerControlViewModel Selected { get; private set; }

        public AutomationOutputActionsListViewModel ActionsList { get; private set; }

        public GpIoActionViewModel GpIoAction { get; private set; }

        public EventActionViewModel EventAction { get; private set; }

        /// <summary>The fire point of the selected action (Overlap while none is selected).</summary>
        public CueOutputActionFirePoint CurrentActionFirePoint
        {
            get { return ActionsList.SelectedActionFirePoint; }
        }

        public void SetFirePoint(CueOutputActionFirePoint firePoint)
        {
            ActionsList.SelectedActionFirePoint = firePoint;
            ActionsList.SendFirePoint();
        }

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

            if (ActionsList.SelectedActionType == OutputActionType.Event && EventAction.CanBeApplied)
            {
                EventAction.ActionWasApplied();
            }
        }

        /// <summary>The event action's displays are built under "Output.".</summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var outputScope = assignerScope.Extend("Output."))
            {
                LoadAllScopedChildren(outputScope);
            }
        }

        private void OnActionsListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateActions();
        }

        private void UpdateActions()
        {
            GpIoAction.UpdateFromOutputActionsListViewModel(ActionsList);
            EventAction.UpdateFromOutputActionsListViewModel(ActionsList);
        }
    }
}
