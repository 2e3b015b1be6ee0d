using System.Collections.Generic;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// A domain with domains below it (e.g. the components of an I/O).
    /// </summary>
    public interface IHasSubDomains
    {
        IEnumerable<Domain> SubDomains { get; }

        /// <summary>
        /// How the domains below are laid out (a slot's arrangement; 143's query results carry it).
        /// </summary>
        Arrangement ArrangementOfSubDomains { get; }
    }
}
