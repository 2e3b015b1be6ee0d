/*
 * Base for processors of domain manager updates. It narrows the general handler to
 * IHandlesDomainManagerUpdates and forwards the batch to the typed overload that subclasses
 * implement. It also reports itself as a domain manager processor, so the maintainer can skip it
 * once a batch has been told to stop.
 */
using System.Collections.Generic;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    internal abstract class DomainManagerUpdatesProcessor : UpdatesProcessor
    {
        protected abstract bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesDomainManagerUpdates updatesHandler);

        protected DomainManagerUpdatesProcessor()
        {
        }

        /// <summary>
        /// Indicates whether this processor handles domain manager updates.
        /// </summary>
        public override bool IsDomainManagerUpdatesProcessor
        {
            get { return true; }
        }

        public override bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesUpdates updatesHandler)
        {
            IHandlesDomainManagerUpdates domainManagerUpdatesHandler = updatesHandler as IHandlesDomainManagerUpdates;
            if (domainManagerUpdatesHandler != null)
            {
                return ProcessUpdates(updates, domainManagerUpdatesHandler);
            }
            // A handler of the wrong type is not processed. The assert fires and false is
            // returned, which does not set the caller's stop flag.
            PriroraAssert.Fail("updatesHandler should be of type IHandlesDomainManagerUpdates for DomainManagerUpdatesProcessor");
            return false;
        }
    }
}
