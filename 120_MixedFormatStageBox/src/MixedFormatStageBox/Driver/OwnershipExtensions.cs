/*
 * Links ownership macro parameters to a driver's IO channels by collecting the ownership contexts
 * of channels in one ownership domain and handing that same set to every parameter.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using System.Linq;

namespace MixedFormatStageBox.Driver
{
    internal static class OwnershipExtensions
    {
        public static void RegisterOwnership(
            this PRIRORA.MixedFormatStageBox.Driver.DeviceDriver driver,
            OwnershipMacroDeviceParameter[] owningParameters,
            DomainId domainId = DomainId.AnalogueInputChannel)
        {
            // The cast throws if the driver is not a DanteDeviceDriver; channels without an
            // ownership domain, in another domain, or not IOwnable are skipped, so the array may
            // be empty.
            IOwnershipContext[] ownershipContexts = ((DanteDeviceDriver)driver).DanteDeviceIO
                .Where(io => io.OwnershipDomainId.HasValue && io.OwnershipDomainId.Value == domainId)
                .OfType<IOwnable>()
                .Select(d => d.OwnershipContext)
                .ToArray();

            // An empty parameter array registers nothing.
            foreach (OwnershipMacroDeviceParameter owningParameter in owningParameters)
            {
                owningParameter.RegisterOwnershipContexts(ownershipContexts);
            }
        }
    }
}
