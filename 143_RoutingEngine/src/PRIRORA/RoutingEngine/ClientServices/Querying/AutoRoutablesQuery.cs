using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine.ClientServices.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    /// <summary>
    /// Finds the auto-routes of its subjects: each IO or component subject is paired with the
    /// domain the affinity registry names for it (Extensions.GetAutoRoutableDomain). Without
    /// replace, a target that is routed already is left out, as a new route would have to replace
    /// the old one; a target routed to its subject already is always left out.
    /// </summary>
    public sealed class AutoRoutablesQuery
    {
        private readonly QuerySubjects subjects;
        private readonly Router router;
        private readonly bool replace;

        public AutoRoutablesQuery(QuerySubjects subjects, Router router, bool replace)
        {
            PriroraAssert.Assert(subjects != null, "subjects != null");
            this.subjects = subjects;
            this.router = router;
            this.replace = replace;
        }

        public IList<AutoRoute> Run()
        {
            var autoRoutes = new List<AutoRoute>();
            var domainsManager = NetManager.Instance.Domains;
            foreach (Domain domain in subjects.Domains)
            {
                if (domain == null || !(domain.Address.IsIO || domain.Address.IsComponent))
                {
                    continue;
                }

                Domain target = domainsManager.GetAutoRoutableDomain(domain.Address);
                if (target == null)
                {
                    continue;
                }

                Address[] routed = RouteDatabase.Instance.GetRoutedAddresses(target.Address) ?? new Address[0];
                if (System.Array.IndexOf(routed, domain.Address) >= 0 || (!replace && routed.Length > 0))
                {
                    continue;
                }

                autoRoutes.Add(new AutoRoute(domain.Address, target.Address));
            }

            return autoRoutes;
        }
    }
}
