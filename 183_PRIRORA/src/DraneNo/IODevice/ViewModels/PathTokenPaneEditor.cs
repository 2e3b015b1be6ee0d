/*
 * Same pattern for fan parameters: the constructor passes its string and FanParameterId to
 * AssignableControlAttribute and fixes the third base argument as null.
 */
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.PriroraVendor;

namespace DraneNo.IODevice.ViewModels
{
    internal sealed class PathTokenPaneEditor : AssignableControlAttribute
    {
        public PathTokenPaneEditor(string valuesDisposed,
                                      FanParameterId currentPath)
            : base(valuesDisposed, currentPath, null)
        {
        }
    }
}
