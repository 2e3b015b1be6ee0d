/*
 * Collects the domain name change events from one run of same-typed updates and passes them to the
 * handler in a single HandleDomainNamesChanged call.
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
    /// An updates processor that handles domain name changes.
    /// </summary>
    internal sealed class DomainNameChangesProcessor : DomainManagerUpdatesProcessor
    {
        public DomainNameChangesProcessor()
        {
        }

        public override bool CanProcess(Type updateType)
        {
            // Exact type comparison, so a subclass of NameChangedEventArgs<Address> would not be
            // routed here.
            return updateType == typeof (NameChangedEventArgs<Address>);
        }

        protected override bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesDomainManagerUpdates updatesHandler)
        {
            List<NameChangedEventArgs<Address>> nameChanges = new
                List<NameChangedEventArgs<Address>>();
            foreach (object baseUpdate in updates)
            {
                NameChangedEventArgs<Address> domainManagerUpdate =
                    baseUpdate as NameChangedEventArgs<Address>;
                // Casting to object makes this a plain reference null check, bypassing any
                // equality operator the event args type may define.
                if ((object) domainManagerUpdate != null)
                {
                    nameChanges.Add(domainManagerUpdate);
                }
            }

            updatesHandler.HandleDomainNamesChanged(nameChanges);
            // Returning false means this processor never asks the maintainer to stop processing
            // the rest of the batch.
            return false;
        }
    }
}
