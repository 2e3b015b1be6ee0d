/*
 * Abstract disposable base for TDM layouts that apply their arrangement to MADI connectors.
 */
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
    internal abstract class TdmLayout : PRIRORA.UtilsLib.DisposableObject
    {
        public abstract void ConfigureConnectors(System.Collections.Generic.IEnumerable<MadiConnector> connectors);
    }
}
