using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class CueValueEventArgs : ValueEventArgs
    {
        /// <summary>Set on a cue that navigation passes over unless SkipBypass is on.</summary>
        [DataMember, ProtoMember(1)] public bool Skip { get; set; }

        // The cue's identity and text as the automation tile (192) shows them: "number scene".
        [DataMember, ProtoMember(2)] public int UniqueId { get; set; }
        [DataMember, ProtoMember(3)] public string CueNumber { get; set; }
        [DataMember, ProtoMember(4)] public string SceneName { get; set; }

        /// <summary>The regular of the cue's "FireScene" function (196's cue list menu).</summary>
        [DataMember, ProtoMember(5)] public int RoutingId { get; set; }

        // The rest of a cue as the cue list view models (196) show and edit it: its fade (crossfade)
        // time in seconds, the time of its auto transition, its edit group, its scene notes, its own
        // lock, and its input and output actions by 0-based index.
        [DataMember, ProtoMember(6)] public double CrossfadeTime { get; set; }
        [DataMember, ProtoMember(7)] public TimecodeLib.Timecode AutoTransitionTime { get; set; }
        [DataMember, ProtoMember(8)] public CueGroupId GroupId { get; set; }
        [DataMember, ProtoMember(9)] public string Notes { get; set; }
        [DataMember, ProtoMember(10)] public bool Locked { get; set; }
        [DataMember, ProtoMember(11)] public Dictionary<int, InputActionLib.InputActionEventArgs> InputActions { get; set; } = new Dictionary<int, InputActionLib.InputActionEventArgs>();
        [DataMember, ProtoMember(12)] public Dictionary<int, OutputActionLib.OutputActionEventArgs> OutputActions { get; set; } = new Dictionary<int, OutputActionLib.OutputActionEventArgs>();

        /// <summary>The cue's timecode trigger, null when it has none (015's cue list and trigger time panel).</summary>
        [DataMember, ProtoMember(13)] public InputActionLib.TimecodeInputActionEventArgs TriggerTime { get; set; }
    }

    /// <summary>The cumulative cue list since the last navigation command.</summary>
    [DataContract, ProtoContract]
    public class CueNavigatorValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public List<CueValueEventArgs> CueList { get; set; } = new List<CueValueEventArgs>();

        /// <summary>When set, cues marked Skip are not passed over.</summary>
        [DataMember, ProtoMember(2)] public bool SkipBypass { get; set; }

        // The cues the automation tile (192) marks: the selected cue, the cue loaded on the hardware
        // (current) and whether it has changes since it was stored, and the cue previewed while
        // preview mode is on.
        [DataMember, ProtoMember(3)] public int SelectedCueId { get; set; }
        [DataMember, ProtoMember(4)] public int CurrentCueId { get; set; }
        [DataMember, ProtoMember(5)] public bool CurrentHasChanges { get; set; }
        [DataMember, ProtoMember(6)] public bool PreviewModeActive { get; set; }
        [DataMember, ProtoMember(7)] public int PreviewActiveCueId { get; set; }

        // The rest of the navigation state the cue navigator (196) reads: the next cue, the lock mode,
        // and the bypasses and modifiers of GO, scene ids, skipping, transitions, crossfades and group
        // edits.
        [DataMember, ProtoMember(8)] public int NextCueId { get; set; }
        [DataMember, ProtoMember(9)] public CueLockMode LockMode { get; set; }
        [DataMember, ProtoMember(10)] public bool GoBypass { get; set; }
        [DataMember, ProtoMember(11)] public bool SceneIdBypass { get; set; }
        [DataMember, ProtoMember(12)] public bool AllSkipped { get; set; }
        [DataMember, ProtoMember(13)] public bool TransitionBypass { get; set; }
        [DataMember, ProtoMember(14)] public bool CrossfadeBypass { get; set; }
        [DataMember, ProtoMember(15)] public bool GroupEditBypass { get; set; }
        [DataMember, ProtoMember(16)] public bool GroupEditAll { get; set; }

        // What the automation menu's cue list (015) reads besides: the bypass of each input and output action (one
        // entry per action of a cue) and of the trigger times, whether the current cue's group is being edited, and
        // the cue selected in preview mode.
        [DataMember, ProtoMember(17)] public bool[] BypassInputActions { get; set; }
        [DataMember, ProtoMember(18)] public bool[] BypassOutputActions { get; set; }
        [DataMember, ProtoMember(19)] public bool BypassTriggerTimes { get; set; }
        [DataMember, ProtoMember(20)] public bool CurrentCuesGroupActive { get; set; }
        [DataMember, ProtoMember(21)] public int PreviewSelectedCueId { get; set; }
    }
}
