/*
 * Exported through MEF as one shared IServerBootstrapComponent. Its base InitComponentImporter is
 * typed on IDanteRoutingInitComponent, the contract RoutingDevicesChannelsInvalidationHandler is
 * exported under, and the component traces its own construction.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteRouting;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteRouting
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DanteRoutingBootstrapComponent : InitComponentImporter<IDanteRoutingInitComponent>, IServerBootstrapComponent
    {
        [ImportingConstructor]
        DanteRoutingBootstrapComponent()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }
}
