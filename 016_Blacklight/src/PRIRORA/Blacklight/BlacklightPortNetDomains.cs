/*
 * Holds the MADI port net domains that make up one Blacklight port, copied into an array at
 * construction; the property returns that same array instance rather than a copy.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.BulkIO;

namespace PRIRORA.Blacklight
{
    public sealed class BlacklightPortNetDomains
    {
        private readonly MadiPortNetDomains[] _madiPortNetDomains;

        public BlacklightPortNetDomains(IEnumerable<MadiPortNetDomains> allMadiPortNetDomains)
        {
            _madiPortNetDomains = allMadiPortNetDomains.ToArray();
        }

        public MadiPortNetDomains[] MadiPortsNetDomains
        {
            get { return _madiPortNetDomains; }
        }
    }
}
