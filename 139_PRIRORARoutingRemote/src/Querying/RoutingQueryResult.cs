/*
 * Describes a routing query result as a tree that can be serialized with both DataContract and
 * protobuf, with children held in Nested. UpdateFrom merges an incoming tree into an existing one
 * in place, recursing through UpdateNested and pairing children by Address. Equals and GetHashCode
 * use only Address, so list lookups such as Contains match nodes by address.
 * TraceIfMarkedForDebugging reads static filter fields under FilterDataLock to decide whether to
 * write a verbose trace. Two carriers pair a Subject with either query results or auto routes and
 * a cache id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using IODevice = PRIRORA.IONet.Domains;
using System.Runtime.Serialization;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using ProtoBuf;

namespace PRIRORA.Routing.Remote.Querying
{
    using PRIRORA.Routing.Remote.EnumerableExtensions;

    [DataContract]
    [ProtoContract]
    public class RoutingQueryResult : IDeepCloneable
    {
        /// <summary>
        /// Starts as an empty list, but the Nested setter accepts null, so readers check for null.
        /// </summary>
        private List<RoutingQueryResult> m_nested;
        private bool m_isSummingCapacityFull;
        private bool m_subjectIsRouted;
        private bool m_subjectIsRoutable;

        public RoutingQueryResult()
        {
            m_nested = new List<RoutingQueryResult>();
        }

        /// <summary>
        /// One shared instance built by the parameterless constructor, so its Nested starts empty.
        /// </summary>
        public static readonly RoutingQueryResult Default = new RoutingQueryResult();

        [DataMember]
        [ProtoMember(1)]
        public string DisplayName { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public string Label { get; set; }

        [ProtoMember(3)]
        [DataMember]
        public string FormatName { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public Address Address { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public RoutingAssignerArgs.IoStyle IoStyle { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public bool IsOnline { get; set; }

        [ProtoMember(7)]
        [DataMember]
        public bool SubjectIsRoutable
        {
            get { return m_subjectIsRoutable; }
            set { m_subjectIsRoutable = value; }
        }

        [DataMember]
        [ProtoMember(8)]
        public bool SubjectIsRouted
        {
            get { return m_subjectIsRouted; }
            set { m_subjectIsRouted = value; }
        }

        [ProtoMember(9)]
        [DataMember]
        public bool AnyIsRouted { get; set; }

        [ProtoMember(10)]
        [DataMember]
        public bool IsHidden { get; set; }

        [ProtoMember(11)]
        [DataMember]
        public List<RoutingQueryResult> Nested
        {
            get { return m_nested; }

            set
            {
                PriroraAssert.Assert(value == null
                                 || (PriroraAssert.ForAll(value,
                                                item => item != null)));

                // Rejects a list that holds this node itself or any item whose subtree holds this
                // node. Contains compares with Equals, so a descendant with the same Address as
                // this also counts. For example, A.Nested = [B] throws when B's subtree holds A or
                // any node at A's address.
                if (value != null
                    && value.Any(
                        item => ReferenceEquals(item, this) || item.Contains(this)))
                {
                    throw new ArgumentException("Circular reference detected", "value");
                }

                m_nested = value;
            }
        }

        [ProtoMember(12)]
        [DataMember]
        public IODevice.Arrangement ArrangementOfNested { get; set; }

        [ProtoMember(13)]
        [DataMember]
        public bool IsCollapsible { get; set; }

        [ProtoMember(14)]
        [DataMember]
        public bool IsSummingCapacityFull
        {
            get { return m_isSummingCapacityFull; }
            set { m_isSummingCapacityFull = value; }
        }

        [ProtoMember(15)]
        [DataMember]
        public bool IsRecorder { get; set; }

        [ProtoMember(16)]
        [DataMember]
        public string Classification { get; set; }

        [ProtoMember(17)]
        [DataMember]
        public bool AllRoutesInAreLocal { get; set; }

        [ProtoMember(18)]
        [DataMember]
        public bool IsWithinLocalHost { get; set; }

        [DataMember]
        [ProtoMember(19)]
        public bool IsComplete { get; set; }

        [DataMember]
        [ProtoMember(20)]
        public bool IsRestricted { get; set; }

        public bool IsHost() => Address.IsHostID;

        /// <summary>
        /// Gives false both when Nested is null and when it is empty.
        /// </summary>
        public bool HasAnyNested => Nested != null && Nested.Count > 0;

        /// <summary>
        /// Falls back to a new empty list, so callers such as UpdateFrom can enumerate without a
        /// null check.
        /// </summary>
        public IEnumerable<RoutingQueryResult> SafeEnumerableOfNested => m_nested ?? new List<RoutingQueryResult>(0);

        /// <summary>
        /// Depth-first search. It checks the direct children with List.Contains, which uses Equals
        /// (Address), then recurses into each child. It returns false when Nested is null.
        /// </summary>
        public bool Contains(RoutingQueryResult queryResult)
        {
            var list = Nested;

            return list != null &&
                   (list.Contains(queryResult) || list.Any(n => n.Contains(queryResult)));
        }

        private static readonly SeverityTraceSource s_verbosePropertyTrace =
            new SeverityTraceSource("RoutingQueryResult.VerbosePropertyTrace", SourceLevels.Verbose);

        /// <summary>
        /// Each value is a single bit so values can be combined. IsRestricted has no flag.
        /// </summary>
        [Flags]
        public enum DebugProperties
        {
            None = 0,
            DisplayName = 1 << 0,
            Label = 1 << 1,
            FormatName = 1 << 2,
            Address = 1 << 3,
            IoStyle = 1 << 4,
            IsOnline = 1 << 5,
            SubjectIsRoutable = 1 << 6,
            SubjectIsRouted = 1 << 7,
            AnyIsRouted = 1 << 8,
            IsHidden = 1 << 9,
            Nested = 1 << 10,
            ArrangementOfNested = 1 << 11,
            IsCollapsible = 1 << 12,
            IsSummingCapacityFull = 1 << 13,
            IsRecorder = 1 << 14,
            Classification = 1 << 15,
            AllRoutesInAreLocal = 1 << 16,
            IsWithinLocalHost = 1 << 17,
            IsComplete = 1 << 18
        }
        /// <summary>
        /// These static filters are shared by all instances; TraceIfMarkedForDebugging reads them
        /// only inside a lock on FilterDataLock.
        /// </summary>
        public static HashSet<Address> AddressesToTrace = new HashSet<Address>();
        public static DebugProperties DebugPropertyFlags;
        public static readonly object FilterDataLock = new object();

        /// <summary>
        /// Copies the state fields and merges children. Label, Address, IoStyle,
        /// ArrangementOfNested, IsRecorder, IsComplete and IsRestricted are kept, so the node keeps
        /// the Address that identifies it.
        /// </summary>
        public void UpdateFrom(RoutingQueryResult other)
        {
            DisplayName = other.DisplayName;

            FormatName = other.FormatName;

            Classification = other.Classification;

            IsOnline = other.IsOnline;

            SubjectIsRoutable = other.SubjectIsRoutable;

            SubjectIsRouted = other.SubjectIsRouted;

            AnyIsRouted = other.AnyIsRouted;

            IsCollapsible = other.IsCollapsible;

            IsHidden = other.IsHidden;

            IsSummingCapacityFull = other.IsSummingCapacityFull;

            AllRoutesInAreLocal = other.AllRoutesInAreLocal;

            IsWithinLocalHost = other.IsWithinLocalHost;

            UpdateNested(other.SafeEnumerableOfNested);
        }

        private void UpdateNested(IEnumerable<RoutingQueryResult> queryResults)
        {
            // Creates the list through the setter when it is null, so later steps always have a
            // list to change.
            var nested = Nested ?? (Nested = new List<RoutingQueryResult>());
            // Materializes the input once, so the helpers and the repeated FirstOrDefault scans
            // all see the same items.
            var queryResultArray = queryResults.ToArray();

            QueryResultTreeExtensions.RemoveOrphans(nested, queryResultArray);

            // The snapshot is taken after RemoveOrphans but before AddAdoptees, so only children
            // that were already present are updated recursively. Children added by AddAdoptees
            // stay as given.
            var persistents = new List<RoutingQueryResult>(nested);
            QueryResultTreeExtensions.AddAdoptees(nested, queryResultArray);

            foreach (var persistent in persistents)
            {
                // Pairs each kept child with the incoming node of the same Address. The assert
                // expects every kept child to have such a counterpart.
                var match = queryResultArray.FirstOrDefault(rd => rd.Address.Equals(persistent.Address));
                PriroraAssert.Assert(match != null, "match != null");
                persistent.UpdateFrom(match);
            }
        }

        /// <summary>
        /// Clears only the five routing flags; display, address and child data are left as they
        /// are.
        /// </summary>
        public void ResetRoutability()
        {
            AnyIsRouted = false;
            SubjectIsRouted = false;
            SubjectIsRoutable = false;
            IsSummingCapacityFull = false;
            AllRoutesInAreLocal = false;
        }

        /// <summary>
        /// A lazy iterator, so the assert runs only when enumeration starts. It yields the node,
        /// then keeps following a single child while that child is collapsible. Example: A has one
        /// collapsible child B, and B has two children, so the result is A, B.
        /// </summary>
        public static IEnumerable<RoutingQueryResult> Collapse(RoutingQueryResult queryResult)
        {
            PriroraAssert.Assert(queryResult != null, "queryResult != null");
            yield return queryResult;

            var nested = queryResult.Nested;

            if (nested != null && nested.Count == 1 && nested[0].IsCollapsible)
            {
                foreach (var result in Collapse(nested[0]))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Walks down a chain of single children to its leaf. It returns this when there are no
        /// children and null as soon as any node has more than one.
        /// </summary>
        public RoutingQueryResult GetMostNestedFromLinearTree()
        {
            RoutingQueryResult current = this;

            while (current.Nested != null && current.Nested.Count > 0)
            {
                if (current.Nested.Count > 1)
                {
                    return null;
                }

                current = current.Nested[0];
            }

            return current;
        }

        public object DeepClone()
        {
            // MemberwiseClone copies fields shallowly, so the clone would share the child list
            // until it is replaced below.
            var cloned = (RoutingQueryResult) MemberwiseClone();
            var nested = Nested;

            if (nested != null)
            {
                // Assigning through the setter also runs the null-item assert and the
                // circular-reference check on the cloned children.
                cloned.Nested = new List<RoutingQueryResult>(nested.DeepClones());
            }
            
            return cloned;
        }

        public override string ToString()
        {
            var address = Address;
            var nested = Nested;
            // A fully masked address is shown as a placeholder instead of its text.
            return $"{DisplayName} at {(address.IsFullyMasked ? "{no address}" : address.ToString())} [nested: {(nested != null ? nested.Count : 0)}]";
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            // Two results are equal when they have the same runtime type and Address, whatever
            // their other properties.
            return ReferenceEquals(obj, this) || ((RoutingQueryResult)obj).Address == Address;
        }

        /// <summary>
        /// Hashes Address only, to match Equals.
        /// </summary>
        public override int GetHashCode() => Address.GetHashCode();

        private void TraceIfMarkedForDebugging(DebugProperties propertyToCheck, object property)
        {
            bool traceThisOne = false;
            lock (FilterDataLock)
            {
                // Every bit in propertyToCheck has to be set in DebugPropertyFlags, and the
                // Address has to be in AddressesToTrace.
                if ((DebugPropertyFlags & propertyToCheck) == propertyToCheck)
                {
                    if (AddressesToTrace.Contains(Address))
                    {
                        traceThisOne = true;
                    }
                }
            }

            // The trace is written after the lock is released, so formatting and output do not
            // hold FilterDataLock.
            if (traceThisOne)
            {
                ((TraceSource)s_verbosePropertyTrace).TraceEvent(TraceEventType.Verbose, 0, "{0} - {1}: {2}",
                                                  Address, propertyToCheck, property.ToString());
            }
        }
    }

    /// <summary>
    /// Pairs a Subject with its query results and a cache id. The setters are private and set only
    /// by the constructor or by deserialization, for which the empty constructor exists.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class SubjectAndQueryResults
    {
        public SubjectAndQueryResults()
        {

        }

        public SubjectAndQueryResults(Subject subject, RoutingQueryResult[] results, ulong resultsCacheId)
        {
            Subject = subject;
            QueryResults = results;
            ResultsCacheId = resultsCacheId;
        }

        [DataMember]
        [ProtoMember(1)]
        public Subject Subject { get; private set; }

        [ProtoMember(2)]
        [DataMember]
        public RoutingQueryResult[] QueryResults { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public ulong ResultsCacheId { get; private set; }
       

        public override string ToString()
        {
            var results = QueryResults;
            // Fewer than 10 results are listed one by one; more are shown as a count.
            var fmtResults
                = (results == null
                       ? "null results"
                       : results.Length < 10
                             ? results.AsString(false, false, " ")
                             : $"{results.Length} results");

            return string.Format("SubjectAndQueryResults [{0}][{1}][{2}]",
                                 (Subject == null) ? "null subject" : (object)Subject, fmtResults, ResultsCacheId);
        }
    }

    /// <summary>
    /// Pairs a Subject with auto routes and a cache id, with the same construction pattern as
    /// SubjectAndQueryResults.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class SubjectAndAutoRoutes
    {
        public SubjectAndAutoRoutes()
        {

        }

        public SubjectAndAutoRoutes(Subject subject, AutoRoute[] autoRoutes, ulong resultsCacheId)
        {
            Subject = subject;
            AutoRoutes = autoRoutes;
            ResultsCacheId = resultsCacheId;
        }

        private static string s_className = "SubjectAndAutoRoutes";

        [DataMember]
        [ProtoMember(1)]
        public Subject Subject { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public AutoRoute[] AutoRoutes { get; private set; }

        [ProtoMember(3)]
        [DataMember]
        public ulong ResultsCacheId { get; private set; }

        public override string ToString()
        {
            var subject = Subject;
            var routes = AutoRoutes;

            // A null Subject is reported before AutoRoutes is checked.
            if (subject == null)
            {
                return s_className + " contains null Subject.";
            }

            if (routes == null)
            {
                return s_className + " contains null AutoRoutes.";
            }

            // Fewer than 10 routes are listed by Target; 10 or more are shown as a count.
            string fmtResults = routes.Length >= 10 ? string.Format("{0} AutoRoutes", routes.Length) 
                                                    : routes.Select(result => result.Target).AsString(false, false, " ");

            return $"{s_className} [{subject}][{fmtResults}][{ResultsCacheId}]";
        }
    }    
}
