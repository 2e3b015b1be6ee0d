/*
 * Abstract base for queries over a set of subjects: a derived class implements Run to turn them
 * into routing query results, using the subjects, filters, grouping mode and router held here. The
 * filters are built once from the subjects at construction, and Dispose drops the subject and
 * router references.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    public abstract class Query : IDisposable
    {
        private QuerySubjects subjects;
        private readonly QueryFilters filters;
        private GroupingMode groupingMode;
        private Router router;

        public abstract IList<RoutingQueryResult> Run();

        protected Query(QuerySubjects subjects, Router router)
        {
            PriroraAssert.Assert(subjects != null, "subjects != null");
            Subjects = subjects;
            // Must come after the Subjects assignment, because the filters are built from the
            // subjects just set; the filters field is readonly and Dispose does not clear it.
            filters = new QueryFilters(Subjects);
            Router = router;
        }

        public QuerySubjects Subjects
        {
            get
            {
                return subjects;
            }

            private set
            {
                subjects = value;
            }
        }

        public QueryFilters Filters
        {
            get
            {
                return filters;
            }
        }

        public GroupingMode GroupingMode
        {
            get
            {
                return groupingMode;
            }

            set
            {
                groupingMode = value;
            }
        }

        protected internal Router Router
        {
            get
            {
                return router;
            }

            private set
            {
                router = value;
            }
        }

        /// <summary>
        /// Read from the NetManager singleton on every access, so every query works against the
        /// same domains manager.
        /// </summary>
        protected static DomainsManager DomainsManager
        {
            get
            {
                return NetManager.Instance.Domains;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// With false nothing is released; with true the subjects and router references are set to
        /// null, and both properties return null afterwards.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                Subjects = null;
                Router = null;
            }
        }
    }
}
