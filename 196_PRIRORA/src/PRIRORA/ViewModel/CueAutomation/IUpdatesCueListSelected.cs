/*
 * Selects a cue by ID, fires a cue by ID, and sets the selected cue's lock state.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IUpdatesCueListSelected
    {
        void SetCueSelected(int cueId);
        void FireCue(int cueId);
        void SetSelectedCueIsLocked(bool isLocked);
    }
}
