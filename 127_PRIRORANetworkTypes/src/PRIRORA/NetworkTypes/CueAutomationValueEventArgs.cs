using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes
{
    // Values of the cue automation that its view models (196) display.

    /// <summary>The show's cues, in list order.</summary>
    [DataContract, ProtoContract]
    public class CueListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public List<CueValueEventArgs> CueList { get; set; } = new List<CueValueEventArgs>();
    }

    /// <summary>
    /// The progress of the running cue: its crossfade (fade) and its auto transition, each from 0 to
    /// 1.
    /// </summary>
    [DataContract, ProtoContract]
    public class CueNavigatorCrossfadeTransitionProgressValueEventArgs : ValueEventArgs
    {
        public CueNavigatorCrossfadeTransitionProgressValueEventArgs()
        {
        }

        public CueNavigatorCrossfadeTransitionProgressValueEventArgs(int uniqueId, double crossfadeProgress, double transitionProgress)
        {
            UniqueId = uniqueId;
            CrossfadeProgress = crossfadeProgress;
            TransitionProgress = transitionProgress;
        }

        [DataMember, ProtoMember(1)] public int UniqueId { get; set; }
        [DataMember, ProtoMember(2)] public double CrossfadeProgress { get; set; }
        [DataMember, ProtoMember(3)] public double TransitionProgress { get; set; }
    }

    /// <summary>
    /// A scene's store and recall filters: per regularity, section and regular, whether it is
    /// stored and whether it is recalled. Sections listed in HiddenSections are not shown.
    /// RefreshDataTable asks a display to rebuild its table rather than update it in place.
    /// </summary>
    [DataContract, ProtoContract]
    public class SceneFilterValueEventArgs : ValueEventArgs
    {
        public SceneFilterValueEventArgs()
        {
        }

        public SceneFilterValueEventArgs(
            Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> store,
            Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> recall,
            List<AutoSection> hiddenSections = null,
            bool refreshDataTable = false)
        {
            Store = store;
            Recall = recall;
            HiddenSections = hiddenSections;
            RefreshDataTable = refreshDataTable;
        }

        [DataMember, ProtoMember(1)] public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> Store { get; set; }
        [DataMember, ProtoMember(2)] public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> Recall { get; set; }
        [DataMember, ProtoMember(3)] public List<AutoSection> HiddenSections { get; set; }
        [DataMember, ProtoMember(4)] public bool RefreshDataTable { get; set; }
    }

    /// <summary>
    /// The input actions of one cue, the input-side twin of OutputActionsListValueEventArgs: the
    /// actions by 0-based index (empty slots left out) and the routing id of each slot.
    /// </summary>
    [DataContract, ProtoContract]
    public class InputActionsListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        private int m_cueUniqueId;

        [DataMember, ProtoMember(2)]
        private Dictionary<int, InputActionEventArgs> m_inputActions;

        [DataMember, ProtoMember(3)]
        private int[] m_routingUids;

        public InputActionsListValueEventArgs(int cueUniqueId, List<InputActionEventArgs> inputActions, int[] routingUids)
        {
            m_cueUniqueId = cueUniqueId;
            m_inputActions = new Dictionary<int, InputActionEventArgs>();
            // Null actions are left out, so [a, null, b] gives keys 0 and 2.
            for (int index = 0; index < inputActions.Count; index++)
            {
                if (inputActions[index] != null)
                {
                    m_inputActions.Add(index, inputActions[index]);
                }
            }
            m_routingUids = routingUids;
        }

        public InputActionsListValueEventArgs()
        {
            m_inputActions = new Dictionary<int, InputActionEventArgs>();
            m_routingUids = new int[0];
        }

        public int CueUniqueId => m_cueUniqueId;

        public Dictionary<int, InputActionEventArgs> InputActions => m_inputActions;

        public int[] RoutingUids => m_routingUids;
    }

    /// <summary>Names a regularity and one of its regulars.</summary>
    public class AssignerRegularityRegularEventArgs : AssignerRegularityEventArgs
    {
        public AssignerRegularityRegularEventArgs(AssignerRegularity regularity, int regular)
            : base(regularity)
        {
            Regular = regular;
        }

        public int Regular { get; }
    }
}
