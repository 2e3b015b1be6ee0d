/*
 * Shared MEF-exported handler that gives Speck devices the base Blacklight port configuration and
 * supplies only the device type.
 */
namespace DanteHC.Bridge
{
    using PRIRORA.Blacklight;
    using PRIRORA.NetworkTypes.IODevice;
    using System.ComponentModel.Composition;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IHandlesBlacklightDeviceType))]
    internal sealed class SpeckDeviceTypeHandler : BlacklightDeviceTypeHandler
    {
        private SpeckDeviceTypeHandler()
            : base(BlacklightDeviceType.Speck)
        {
        }
    }
}
