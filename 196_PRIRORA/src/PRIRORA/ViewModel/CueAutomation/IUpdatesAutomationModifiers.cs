/*
 * Sets the cue editing modifiers: group edit all, whether the selected cue can be edited, and the
 * lock mode.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IUpdatesAutomationModifiers
    {
        void SetGroupEditAll(bool groupAll);
        void SetSelectedCueCanBeEditied(bool canBeEdited);
        void SetLockMode(CueLockMode lockMode);
    }
}
