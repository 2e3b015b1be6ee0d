using System;

using PRIRORA.Routing.Remote;
using PRIRORA.UtilsLib;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    /// <summary>
    /// Contains data related to available subjects and routing results that occurred
    /// under a particular session.
    /// </summary>
    public class SubjectsAndQueryResultsBySessionEventArgs : EventArgs
    {
        private readonly SubjectAndQueryResults[] subjectsAndQueries;
        private readonly int sessionId;

        /// <summary>
        /// Constructs the new SubjectsAndQueryResultsBySessionEventArgs.
        /// </summary>
        public SubjectsAndQueryResultsBySessionEventArgs(
            SubjectAndQueryResults[] subjectsAndQueryResults, int sessionId)
        {
            PriroraAssert.Assert(subjectsAndQueryResults != null,
                "subjectsAndQueryResults is null");
            // Every entry must be non-null, so consumers can use the entries without their own
            // null checks.
            PriroraAssert.Assert(PriroraAssert.ForAll(subjectsAndQueryResults, r => r != null));

            this.sessionId = sessionId;
            // The caller's array is kept by reference; the getter below hands out copies so
            // consumers cannot change this instance's contents.
            subjectsAndQueries = subjectsAndQueryResults;
        }

        /// <summary>
        /// Gets the unique session ID that the routing query and list of subjects
        /// has been tagged with.
        /// </summary>
        public int SessionId
        {
            get { return sessionId; }
        }

        /// <summary>
        /// Gets an array of subjects and routing query results that pertain to 
        /// what was returned in a response to a rich client request with the
        /// unique active session ID.
        /// </summary>
        public SubjectAndQueryResults[] SubjectsAndQueryResults
        {
            // This is a shallow copy: the array is new on each call, but the entries are shared.
            get { return (SubjectAndQueryResults[]) subjectsAndQueries.Clone(); }
        }
    }
}   
