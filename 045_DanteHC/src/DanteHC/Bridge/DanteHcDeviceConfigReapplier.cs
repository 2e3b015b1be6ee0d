/*
 * Shared MEF part, exported both as an init component and as its own type, that reuses
 * DeviceConfigReapplier with the imported streaming node builder and the DeviceDriverLookup
 * singleton.
 */
namespace DanteHC.Bridge
{
    using PRIRORA.DanteHC.Driver;
    using PRIRORA.DualDomainRouting;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Routing.Construction;
    using System.ComponentModel.Composition;

    [Export(typeof(IDanteHcInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal class DanteHcDeviceConfigReapplier : DeviceConfigReapplier, IDanteHcInitComponent
    {
        [ImportingConstructor]
        private DanteHcDeviceConfigReapplier(StreamingNodeBuilder streamingNodeBuilder)
            : base(streamingNodeBuilder, DeviceDriverLookup.Instance)
        {
        }
    }
}
