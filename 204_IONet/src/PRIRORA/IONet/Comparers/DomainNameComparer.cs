using System;
using System.Collections.Generic;
using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Comparers
{
    /// <summary>
    /// Orders domains by name, case aside (the routing engine's routing query (143) lists the
    /// routable domains by it, through Singleton&lt;DomainNameComparer&gt;); a null domain or
    /// name comes first.
    /// </summary>
    public sealed class DomainNameComparer : IComparer<Domain>
    {
        public int Compare(Domain x, Domain y)
        {
            return StringComparer.OrdinalIgnoreCase.Compare(x?.Name, y?.Name);
        }
    }
}
