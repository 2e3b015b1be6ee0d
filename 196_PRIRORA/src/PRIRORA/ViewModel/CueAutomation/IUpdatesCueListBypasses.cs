/*
 * Turns bypasses on or off for cue list features. The singular input and output methods take an
 * action index, while the plural ones take only the flag. The remaining methods each switch one
 * feature: trigger times, skip, transition, crossfade, group edit, go or scene ID.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IUpdatesCueListBypasses
    {
        void SetInputActionBypass(bool bypass, int inputActionIndex);
        void SetOutputActionBypass(bool bypass, int outputActionIndex);
        void SetInputActionsBypass(bool bypass);
        void SetOutputActionsBypass(bool bypass);
        void SetTriggerTimesBypass(bool bypass);
        void SetSkipBypass(bool bypass);
        void SetTransitionBypass(bool bypass);
        void SetCrossfadeBypass(bool bypass);
        void SetGroupEditBypass(bool bypass);
        void SetGoBypass(bool bypass);
        void SetSceneIdBypass(bool bypass);
    }
}
