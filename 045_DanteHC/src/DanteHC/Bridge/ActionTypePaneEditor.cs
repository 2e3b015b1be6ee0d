/*
 * Declares a shared MEF part built on DeviceConfigReapplier, exported both under its own type and
 * as a DanteHC init component.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Routing.Construction;

namespace DanteHC.Bridge
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    [Export(typeof(IDanteHcInitComponent))]
    internal class ActionTypePaneEditor : DeviceConfigReapplier, IDanteHcInitComponent
    {
        /// <summary>
        /// MEF supplies the streaming node builder; the driver lookup is always the
        /// DeviceDriverLookup singleton.
        /// </summary>
        [ImportingConstructor]
        private ActionTypePaneEditor(StreamingNodeBuilder streamingNodeBuilder)
            : base(streamingNodeBuilder, DeviceDriverLookup.Instance)
        {
        }
    }
}
