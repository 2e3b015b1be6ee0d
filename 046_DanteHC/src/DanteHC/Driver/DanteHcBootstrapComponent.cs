/*
 * Exported through MEF as an IServerBootstrapComponent: its base imports IDanteHcInitComponent
 * parts, and its constructor writes a construction trace through an extension method.
 */
using PRIRORA.DanteHC.Driver;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace DanteHC.Driver
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class DanteHcBootstrapComponent : InitComponentImporter<IDanteHcInitComponent>, IServerBootstrapComponent
    {
        internal DanteHcBootstrapComponent()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }
}
