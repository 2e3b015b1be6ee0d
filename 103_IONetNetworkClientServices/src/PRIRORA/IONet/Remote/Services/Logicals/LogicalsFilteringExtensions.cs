/*
 * Provides extension methods that narrow an array of logical slots by the IO style of their
 * sub-domains or by tags, with the tag filter optionally inverted.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Remote.Services.Logicals
{
    public static class LogicalsFilteringExtensions
    {
        public static Slot[] FilterLogicalsByIoStyle(this Slot[] logicals, RoutingAssignerArgs.IoStyle ioStyle)
        {
            // IoStyle.None returns the same array unfiltered. Otherwise a slot passes only if
            // every sub-domain matches, so a slot with no sub-domains passes because All is true
            // on an empty sequence.
            return ioStyle == RoutingAssignerArgs.IoStyle.None
                ? logicals
                : logicals.Where(l => l.SubDomains.All(d => d.Address.IOStyle == ioStyle)).ToArray();
        }

        public static IEnumerable<Slot> FilterLogicalsByTags(this Slot[] logicals, string[] tagNames, bool invertFilter)
        {
            // When tagNames is null, the filter keeps slots carrying no global tag reference, and
            // inverting it yields the slots that carry at least one.
            var filtered = tagNames != null
                ? logicals.Where(l => l.HasTags(tagNames))
                : logicals.Where(HasNoGlobalTags);

            if (!invertFilter)
            {
                return filtered;
            }
            // Except is a set operation, so duplicate slots in the input appear at most once in
            // the inverted result.
            return logicals.Except(filtered);
        }

        private static bool HasNoGlobalTags(Slot logical)
        {
            var tags = logical.Tags;
            return tags == null || !tags.OfType<GlobalTagReference>().Any();
        }
    }
}
