/*
 * Sets a cue's trigger time from a timecode input action event, and switches the trigger on or off
 * and between one-shot and repeating.
 */
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IUpdatesCueTriggerTime
    {
        void SetTriggerTime(TimecodeInputActionEventArgs triggerTime);
        void SetTriggerTimeEnable(bool enableTrigger);
        void SetTriggerTimeOneShot(bool oneShot);
    }
}
