/*
 * Reports which cue list features are bypassed. Input and output actions have a per-index array
 * plus a flag that summarises whether any of them is bypassed.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IReportsCueListBypasses
    {
        bool[] BypassInputActions { get; }
        bool BypassAnyInputAction { get; }

        bool[] BypassOutputActions { get; }
        bool BypassAnyOutputAction { get; }

        bool BypassSkip { get; }
        bool BypassGo { get; }
        bool BypassTriggerTimes { get; }
        bool BypassTransition { get; }
        bool BypassCrossfade { get; }
        bool BypassGroupEdit { get; }
        bool BypassSceneIdEdit { get; }
    }
}
