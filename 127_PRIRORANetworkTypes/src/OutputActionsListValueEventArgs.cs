/*
 * Bundles a cue's unique id with its output actions, routing uids and output-action fire points
 * into one value event that both serializers can write.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class OutputActionsListValueEventArgs : ValueEventArgs
    {
        public const int UnconfiguredRoutingUid = -1;
        
        [DataMember]
        [ProtoMember(1)]
        private int m_cueUniqueId;

        [DataMember]
        [ProtoMember(2)]
        private Dictionary<int, OutputActionEventArgs> m_outputActions;

        [DataMember]
        [ProtoMember(3)]
        private readonly int[] m_routingUids;

        [DataMember]
        [ProtoMember(4)]
        private List<CueOutputActionFirePoint> m_outputActionFirePoints;

        public OutputActionsListValueEventArgs(int cueUniqueId, List<OutputActionEventArgs> outputActions, int[] routingUids, List<CueOutputActionFirePoint> outputActionFirePoints)
        {
            m_cueUniqueId = cueUniqueId;
            m_outputActions = new Dictionary<int, OutputActionEventArgs>();
            // Each non-null action is stored under its position in the input list and nulls are
            // skipped, so the keys can have gaps: [a, null, b] becomes {0: a, 2: b}.
            for (int numIndex = 0; numIndex < outputActions.Count; numIndex++)
            {
                OutputActionEventArgs curEvent = outputActions[numIndex];
                if (curEvent != null)
                {
                    m_outputActions.Add(numIndex, curEvent);
                }
            }
            // The routing array and the fire-point list are stored as given, not copied, so the
            // caller's later changes show through.
            m_routingUids = routingUids;
            m_outputActionFirePoints = outputActionFirePoints;
        }

        // deserialise CTOR
        public OutputActionsListValueEventArgs()
        {
            // Starts every collection empty rather than null, and leaves the cue id at 0.
            m_outputActions = new Dictionary<int, OutputActionEventArgs>();
            m_routingUids = Array.Empty<int>();
            m_outputActionFirePoints = new List<CueOutputActionFirePoint>();
        }

        public int CueUniqueId => m_cueUniqueId;

        /// <summary>
        /// Exposes the internal dictionary itself, so edits made through this property change this
        /// instance.
        /// </summary>
        public Dictionary<int, OutputActionEventArgs> OutputActions => m_outputActions;

        public int[] RoutingUids => m_routingUids;

        public List<CueOutputActionFirePoint> OutputActionFirePoints => m_outputActionFirePoints;
    }
}
