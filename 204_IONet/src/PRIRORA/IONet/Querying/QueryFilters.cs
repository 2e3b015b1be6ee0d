using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Querying
{
    /// <summary>
    /// What a routing query is filtered by: its subjects, the settings its session gives it
    /// (addressing scope, domain groups, layers, tags, signals), and the query filters that parts
    /// register for every query. (Written for the build: 181 registers its SDP/RTP filter; the
    /// routing engine's routing query (143) asks each filter of each domain it finds.)
    /// </summary>
    public sealed class QueryFilters
    {
        private static readonly List<IProvidesQueryFilter> registeredQueryFilters = new List<IProvidesQueryFilter>();

        public QueryFilters(QuerySubjects querySubjects)
        {
            QuerySubjects = querySubjects;
        }

        public QuerySubjects QuerySubjects { get; }

        /// <summary>The addresses the query is limited to; <see cref="IONet.AddressingScope.Any"/> by default.</summary>
        public AddressingScope AddressingScope { get; set; } = AddressingScope.Any;

        /// <summary>The domain groups whose domains the query lists; none (or null) lists every group's.</summary>
        public HashSet<string> GroupNames { get; set; } = new HashSet<string>();

        /// <summary>The layers of the routables (see <see cref="FilterByLayer"/>).</summary>
        public Layers LayerFilter { get; set; }

        /// <summary>The tags a logical device must carry to be listed; none (or null) lists all.</summary>
        public string[] TagFilters { get; set; }

        /// <summary>The signals a routable must carry some of; None asks for those of the subjects.</summary>
        public Signals CarriedSignals { get; set; }

        /// <summary>
        /// The IO style the routing query (143) asks the domains manager for when it looks below a
        /// domain: None (any), as the domains manager holds every level to that style and the levels
        /// above the I/Os (sub hosts, slots) are of the System style.
        /// </summary>
        public IoStyle IOStyle => IoStyle.None;

        /// <summary>Adds a filter that every later query consults.</summary>
        public static void RegisterQueryFilter(IProvidesQueryFilter queryFilter)
        {
            lock (registeredQueryFilters)
            {
                registeredQueryFilters.Add(queryFilter);
            }
        }

        /// <summary>
        /// False for a subject (or a domain below one), which is not routed to itself, and for a
        /// domain out of the addressing scope.
        /// </summary>
        public bool FilterByAddress(Domain domain)
        {
            var address = domain.Address;
            if (QuerySubjects.Domains.Any(subject => subject.Address.EqualsOrNests(address)))
            {
                return false;
            }
            return (AddressingScope ?? AddressingScope.Any).AddressIsInScope(domain);
        }

        /// <summary>
        /// False for a domain that carries none of the signals asked for (<see cref="CarriedSignals"/>,
        /// else those of the subjects); a domain that carries no signals of its own (a host, a slot)
        /// passes, so the routables below it are looked at.
        /// </summary>
        public bool FilterBySignalCompatibility(ICarriesSignals carriesSignals)
        {
            if (carriesSignals == null) { return true; }
            var wanted = CarriedSignals != Signals.None
                ? CarriedSignals
                : QuerySubjects.Domains.OfType<ICarriesSignals>().Aggregate(Signals.None, (all, subject) => all | subject.CarriedSignals);
            return wanted == Signals.None || (carriesSignals.CarriedSignals & wanted) != Signals.None;
        }

        /// <summary>
        /// False for a domain governed by another audio sample rate than all the subjects share; where
        /// either rate is not known the domain passes. The domain's rate is asked for only when the
        /// subjects have one.
        /// </summary>
        public bool FilterByAudioSampleRate(Func<SampleRate> governingAudioSampleRate)
        {
            if (QuerySubjects.Domains.Length == 0) { return true; }
            var subjectsRate = NetManager.Instance.GetCommonAudioSampleRate(QuerySubjects.Domains, out _);
            if (subjectsRate == SampleRate.None) { return true; }
            var rate = governingAudioSampleRate();
            return rate == SampleRate.None || rate == subjectsRate;
        }

        /// <summary>
        /// False for a domain on route layers none of which the query asks for; a domain on no route
        /// layer is on every one, and a query for no layer takes every domain. The flags laid over a
        /// domain's layer (<see cref="Layers.Application1"/> and above) tell how it is reached, not its
        /// layer, and do not count.
        /// </summary>
        public bool FilterByLayer(Domain domain)
        {
            var routeLayers = domain.Layers & (Layers)((int)Layers.Application1 - 1);
            return LayerFilter == 0 || routeLayers == 0 || (routeLayers & LayerFilter) != 0;
        }

        /// <summary>False for a domain that a registered query filter leaves out.</summary>
        public bool FilterByAdditionalQueryFilters(Domain domain)
        {
            IProvidesQueryFilter[] filters;
            lock (registeredQueryFilters)
            {
                filters = registeredQueryFilters.ToArray();
            }
            return !filters.Any(filter => filter.ShouldFilterDomain(this, domain));
        }

        /// <summary>False for a logical device that lacks one of the <see cref="TagFilters"/>.</summary>
        public bool FilterByTags(Slot logicalDevice)
        {
            return TagFilters == null || TagFilters.Length == 0 || logicalDevice.HasTags(TagFilters);
        }
    }
}
