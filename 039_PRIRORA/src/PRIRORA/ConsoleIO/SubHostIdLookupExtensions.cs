/*
 * Keys each sub-domain of a host by its Index cast to SubHostID. A sub-domain that is not a
 * SubHost, or a repeated index, makes the call throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;

namespace PRIRORA.ConsoleIO
{
    public static class SubHostIdLookupExtensions
    {
        public static Dictionary<SubHostID, SubHost> BuildMapOfConsoleSubHostsToIds(this Host hostDomain)
        {
            return hostDomain.SubDomains.Cast<SubHost>().ToDictionary(subHost => (SubHostID) subHost.Index, subHost => subHost);
        }
    }
}
