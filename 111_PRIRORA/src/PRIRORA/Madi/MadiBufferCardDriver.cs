using System.Collections.Generic;
using PRIRORA.BulkIO;
using PRIRORA.Severity;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.Madi
{
	/// <summary>
	/// A driver for an entire 4 port MADI buffer card containing 4 MADI ports.
	/// </summary>
	public class MadiBufferCardDriver : MadiPortRangeDriver
	{
		// Max per card
		public const int MaxPortsPerMadiBufferCard = 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="MadiBufferCardDriver"/> class.
		/// </summary>
		/// <param name="index">The index of the port driver on the host</param>
		/// <param name="madiConnectors">The collection of connector pairs on this card (typically 4).</param>
		public MadiBufferCardDriver( int index, IEnumerable<MadiConnector> madiConnectors )
			: base( index, CreatePortDrivers( madiConnectors ), RedundancyRank.Main
		          )
		{
			// Per-card regularity drives the grouped naming in the port environment.
			Regularity = AssignerRegularity.BulkIO;

			// Note: port independent redundancy.
			foreach ( MadiPortDriver madiPort in MadiPorts )
			{
				// Every port is set up on its own with no redundancy, and none is paired with
				// another port.
				madiPort.ConfigureRedundancy( RedundancyScheme.NotSupported, false );
			}
		}

		#region Pluggability
		/// <summary>
		/// One naming environment is shared by every card and port this class creates.
		/// </summary>
		private static readonly global::Madi.MadiPortConfigurationEnvironment portEnvironment = new global::Madi.MadiPortConfigurationEnvironment();
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("Madi.MadiBufferCard");


        private static IEnumerable<PrimaryMadiPortDriver> CreatePortDrivers( IEnumerable<MadiConnector> madiConnectors )
        {
            PriroraAssert.Assert( madiConnectors != null, "madiConnectors != null" );

            // The position in the connector sequence becomes each port's index on the host, so
            // connector order sets port numbers.
            return madiConnectors.Select(
                ( connector, index ) =>
                    new MainDspCorePrimaryMadiPortDriver( new MadiPortNetDomains( connector, 0 ), portEnvironment )
                    {
                        IndexOnHost = index
                    } );
        }

        #endregion

		public sealed override string ShortClassification {
			get { return "MADI"; }
		}
		/// <summary>
        /// Gets the diagnostic Trace object for the device, to be overridden by derived classes.
        /// </summary>
        public override SeverityTraceSource Trace
        {
			get { return trace; }
        }
    }
}
