/*
 * Pairs a name with an array of domains: the constructor asserts both are non-null, and the
 * properties return the stored name and array reference as given.
 */
using PRIRORA.IONet.Domains ;
using PRIRORA.UtilsLib ;

namespace PRIRORA.RoutingEngine.ClientServices
{
    /// <summary>
    /// A named group of domains.
    /// </summary>
    public class DomainGroup
    {
        private readonly string name ;
        private readonly Domain[] domains ;

        public DomainGroup(string name , Domain[] domains)
        {
            PriroraAssert.Assert(name    != null , "name is null") ;
            PriroraAssert.Assert(domains != null , "domains is null") ;
            this.name    = name ;
            this.domains = domains ;
        }

        public string Name => name ;

        public Domain[] Domains => domains ;
    }
}
