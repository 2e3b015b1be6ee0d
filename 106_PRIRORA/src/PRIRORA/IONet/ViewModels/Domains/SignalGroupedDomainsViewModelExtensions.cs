/*
 * Looks up the signal group that a domain belongs to by matching the group's Signal against the
 * domain's Signals.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.ViewModels.Domains
{
    public static class SignalGroupedDomainsViewModelExtensions
    {
        public static SignalGroupedDomainsViewModel GetSignalGroupForDomain(this IEnumerable<SignalGroupedDomainsViewModel> signalGroups, DomainViewModel domain)
        {
            // Returns the first match, or null when no group matches or the sequence is empty.
            return signalGroups.FirstOrDefault(captionSet => captionSet.Signal == domain.Signals);
        }
    }
}
