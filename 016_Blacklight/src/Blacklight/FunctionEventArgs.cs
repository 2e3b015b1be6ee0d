using System.Collections.Generic;
using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    ///     Connects every <see cref="MadiConnector" /> to its default TDM slots.
    /// </summary>
    internal class FunctionEventArgs : XmlFileLayout
    {
        /// <summary>
        ///     Causes the TDM slots of every <see cref="MadiConnector" /> to be connected.
        /// </summary>
        /// <param name="madiConnectors">The MADI connectors.</param>
        public override void ConfigureConnectors(IEnumerable<MadiConnector> madiConnectors)
        {
            PriroraAssert.Assert(madiConnectors != null);

            foreach (MadiConnector madiConnector in madiConnectors.ToArray())
            {
                // The parameterless overload uses the connector's own default slots, regardless of
                // the sample rate.
                madiConnector.ConfigureConnectionsToTdmSlots();
            }
        }
    }
}
