/*
 * Shared MEF-exported handler that gives SpockV1 devices the base Blacklight port configuration
 * and supplies only the device type.
 */
namespace DanteHC.Bridge
{
    using PRIRORA.Blacklight;
    using PRIRORA.NetworkTypes.IODevice;
    using System.ComponentModel.Composition;

    [Export(typeof(IHandlesBlacklightDeviceType))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SpockV1DeviceTypeHandler : BlacklightDeviceTypeHandler
    {
        private SpockV1DeviceTypeHandler()
            : base(BlacklightDeviceType.SpockV1)
        {
        }
    }
}
