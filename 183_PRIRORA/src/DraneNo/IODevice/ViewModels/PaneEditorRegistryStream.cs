/*
 * Declares a sealed attribute that only forwards a string and a TemperatureSensorParameterId to
 * the AssignableControlAttribute constructor, with a null third argument.
 */
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace DraneNo.IODevice.ViewModels
{
    internal sealed class PaneEditorRegistryStream : AssignableControlAttribute
    {
        public PaneEditorRegistryStream(string valuesDisposed,
                                     TemperatureSensorParameterId currentPath)
                : base(valuesDisposed, currentPath, null)
        {
        }
    }
}
