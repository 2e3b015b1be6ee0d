/*
 * Builds an FX loop MADI port range in which each connector passed in becomes a primary port
 * driver, and the range carries a caller-supplied name, short classification and regularity.
 * CreatePortDrivers is called in the base constructor call, ahead of the constructor body, so a
 * null connector list is first caught by the assertion inside it rather than by the body's checks.
 * The redundancy rank is always Main.
 */
namespace PRIRORA.ConsoleIO
{
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.BulkIO;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Redundancy;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    using Options;

    public sealed class FxLoopMadiPortRangeDriver : MadiPortRangeDriver
    {
        private readonly string shortClassification;

        public FxLoopMadiPortRangeDriver(
            string name, 
            int index, 
            IEnumerable<MadiConnector> madiConnectors, 
            AssignerRegularity regularity, 
            string shortClassification)
            : base(index, CreatePortDrivers(madiConnectors), RedundancyRank.Main)
        {
            #region Sanity checks

            PriroraAssert.Assert(name != null, "name != null");
            PriroraAssert.Assert(madiConnectors != null, "madiConnectors != null");
            PriroraAssert.Assert(
                PriroraAssert.ForAll(madiConnectors, connectorPair => connectorPair != null),
                "PriroraAssert.ForAll(madiConnectors, connectorPair => connectorPair != null)");
            PriroraAssert.Assert(shortClassification != null, "shortClassification != null");

            #endregion // Sanity checks

            Name = name;
            this.shortClassification = shortClassification;
            Regularity = regularity;
        }
        
        private static readonly SeverityTraceSource ClassTraceSource = new SeverityTraceSource("FxLoopMadiPortRangeDriver");

        /// <summary>
        /// Domain count handed to each connector's MadiPortNetDomains; it depends on
        /// Options.IsBroadcastFamily.
        /// </summary>
        private static readonly ushort NumNetDomains = Options.IsBroadcastFamily ? (ushort)48 : (ushort)14;

        #region Converter Methods
        private static IEnumerable<PrimaryMadiPortDriver> CreatePortDrivers(IEnumerable<MadiConnector> madiConnectors)
        {
            #region Sanity Checks
            PriroraAssert.Assert(madiConnectors != null, "madiConnectors != null");
            #endregion // Sanity Checks

            // Select is deferred, so drivers are created only when the result is enumerated, and
            // afresh on each enumeration. The index is the connector's position in the sequence,
            // so three connectors yield IndexOnHost 0, 1 and 2, none associated with host or
            // group.
            return madiConnectors.Select((connector, index) =>
            {
                var driver = new MainDspCorePrimaryMadiPortDriver(
                    new MadiPortNetDomains(connector, NumNetDomains),
                    null)
                    {
                        IndexOnHost = index,
                        AssociateWithHost = false,
                        AssociateWithGroup = false
                    };
                return driver;
            });
        }

        #endregion //  Converter Methods

        #region Overriden Properties

        /// <summary>
        /// Returns the classification the caller supplied to the constructor.
        /// </summary>
        public override string ShortClassification
        {
            get
            {
                return this.shortClassification;
            }
        }

        /// <summary>
        /// All instances share one trace source named after the class.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get
            {
                return ClassTraceSource;
            }
        }

        #endregion // Overriden Properties
    }
}
