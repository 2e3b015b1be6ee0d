namespace PRIRORA.IONet.Domains
{
    public static class DomainNestingExtensions
    {
        /// <summary>
        /// The published domains at any level below the domain (parents before their children).
        /// (Written for the build: 181 lists an SDP device's channels this way.)
        /// </summary>
        public static Domain[] GetNestedDomains(this Domain domain)
        {
            return NetManager.Instance.Domains.GetNestedDomains(domain.Address);
        }
    }
}
