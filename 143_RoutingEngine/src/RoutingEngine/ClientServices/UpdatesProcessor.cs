/*
 * Contract for the processors that the query session maintainer picks by update type. CanProcess
 * selects a processor for a run, and a true result from ProcessUpdates makes the maintainer skip
 * later domain manager processors in that batch.
 */
using System;
using System.Collections.Generic;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;

namespace RoutingEngine.ClientServices
{
    internal abstract class UpdatesProcessor
    {
        public abstract bool CanProcess(Type updateType);

        /// <summary>
        /// Indicates whether this processor handles domain manager updates.
        /// </summary>
        public abstract bool IsDomainManagerUpdatesProcessor { get; }

        public abstract bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesUpdates updatesHandler);

        protected UpdatesProcessor()
        {
        }
    }
}
