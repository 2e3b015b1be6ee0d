using System;
using DanteFacade.Domains;

namespace PRIRORA.DanteDotNet.Domains
{
    /// <summary>
    /// The unmanaged (ad hoc) Dante domain has no name of its own: it is shown, and chosen, under
    /// one preferred name.
    /// </summary>
    public static class AdHocDomainExtensions
    {
        public const string PreferredAdHocName = "Ad Hoc";

        /// <summary>
        /// True for the preferred ad hoc name, whatever its case.
        /// </summary>
        public static bool IsAdHocDomainName(this string name)
        {
            return string.Equals(name, PreferredAdHocName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The domain's name; the ad hoc domain, which has none, gets the preferred ad hoc name.
        /// </summary>
        public static string GetCheckedName(this DanteDomainInfo domainInfo)
        {
            return domainInfo.IsAdHocDomain ? PreferredAdHocName : domainInfo.Name;
        }
    }
}
