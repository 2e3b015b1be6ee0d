/*
 * Reports cue editing modifiers: group edit all, edit mode, whether the selected cue can be
 * edited, and the lock mode.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IReportsAutomationModifiers
    {
        bool GroupEditAll { get; }
        bool EditModeEnabled { get; }
        bool SelectedCueCanBeEdited { get; }
        CueLockMode LockMode { get; }
    }
}
