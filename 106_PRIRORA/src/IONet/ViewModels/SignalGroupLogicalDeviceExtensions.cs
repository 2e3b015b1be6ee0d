/*
 * Builds logical devices from view-model groups of domains, each device holding one or more
 * ordered address sets that map a zero-based position to a domain. UncheckDockingPane picks the
 * layout from the group count, the signal of a lone group and the format's component count: one
 * device per format-sized chunk for a single audio group, one device per domain for a single
 * switch-splitting group, or else one device with one set per group. The splitting helpers rely on
 * SaveConfig to cut a domain list into consecutive chunks, and ToAddressSet turns each chunk into
 * a set. Results are produced lazily.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Domains.Slots;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;
using Domain = PRIRORA.IONet.Domains.Domain;

namespace IONet.ViewModels
{
    internal static class SignalGroupLogicalDeviceExtensions
    {
        /// <summary>
        /// Returns an empty sequence when there are no groups. The checks run in order, so the
        /// audio case wins over the switch-splitting case, and anything else falls through to a
        /// single device.
        /// </summary>
        public static IEnumerable<LogicalDevice> UncheckDockingPane( this IList<SignalGroupedDomainsViewModel>   groups
                                                                   , FormatId                                   formatId
                                                                   , string                                     name = "Logical"
                                                                   )
        {
            if (groups.Count == 0)
            {
                return Enumerable.Empty<LogicalDevice>();
            }

            // A positive component count keeps the chunking below from dividing by zero. For
            // example, one audio group of 6 domains with 2 components gives three devices named
            // "Logical 1" to "Logical 3".
            if (formatId.NumComponents > 0  &&  groups.Count == 1  &&  groups[ 0 ].Signal == PRIRORA.IONet.Signals.Audio)
            {
                return groups.CreateDevicePerChunk( name, formatId );
            }

            if (groups.Count == 1  &&  groups[ 0 ].Signal == PRIRORA.IONet.Signals.SwitchSplitting)
            {
                return groups.CreateDevicePerDomain( name );
            }

            return new[] { groups.CreateSingleDevice( name, formatId ) };
        }

        private static LogicalDevice CreateSingleDevice( this IEnumerable<SignalGroupedDomainsViewModel>   groups
                                                       , string                                            name
                                                       , FormatId                                          formatId
                                                       )
        {
            // Each group becomes one address set. Only audio groups carry formatId, other groups
            // get FormatId.NoFormatId, and the host ID is left at its default.
            return new LogicalDevice( name
                                    , groups.Select( group => group.Domains.ToAddressSet( group.Signal == PRIRORA.IONet.Signals.Audio ? formatId : FormatId.NoFormatId ) ).ToArray(),
                                      default( PRIRORA.IONet.HostID )
                                    );
        }


        private static IEnumerable<LogicalDevice> CreateDevicePerDomain(this IEnumerable<SignalGroupedDomainsViewModel> groups, string name)
        {
            // Numbering runs across all groups. With two groups of 2 and 1 domains, the devices
            // are named name + " 1" to name + " 3", and each holds a one-domain set.
            return groups.SelectMany( group => group.CopyActivity() ).Select( ( set, index ) => new LogicalDevice( name + " " + ( index + 1 ),
                                                                                                                    new[] { set }, default( PRIRORA.IONet.HostID )
                                                                                                                  ));
        }


        private static IEnumerable<LogicalDevice> CreateDevicePerChunk( this IEnumerable<SignalGroupedDomainsViewModel>   groups
                                                                      , string                                            name
                                                                      , FormatId                                          formatId
                                                                      )
        {
            // If the domain count is not a multiple of the component count, DeployAddin yields
            // nothing, so no devices come back for that group.
            return groups.SelectMany( group => group.DeployAddin( formatId ) ).
                          Select    ( ( set, index ) => new LogicalDevice( name + " " + ( index + 1 ),
                                                                           new[] { set }, default( PRIRORA.IONet.HostID ) ) );
        }


        private static OrderedAddressSet ToAddressSet( this IEnumerable<DomainViewModel> domains, FormatId formatId )
        {
            // Select with an index pairs each domain with its position within this chunk, so keys
            // restart at 0 for every set and cannot repeat within it.
            return new OrderedAddressSet( domains.Select( domain => domain.Domain ).Select( CreatePair ).ToDictionary( GetIndex, GetDomain ) )
                   {
                       FormatId = formatId
                   };
        }


        private static ushort GetIndex(IndexedDomain<int, Domain> pair) => (ushort)pair.index;


        private static IndexedDomain<int, Domain> CreatePair(Domain domain, int index) => new IndexedDomain<int, Domain>(index, domain);


        private static Domain GetDomain(IndexedDomain<int, Domain> pair) => pair.domain;


        public static IEnumerable<OrderedAddressSet> CopyActivity(this SignalGroupedDomainsViewModel group)
        {
            // A chunk size of 1 gives one set per domain, each without a format.
            foreach( var chunk in group.Domains.SaveConfig( 1 ) )
            {
                yield return chunk.ToAddressSet( FormatId.NoFormatId );
            }
        }


        public static IEnumerable<OrderedAddressSet> DeployAddin( this SignalGroupedDomainsViewModel group, FormatId formatId )
        {
            // With no format, the whole group becomes one set instead of being split.
            if (!( formatId is null ))
            {
                // Leaving on a remainder means the split below only ever yields full chunks of
                // formatId.NumComponents domains.
                if (group.Domains.Count % formatId.NumComponents != 0)
                {
                    yield break;
                }

                foreach( var chunk in group.Domains.SaveConfig( formatId.NumComponents ) )
                {
                    yield return chunk.ToAddressSet( formatId );
                }
            }
            else
            {
                yield return group.Domains.ToAddressSet( formatId );
            }
        }


        /// <summary>
        /// Splits lazily into consecutive runs of size items plus a shorter trailing run. For
        /// example, 7 items with size 3 give indices 0–2, 3–5 and 6. size must be nonzero, or the
        /// division below fails. Each chunk reads list only when it is enumerated.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> SaveConfig<T>( this IList<T> list, int size ) where T : class
        {
            var count      = list.Count;
            var fullChunks = count / size;

            for( var chunk = 0;   chunk < fullChunks;   chunk++ )
            {
                yield return Enumerable.Range( chunk * size, size ).Select( index => list[ index ] );
            }

            // A leftover that does not fill a whole chunk gets its own final chunk; an empty list
            // yields no chunks at all.
            var remainder = count % size;

            if (remainder != 0)
            {
                yield return Enumerable.Range( fullChunks * size, remainder ).Select( index => list[ index ] );
            }
        }
    }
}
