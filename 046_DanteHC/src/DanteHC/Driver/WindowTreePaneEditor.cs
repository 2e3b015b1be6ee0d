/*
 * Exported as an IServerBootstrapComponent, so composition can discover it; the base class imports
 * the IDanteHcInitComponent parts, and the constructor records a construction trace.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Driver;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteHC.Driver
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class WindowTreePaneEditor : InitComponentImporter<IDanteHcInitComponent>, IServerBootstrapComponent
    {
        internal WindowTreePaneEditor()
        {
            TraceConstruction();
        }

        public void TraceConstruction() => this.TraceConstructionExtension();
    }
}
