using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices.Subjects;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Helpers for subject to domain maps.
    /// </summary>
    internal static class SubjectDomainMapExtensions
    {
        /// <summary>
        /// Determines whether any mapped domain, or any of its sub domains, is fully routed
        /// so that output subjects need an alias on the local host.
        /// </summary>
        internal static bool RequiresLocalHostAlias(
            this SubjectDomainMap subjectDomainMap ,
            RoutingAssignerArgs.IoStyle ioStyle)
        {
            // Only output subjects can need a local host alias; every other style returns false at
            // once.
            if (ioStyle != RoutingAssignerArgs.IoStyle.Output) return false ;

            var subjects = subjectDomainMap?.Subjects ;
            if (subjects == null) return false ;

            foreach (var subject in subjects)
            {
                var domain = subjectDomainMap.GetDomain(subject) ;
                if (domain == null) continue ;

                // Sub domains are fetched with no style or signal filter, so every sub domain is
                // checked.
                var subDomains = NetManager.Instance.Domains.GetSubDomains(domain.Address ,
                                                                          RoutingAssignerArgs.IoStyle.Unknown ,
                                                                          Signals.None) ;
                if (subDomains.HasAny(subDomain => subDomain.IsFullyRouted())) return true ;
                // A domain without sub domains is checked itself; one with sub domains is judged
                // only by them.
                if (subDomains.Length == 0 && domain.IsFullyRouted()) return true ;
            }

            return false ;
        }
    }
}
