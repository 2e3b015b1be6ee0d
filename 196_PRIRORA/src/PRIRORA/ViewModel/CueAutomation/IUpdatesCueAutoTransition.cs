/*
 * Sets a cue's auto-transition time as a timecode.
 */
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IUpdatesCueAutoTransition
    {
        void SetAutoTransitionTime(Timecode transitionTime);
    }
}
