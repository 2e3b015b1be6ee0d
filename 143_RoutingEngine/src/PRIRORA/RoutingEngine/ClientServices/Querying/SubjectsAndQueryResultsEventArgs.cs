namespace PRIRORA.RoutingEngine.ClientServices.Querying {
    using System;

    using PRIRORA.Routing.Remote;
    using PRIRORA.Routing.Remote.Querying;

    /// <summary>
    /// Encapsulates an array of <see cref="SubjectAndQueryResults"/> objects.
    /// </summary>
    public class SubjectsAndQueryResultsEventArgs : EventArgs {
        private readonly int querySessionId;
        private readonly SubjectAndQueryResults[] subjectsAndQueryResults;

        /// <summary>
        /// The array is stored as given, not copied, so later changes by the caller to its elements
        /// show through.
        /// </summary>
        public SubjectsAndQueryResultsEventArgs(SubjectAndQueryResults[] subjectsAndQueryResults, int sessionId) {
            this.querySessionId = sessionId;
            this.subjectsAndQueryResults = subjectsAndQueryResults;
        }

        /// <summary>
        /// Gets the ID of the <see cref="IQueryService"/> session associated with this instance.
        /// </summary>
        public int SessionId {
            get { return this.querySessionId; }
        }

        /// <summary>
        /// Gets the subjects and query results.
        /// </summary>
        public SubjectAndQueryResults[] SubjectsAndQueryResults {
            // Each read returns a shallow copy, so callers can reorder or replace entries without
            // affecting other handlers of the same event.
            get { return (SubjectAndQueryResults[]) this.subjectsAndQueryResults.Clone(); }
        }
    }
}
