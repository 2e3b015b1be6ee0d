using System;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    /// <summary>
    /// Event argument that contains subjects and their associated auto routes.
    /// </summary>
    public class SubjectAndAutoRoutesCollectionEventArgs : EventArgs
    {
        private readonly SubjectAndAutoRoutes[] subjectAndQueryResultsCollection;

        /// <summary>
        /// Constructs a new SubjectAndAutoRoutesCollectionEventArgs.
        /// </summary>
        public SubjectAndAutoRoutesCollectionEventArgs(
            SubjectAndAutoRoutes[] subjectAndQueryResultsCollection)
        {
            PriroraAssert.Assert(
                subjectAndQueryResultsCollection != null);
            PriroraAssert.Assert(
                PriroraAssert.ForAll(subjectAndQueryResultsCollection,
                    r => r != null));

            // The caller's array is kept by reference, but no null array or null entry is allowed
            // in.
            this.subjectAndQueryResultsCollection = subjectAndQueryResultsCollection;
        }

        /// <summary>
        /// Gets a copy of the subjects and their associated auto routes.
        /// </summary>
        public SubjectAndAutoRoutes[] AutoRouteSubjectAndQueryResults
        {
            // A fresh shallow copy on each call, so consumers cannot reorder or replace the stored
            // entries.
            get { return (SubjectAndAutoRoutes[]) subjectAndQueryResultsCollection.Clone(); }
        }
    }
}   
