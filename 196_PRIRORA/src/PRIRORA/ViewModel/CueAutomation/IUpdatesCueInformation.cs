/*
 * Changes a cue's name, notes, group, number, skip and lock state. One SetCueNewNumber overload
 * also takes a unique ID to target a specific cue.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IUpdatesCueInformation
    {
        void SetCueNewName(string name);
        void SetCueNewNotes(string notes);
        void SetGroupValue(int group);
        void SetCueSkip(int cueId);
        void SetCueNewNumber(string number);
        void SetCueNewNumber(string number, int uniqueId);
        void SetCueLocked(int cueId);
    }
}
