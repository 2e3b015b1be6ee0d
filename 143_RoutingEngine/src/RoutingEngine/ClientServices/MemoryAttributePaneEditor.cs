/*
 * Extension methods on Route that pick a route endpoint by IO style. ListDomain reads the IO style
 * of the query's subjects and returns the destination address for input-only, the source address
 * for output-only, and the fully masked address for no IO. SplitFunction starts from a domain
 * instead, picks the endpoint, follows redirection, and tests whether the domain's address equals
 * or nests it.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using System;

namespace RoutingEngine.ClientServices
{
    internal static class MemoryAttributePaneEditor
    {

        public static Address ListDomain(this Route route, Query query)
        {
            switch (query.Subjects.IOStyle)
            {
                case RoutingAssignerArgs.IoStyle.NoIo:
                    return Address.FullyMasked;

                case RoutingAssignerArgs.IoStyle.InputOnly:
                    return route.Destination.Address;

                case RoutingAssignerArgs.IoStyle.OutputOnly:
                    return route.Source.Address;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        public static bool SplitFunction(this Route route, Domain domain)
        {
            // An aliased domain is judged by the address it aliases, both for its IO style and for
            // the nesting test below.
            Address tmp = domain.Aliasing != Domain.NoAlias ? domain.Aliasing : domain.Address;
            Address aliasingDomainSingle;
            switch(tmp.IOStyle)
            {
                case RoutingAssignerArgs.IoStyle.NoIo:
                    return false;
                case RoutingAssignerArgs.IoStyle.InputOnly:
                    // Falls back to the raw source address when the redirector finds no original
                    // domain.
                    aliasingDomainSingle = NetManager.Instance.Domains.Redirector.GetOriginalDomain(route.Source.Address)?.Address ?? route.Source.Address;
                    break;
                case RoutingAssignerArgs.IoStyle.OutputOnly:
                    aliasingDomainSingle = NetManager.Instance.Domains.Redirector.GetOriginalDomain(route.Destination.Address)?.Address ?? route.Destination.Address;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return tmp.EqualsOrNests(aliasingDomainSingle);
        }
    }
}
