/*
 * Collects the ownership contexts of a driver's Dante IO items whose ownership domain equals
 * domainId, which defaults to AnalogueInputChannel. It keeps only items that implement IOwnable,
 * then registers that one array with every ownership macro parameter it is given.
 */
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    internal static class OwnershipMacroExtensions
    {
        public static void RegisterOwnershipMacros(this SB_32_24_A_DeviceDriver driver,
            OwnershipMacroDeviceParameter[] ownershipMacros,
            DomainId domainId = DomainId.AnalogueInputChannel)
        {
            // Items with no ownership domain are skipped. If nothing matches, an empty array is
            // still registered with each macro.
            IOwnershipContext[] ownershipContexts = driver.DanteDeviceIO
                .Where(d => d.OwnershipDomainId.HasValue && d.OwnershipDomainId.Value == domainId)
                .OfType<IOwnable>()
                .Select(o => o.OwnershipContext)
                .ToArray();
            // Every macro receives the same array; if ownershipMacros is empty, nothing is
            // registered.
            foreach (OwnershipMacroDeviceParameter ownershipMacroDeviceParameter in ownershipMacros)
            {
                ownershipMacroDeviceParameter.RegisterOwnershipContexts(ownershipContexts);
            }
        }
    }
}
