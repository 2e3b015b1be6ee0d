/*
 * Declares the plain variant, which adds no members and differs from the base only in its
 * classification and its "NetIoDanteHC." scope prefix.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    [DeviceClassification("DanteHC", false)]
    [ScopeNamePrefix("NetIoDanteHC.")]
    [ScopeRegularity(Regularity)]
    public sealed class DanteHcViewModel : DanteHcBaseViewModel
    {
    }
}
