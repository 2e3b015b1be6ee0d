/*
 * Attribute variant keyed by PsuParameterId; it adds no members and relies entirely on
 * AssignableControlAttribute, passing null as the third constructor argument.
 */
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.PriroraVendor;

namespace DraneNo.IODevice.ViewModels
{
    internal sealed class StoreSettingsRegistryStream : AssignableControlAttribute
    {
         public StoreSettingsRegistryStream(string valuesDisposed,
                                            PsuParameterId currentPath)
             : base(valuesDisposed, currentPath, null)
        {
        }
    }
}
