/*
 * Defines value events about lists of paths, each path being a regularity plus a regular number.
 * There is a plain path list, a subclass that adds an action value, and a separate list of display
 * numbers with a duplicate check, cloning and value equality. The two path-list classes form one
 * protobuf-net hierarchy through ProtoInclude tag 100, so the subclass's own tag 1 does not clash
 * with the base's tag 1.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(ActionPathListValueEventArgs))]
    public class PathListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly List<PathId> m_pathIds;

        public PathListValueEventArgs(IEnumerable<PathId> pathIds)
        {
            // ToList copies the sequence, so the caller's collection is enumerated once and later
            // changes to it are not seen.
            m_pathIds = pathIds.ToList();
        }

        /// <summary>
        /// Chains to the main constructor with an empty sequence, so PathIds is never null after
        /// construction.
        /// </summary>
        public PathListValueEventArgs()
            : this(Enumerable.Empty<PathId>())
        {
        }

        public List<PathId> PathIds => m_pathIds;

        public override string ToString()
        {
            return base.ToString() + " " + m_pathIds.AsString();
        }

        /// <summary>
        /// The private readonly fields mean code can set a PathId only through its constructor; the
        /// attributes put both fields into each serializer's contract.
        /// </summary>
        [DataContract]
        [ProtoContract]
        public struct PathId
        {
            [DataMember]
            [ProtoMember(1)]
            private readonly AssignerRegularity m_regularity;

            [DataMember]
            [ProtoMember(2)]
            private readonly int m_regular;

            public PathId(AssignerRegularity regularity, int regular)
            {
                m_regularity = regularity;
                m_regular = regular;
            }

            public AssignerRegularity Regularity => m_regularity;

            public int Regular => m_regular;
        }
    }

    [DataContract]
    [ProtoContract]
    public class ActionPathListValueEventArgs : PathListValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly ValueAction m_pathAction;

        public ActionPathListValueEventArgs(ValueAction pathAction, IEnumerable<PathId> pathIds)
            : base(pathIds)
        {
            m_pathAction = pathAction;
        }

        public ActionPathListValueEventArgs()
            : this(ValueAction.Replace, Enumerable.Empty<PathId>())
        {
        }

        public ValueAction PathAction => m_pathAction;

        /// <summary>
        /// The values are Replace 0, Add 1, Remove 2, None 3 and Status 4. Set shares 0 with
        /// Replace, so the two cannot be told apart, and ToString on either prints whichever name
        /// the runtime picks for 0.
        /// </summary>
        public enum ValueAction
        {
            Replace,
            Add,
            Remove,
            // Replace the list with the given paths (190).
            Set = Replace,
            // Named by the graphics assigner (092).
            None = 3,
            Status,
        }

        public override string ToString()
        {
            return base.ToString() + " " + m_pathAction.ToString();
        }
    }

    [DataContract]
    [ProtoContract]
    public class PathDisplayNumMapValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<int> m_displayNumbers; 

        public PathDisplayNumMapValueEventArgs(List<int> displayNumbers)
        {
            PriroraAssert.Assert(displayNumbers != null);
            // Copies the list so that later changes made by the caller are not seen here.
            m_displayNumbers = new List<int>(displayNumbers);
        }

        public PathDisplayNumMapValueEventArgs()
        {
            m_displayNumbers = new List<int>();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> DisplayNumMap
        {
            // AsReadOnly wraps the live list, so callers can read it but not change it through
            // this property.
            get { return m_displayNumbers.AsReadOnly(); }
        }

        public static bool MapContainsDuplicates(IList<int> displayNumbers)
        {
            // Entries equal to -1 are dropped before counting, so repeated -1s never count as
            // duplicates. Example: [1, -1, -1, 2] gives 2 == 2, so false; [3, 3, -1] gives 2 != 1,
            // so true.
            return
                displayNumbers.Count(curNum => curNum != -1) !=
                displayNumbers.Where(curNum => curNum != -1).Distinct().Count();
        }

        public override object Clone()
        {
            var result = (PathDisplayNumMapValueEventArgs) base.Clone();
            // Gives the copy a new list of its own, so the clone and this object do not share one.
            result.m_displayNumbers = new List<int>(m_displayNumbers);
            return result;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder(base.ToString());
            foreach (int curNum in m_displayNumbers)
            {
                result.Append(" " + curNum.ToString());
            }

            return result.ToString();
        }

        public bool Equals(PathDisplayNumMapValueEventArgs other)
        {
            if (null == other)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (other.GetType() != GetType())
            {
                return false;
            }

            // Order matters, so [1, 2] and [2, 1] are unequal.
            return m_displayNumbers.SequenceEqual(other.m_displayNumbers);
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as PathDisplayNumMapValueEventArgs);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            // Example: [2, 3] gives 0*17 + 2 = 2, then 2*17 + 3 = 37; an empty list gives 0.
            foreach (int curNum in m_displayNumbers)
            {
                // ReSharper disable NonReadonlyFieldInGetHashCode
                // NOTE: GetHashCode is order-dependent, and additionally XOR (m_hashCode ^ curNum.GetHashCode())
                // would lead to hash codes which are too far apart. Instead use a prime to multiply.
                hashCode *= 17;
                // ReSharper restore NonReadonlyFieldInGetHashCode
                hashCode += curNum.GetHashCode();
            }

            return hashCode;
        }
    }
}
