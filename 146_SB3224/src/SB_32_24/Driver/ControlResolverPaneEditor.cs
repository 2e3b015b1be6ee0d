using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

// ReSharper disable CompareOfFloatsByEqualityOperator

namespace SB_32_24.Driver
{
    /// <summary>
    /// Ownership helpers for the device drivers.
    /// </summary> 
    internal static class ControlResolverPaneEditor
    {
        /// <summary>
        /// Registers the ownership contexts of the device IO in a domain with the given parameters.
        /// </summary>  
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public static void ListDomain(this DockingPaneOptionsPaneEditor target, OwnershipMacroDeviceParameter[] parameters, DomainId domainId = DomainId.Audio1)
        {
            // Only I/O with an ownership domain equal to domainId is included; I/O with no domain
            // is skipped, and I/O that does not implement IOwnable is dropped.
            var items = target.DanteDeviceIO.Where( io => io.OwnershipDomainId.HasValue && io.OwnershipDomainId.Value == domainId).OfType<IOwnable>().Select(ownable => ownable.OwnershipContext).ToArray();
            // Every parameter receives the same context array; an empty parameter array does
            // nothing.
            foreach (var parameter in parameters)
            {
                parameter.RegisterOwnershipContexts(items);
            }
        }	 
    }
} 
