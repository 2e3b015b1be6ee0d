/*
 * Applies each connector's own parameterless TDM slot configuration, with no sample-rate scaling
 * or block placement like BlockTdmLayout.
 */
namespace Blacklight
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.BulkIO;
    using PRIRORA.UtilsLib;

    internal class DefaultTdmLayout : TdmLayout
    {

        public DefaultTdmLayout()
        {
            
        }

        public override void ConfigureConnectors(IEnumerable<MadiConnector> madiConnectors)
        {
            PriroraAssert.Assert(madiConnectors != null);
            // The connectors are copied to an array before configuration begins.
            foreach (var madiConnector in madiConnectors.ToArray())
            {
                madiConnector.ConfigureConnectionsToTdmSlots();
            }
        }
    }
}
