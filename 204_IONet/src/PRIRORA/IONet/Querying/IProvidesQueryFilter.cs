using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Querying
{
    /// <summary>
    /// A filter that routing queries consult: it tells whether a domain is to be left out of the
    /// results of a query on the given subjects. (Written for the build: 181's SDP/RTP filter.)
    /// </summary>
    public interface IProvidesQueryFilter
    {
        bool ShouldFilterDomain(QueryFilters queryFilters, Domain domain);
    }
}
