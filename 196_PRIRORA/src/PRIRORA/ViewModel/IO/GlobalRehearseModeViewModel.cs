/*
 * Holds one global rehearse-mode trigger and eight per-recorder rehearse-mode LED switches, all
 * added as children in the constructor. LoadInScope builds the global trigger for the
 * GlobalRehearseModeEngaged event in the given scope. Each recorder switch then gets a child scope
 * whose Index is its 1-based position and is built for RecorderRehearseModeEngaged there. Each
 * switch is also assigned to the RecorderSlotRehearseEngaged engine function for the same slot
 * number.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO
{
    public class GlobalRehearseModeViewModel : PRIRORA.UIFramework.ViewModel, ILoadsInAssignerScope
    {
        private const int CartPoleCount = 8;

        private readonly LedSwitchAssignerControlViewModel m_globalRehearseModeTrigger =
            new LedSwitchAssignerControlViewModel();
        private readonly ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel>
            m_recorderRehearseModeStates = new ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel>(
                new ObservableCollection<LedSwitchAssignerControlViewModel>(
                    Enumerable.Repeat(1, CartPoleCount).Select(_ => new LedSwitchAssignerControlViewModel()))
            );

        public GlobalRehearseModeViewModel()
        {
            AddChildren(m_globalRehearseModeTrigger);
            AddChildren(m_recorderRehearseModeStates);
        }

        public LedSwitchAssignerControlViewModel GlobalRehearseModeTrigger
        {
            get { return m_globalRehearseModeTrigger; }
        }

        public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> RecorderRehearseModeStates
        {
            get { return m_recorderRehearseModeStates; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            const string eventId = "GlobalRehearseModeEngaged";
            m_globalRehearseModeTrigger.BuildAssignerControl(assignerScope, eventId);
            foreach (var indexedSlotTrigger
                     in m_recorderRehearseModeStates.Select((t, i) => new {number = i + 1, control = t}))
            {
                using (var scopeForTrigger = new AssignerScope(assignerScope)
                {
                    Index = indexedSlotTrigger.number
                })
                {
                    indexedSlotTrigger.control.BuildAssignerControl(scopeForTrigger, "RecorderRehearseModeEngaged");
                }
                // The function assignment happens after the per-slot scope has been disposed; it
                // uses regular 0 and the slot number as the index.
                indexedSlotTrigger.control.AssignControlToFunction(
                    new NetworkFunctionId(
                        "RecorderSlotRehearseEngaged",
                        AssignerRegularity.Recording,
                        0,
                        indexedSlotTrigger.number,
                        AssignerFunctionLocation.Engine));
            }
        }
    }
}
