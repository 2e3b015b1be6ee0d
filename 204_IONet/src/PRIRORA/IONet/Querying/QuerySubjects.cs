using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Querying
{
    /// <summary>
    /// The domains a routing query is about and their IO style: for sources, the query asks what
    /// they may be routed to; for destinations, what may feed them. (Written for the build.)
    /// </summary>
    public sealed class QuerySubjects
    {
        public QuerySubjects(IoStyle ioStyle, params Domain[] domains)
        {
            IOStyle = ioStyle;
            Domains = domains;
        }

        public IoStyle IOStyle { get; }

        public Domain[] Domains { get; }

        /// <summary>Whether the query has any subject domain (143's routes query answers none without).</summary>
        public bool Any => Domains.Length > 0;

        /// <summary>
        /// The addresses the subjects are routed at: a domain that stands for another (its
        /// aliasing) is routed at that one's address.
        /// </summary>
        public IEnumerable<Address> AddressesForRouting =>
            Domains.Select(domain => domain.Aliasing != Domain.NoAlias ? domain.Aliasing : domain.Address);

        /// <summary>No subject domain, of <paramref name="ioStyle"/> (143's query sessions query it where a subject has no domain).</summary>
        public static QuerySubjects GetEmpty(IoStyle ioStyle) => new QuerySubjects(ioStyle);

        /// <summary>The one domain, of its own IO style; null for no domain.</summary>
        public static QuerySubjects BuildFromDomain(Domain domain) =>
            domain == null ? null : new QuerySubjects(domain.Address.IOStyle, domain);

        /// <summary>
        /// The domains (those that are not null), of the first one's IO style; null when there is
        /// none. (069's event router, 143's query sessions.)
        /// </summary>
        public static QuerySubjects BuildFromDomains(IEnumerable<Domain> domains)
        {
            var subjects = domains.Where(domain => domain != null).ToArray();
            return subjects.Length == 0 ? null : new QuerySubjects(subjects[0].Address.IOStyle, subjects);
        }
    }
}
