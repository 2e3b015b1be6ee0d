/*
 * Handles the DomainManagerUpdate wrapper that the maintainer uses for registrations,
 * unregistrations, layer changes and group changes, but acts only on unregistrations. Each
 * unregistered address is offered to the handler in order. The first one that affects a query ends
 * the run with false. Otherwise HandleDomainUnregistrationsFinished is called and true is
 * returned, which sets the maintainer's stop flag so that later domain manager runs in that batch
 * are skipped.
 */
using System;
using System.Collections.Generic;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// An updates processor that handles domain unregistrations for query session maintenance.
    /// </summary>
    internal sealed class DomainUnregistrationsProcessor : DomainManagerUpdatesProcessor
    {
        public DomainUnregistrationsProcessor()
        {
        }

        public override bool CanProcess(Type updateType)
        {
            return updateType == typeof (DomainManagerUpdate);
        }

        protected override bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesDomainManagerUpdates updatesHandler)
        {
            foreach (object baseUpdate in updates)
            {
                DomainManagerUpdate domainManagerUpdate = baseUpdate as DomainManagerUpdate;
                // Registered, layer and group updates share this wrapper type and so arrive in the
                // same run, but they are passed over here.
                if (domainManagerUpdate != null &&
                    domainManagerUpdate.RefreshEventType == DomainManagerUpdateType.DomainUnregistered)
                {
                    RegistrationEventArgs<Address> unregistration =
                        domainManagerUpdate.ArgData as RegistrationEventArgs<Address>;
                    // Only unregistration wrappers carry their event args. A missing or wrong
                    // payload asserts and leaves the loop, after which the finished call below
                    // still runs.
                    if ((object) unregistration == null)
                    {
                        PriroraAssert.Fail("Invalid args.");
                        break;
                    }

                    if (updatesHandler.HandleDomainUnregistered(unregistration.Item))
                    {
                        // Some query has been affected, so stop processing this batch.
                        return false;
                    }
                }
            }

            // Reached end if we did not return false earlier.
            updatesHandler.HandleDomainUnregistrationsFinished();
            return true;
        }

        public class DomainManagerUpdate
        {
            public DomainManagerUpdate(DomainManagerUpdateType refreshEventType,
                EventArgs argData)
            {
                this.RefreshEventType = refreshEventType;
                this.ArgData = argData;
            }

            public DomainManagerUpdateType RefreshEventType { get; }

            public EventArgs ArgData { get; }
        }

        /// <summary>
        /// The values are distinct bits so they can be combined, though each wrapper built by the
        /// maintainer holds a single value.
        /// </summary>
        [Flags]
        public enum DomainManagerUpdateType
        {
            None = 0,
            DomainRegistered = 1,
            DomainUnregistered = 2,
            DomainLayersChanged = 4,
            DomainGroupChanged = 8
        }
    }
}
