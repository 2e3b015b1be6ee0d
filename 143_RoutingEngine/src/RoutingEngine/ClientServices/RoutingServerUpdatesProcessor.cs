/*
 * Base for processors of routing server updates. It narrows the general handler to
 * IHandlesRoutingServerUpdates and forwards the batch to the typed overload that subclasses
 * implement. It reports itself as not a domain manager processor, so the maintainer still runs it
 * after a batch's stop flag is set.
 */
using System.Collections.Generic;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    internal abstract class RoutingServerUpdatesProcessor : UpdatesProcessor
    {
        protected abstract bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesRoutingServerUpdates updatesHandler);

        protected RoutingServerUpdatesProcessor()
        {
        }

        /// <summary>
        /// Indicates whether this processor handles domain manager updates.
        /// </summary>
        public override bool IsDomainManagerUpdatesProcessor
        {
            get { return false; }
        }

        public override bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesUpdates updatesHandler)
        {
            IHandlesRoutingServerUpdates routingServerUpdatesHandler =
                updatesHandler as IHandlesRoutingServerUpdates;
            if (routingServerUpdatesHandler != null)
            {
                return ProcessUpdates(updates, routingServerUpdatesHandler);
            }
            // A handler of the wrong type asserts and returns false, leaving the stop flag
            // unchanged.
            PriroraAssert.Fail("updatesHandler should be of type IHandlesRoutingServerUpdates for RoutingServerUpdatesProcessor");
            return false;
        }
    }
}
