/*
 * A pane editor for automatic routing that builds AutoRoutablesQuery queries from its subjects and
 * maps subjects to domains with an AutoRoutingSubjectsToDomainsMapper. Both view callbacks ignore
 * the routes they receive and only call AllocateToolbox, while the two support-changing overrides
 * assert and hand back one shared empty list.
 */
using System.Collections.Generic;

using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.RoutingEngine.WorkProcessing;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    internal sealed class LineTreePaneEditor : OptionsSetPaneEditor
    {
        /// <summary>
        /// The mapper is built from the same session context that the base class receives.
        /// </summary>
        internal LineTreePaneEditor(ISessionContext context, int id)
            : base(context, id, new AutoRoutingSubjectsToDomainsMapper(context))
        {
        }

        /// <summary>
        /// The routes argument is not read; every call reaches AllocateToolbox whatever the list
        /// holds.
        /// </summary>
        internal override void IncreaseView(IList<Route> routes)
        {
            AllocateToolbox();
        }

        internal override void DetachBookmark(IList<Route> routes)
        {
            AllocateToolbox();
        }

        // Consolidated returns for the situation where we're the auto-processor and they call TakeSupport/GiveSupport
        // anyway.  We'll ignore the attempt to give or take support silently.  We're already working already
        // (we're the auto-processor).
        private static readonly List<SubjectAndQueryResults> emptyResults
            = new List<SubjectAndQueryResults>();

        protected override Query ProcessBookmark(QuerySubjects subjects)
        {
            return new AutoRoutablesQuery(subjects, Context.RoutingContext, false);
        }

        /// <summary>
        /// Reaching this override trips the assertion; the caller then gets null for
        /// nonSubjectResults and the static empty list, not a fresh list.
        /// </summary>
        protected override List<SubjectAndQueryResults> ToggleMethod(IEnumerable<Route> routes
            , out List<SubjectAndQueryResults> nonSubjectResults)
        {
            PriroraAssert.Assert(false, "This shouldn't be getting called.");
            nonSubjectResults = null;
            // Both overrides return this same static instance, so anything a caller adds to it is
            // seen by every later call.
            return emptyResults;
        }

        protected override List<SubjectAndQueryResults> DisableDisk(IEnumerable<Route> routes
            , out List<SubjectAndQueryResults> nonSubjectResults)
        {
            PriroraAssert.Assert(false, "This shouldn't be getting called.");
            nonSubjectResults = null;
            return emptyResults;
        }
    }
}
