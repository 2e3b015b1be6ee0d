using System.Collections.Generic;
using System.Linq;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using P = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
using I = PRIRORA.DspIO.IDspSource;
using O = PRIRORA.DspIO.IDspDest;

namespace DspIO
{
    /// <summary>
    /// Base type which resolves I/O Net domains into named DSP sources and
    /// dests.
    /// </summary>
    internal abstract class DomainDspCommandBase
    {
        #region Constants

        public const string domainName = "domainName";
        public const string sources = "sources";
        public const string dests = "dests";

        #endregion

        #region Member Variables

        private readonly DspIoRegistry _rootManager;
        private readonly DomainNamedDsp<I>.Factory _namedSourceFactory;
        private readonly DomainNamedDsp<O>.Factory _namedDestFactory;

        #endregion

        #region Constructors

        /// <summary>
        /// Ctor.  Protected because the base type isn't intended for public
        /// instantiation.
        /// </summary>
        protected DomainDspCommandBase(DspIoRegistry dspIoRegistry)
        {
            _rootManager = dspIoRegistry;
            // Each factory is bound to its own registry taken from the DspIoRegistry type, not
            // from the instance passed in.
            _namedSourceFactory = new DomainNamedDsp<I>.Factory(DspIoRegistry.Sources);
            _namedDestFactory = new DomainNamedDsp<O>.Factory(DspIoRegistry.Dests);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the matching sources according to the specified mask.
        /// </summary>
        public IEnumerable<DomainNamedDsp<I>> FindSources(Address address)
        {
            // A fully masked address is rejected before the domain tree is walked.
            PriroraAssert.Assert(!address.IsFullyMasked, "!address.IsFullyMasked");
            // Only component addresses are kept. Domains that resolve to no source are dropped,
            // and duplicates produced by overlapping nested domains are removed with Distinct.
            return
                DeployFunction.GetNestedDomains(address, P.Input)
                                 .Where(e => e.Address.IsComponent)
                                 .Select(NamedSourceFactory.Create)
                                 .WhereNotNull()
                                 .Distinct();
        }

        /// <summary>
        /// Returns the matching dests according to the specified mask.
        /// </summary>
        public IEnumerable<DomainNamedDsp<O>> FindDests(Address address)
        {
            PriroraAssert.Assert(!address.IsFullyMasked, "!address.IsFullyMasked");
            // This mirrors FindSources but uses the dest style and dest registry.
            return
                DeployFunction.GetNestedDomains(address, P.Output)
                                 .Where(e => e.Address.IsComponent)
                                 .Select(NamedDestFactory.Create)
                                 .WhereNotNull()
                                 .Distinct();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the DspIoRegistry instance.
        /// </summary>
        public DspIoRegistry DspIoRegistry { get { return _rootManager; } }

        /// <summary>
        /// Gets the DomainsManager instance.
        /// </summary>
        public DomainsManager DeployFunction { get { return DspIoRegistry.DomainsManager; } }

        /// <summary>
        /// Gets the source factory.
        /// </summary>
        public DomainNamedDsp<I>.Factory NamedSourceFactory { get { return _namedSourceFactory; } }

        /// <summary>
        /// Gets the dest factory.
        /// </summary>
        public DomainNamedDsp<O>.Factory NamedDestFactory { get { return _namedDestFactory; } }

        #endregion
    }
}
