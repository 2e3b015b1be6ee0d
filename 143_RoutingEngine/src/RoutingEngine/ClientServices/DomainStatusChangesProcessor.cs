/*
 * Collects the domain network status events from one run of same-typed updates and hands them to
 * the handler in one HandleDomainStatusChanged call.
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
    /// An updates processor that handles domain network status changes.
    /// </summary>
    internal sealed class DomainStatusChangesProcessor : DomainManagerUpdatesProcessor
    {
        public DomainStatusChangesProcessor()
        {
        }

        public override bool CanProcess(Type updateType)
        {
            // Exact type comparison, so a subclass of NetworkStatusEventArgs<Address> would not be
            // routed here.
            return updateType == typeof (NetworkStatusEventArgs<Address>);
        }

        protected override bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesDomainManagerUpdates updatesHandler)
        {
            List<NetworkStatusEventArgs<Address>> changes =
                new List<NetworkStatusEventArgs<Address>>();
            foreach (object baseUpdate in updates)
            {
                NetworkStatusEventArgs<Address> domainManagerUpdate =
                    baseUpdate as NetworkStatusEventArgs<Address>;
                // Casting to object makes this a plain reference null check that skips any
                // user-defined equality operator.
                if ((object) domainManagerUpdate != null)
                {
                    changes.Add(domainManagerUpdate);
                }
            }

            updatesHandler.HandleDomainStatusChanged(changes);
            // Returning false leaves the maintainer's stop flag unchanged for the rest of the
            // batch.
            return false;
        }
    }
}
