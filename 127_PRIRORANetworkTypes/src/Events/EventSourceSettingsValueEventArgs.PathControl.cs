/*
 * Path control event source settings. A mutable value type, PathControlPathAssignment, identifies
 * one path control by regularity, regular number and index, with value equality over all three
 * fields, a matching hash and a readable string. The settings class holds a list of these plus a
 * user key action, and serializes both through protobuf-net and data contracts.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public struct PathControlPathAssignment : IEquatable<PathControlPathAssignment> {
        [ProtoMember(1)]
        [DataMember]
        private AssignerRegularity m_regularity;
        [ProtoMember(2)]
        [DataMember]
        private int m_regular;
        [ProtoMember(3)]
        [DataMember]
        private int m_pathControlIndex;

        public AssignerRegularity Regularity {
            get {
                return this.m_regularity;
            }
            set {
                this.m_regularity = value;
            }
        }
        public int Regular {
            get {
                return this.m_regular;
            }
            set {
                this.m_regular = value;
            }
        }

        public int PathControlIndex {
            get {
                return this.m_pathControlIndex;
            }
            set {
                this.m_pathControlIndex = value;
            }
        }

        /// <summary>
        /// Starts with one space. For example, a regularity printed as R with regular 2 and index 3
        /// gives " R 2 Path Control Index 3".
        /// </summary>
        public override string ToString() {
            StringBuilder builder = new StringBuilder(" ");

            builder.Append(string.Format("{0} ", this.m_regularity));
            builder.Append(string.Format("{0} ", this.m_regular));
            builder.Append(string.Format("Path Control Index {0}", this.m_pathControlIndex));

            return builder.ToString();
        }

        /// <summary>
        /// Two assignments are equal only when all three fields match. The == and != operators
        /// below call this method, so they always agree with it.
        /// </summary>
        public bool Equals(PathControlPathAssignment other) {
            return this.m_regularity == other.m_regularity && this.m_regular == other.m_regular && this.m_pathControlIndex == other.m_pathControlIndex;
        }

        /// <summary>
        /// Returns false for null or for any object that is not a boxed PathControlPathAssignment,
        /// then unboxes it and compares field by field.
        /// </summary>
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            return obj is PathControlPathAssignment && Equals((PathControlPathAssignment)obj);
        }

        /// <summary>
        /// Combines the fields by multiplying by 397 and XORing, letting overflow wrap inside
        /// unchecked. Example: regularity casting to 0, regular 2 and index 3 give (0*397)^2 = 2,
        /// then (2*397)^3 = 794^3 = 793. Equal assignments always get equal hashes, as Equals
        /// requires.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                int hashCode = (int)this.m_regularity;
                hashCode = (hashCode * 397) ^ this.m_regular;
                hashCode = (hashCode * 397) ^ this.m_pathControlIndex;
                return hashCode;
            }
        }


        public static bool operator ==(PathControlPathAssignment left, PathControlPathAssignment right) {
            return left.Equals(right);
        }

        public static bool operator !=(PathControlPathAssignment left, PathControlPathAssignment right) {
            return !left.Equals(right);
        }
    }

    [ProtoContract()]
    [DataContract()]
    public class PathControlEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private readonly List<PathControlPathAssignment> m_pathControlPathAssignments;
        [ProtoMember(2)]
        [DataMember]
        private readonly UserKeyAction m_action;

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later changes by either side are shared,
        /// and a null list is stored as null. Forwards ignore-status and switch-follows-tally,
        /// leaving source-is-tally false.
        /// </summary>
        public PathControlEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId,
                                    bool isEnabled, bool state, List<PathControlPathAssignment> pathAssignments,
                                    UserKeyAction action, bool sourceStatusIsIgnored, bool switchFollowsEventTally) :

                base(eventRoutingId, sourceRoutingId, isEnabled, state, sourceStatusIsIgnored: sourceStatusIsIgnored,
                        switchFollowsEventTally: switchFollowsEventTally) {

            this.m_pathControlPathAssignments = pathAssignments;
            this.m_action = action;
        }
        /// <summary>
        /// Starts with an empty list, so the getter returns a list rather than null for an instance
        /// built without arguments.
        /// </summary>
        public PathControlEventSourceSettingsValueEventArgs()
            :
            base() {
            this.m_pathControlPathAssignments = new List<PathControlPathAssignment>();
        }

        public override string SettingsClassName {
            get {
                return "PathControlEventSourceSettings";
            }
        }

        public List<PathControlPathAssignment> PathControlAssignments {
            get {
                return this.m_pathControlPathAssignments;
            }
        }

        public UserKeyAction Action {
            get {
                return this.m_action;
            }
        }
    }
}
