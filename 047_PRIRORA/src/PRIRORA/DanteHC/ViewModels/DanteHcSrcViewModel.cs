/*
 * Declares the SRC variant, which adds no members and differs from the base only in its
 * classification and its "NetIoDanteHCSRC." scope prefix.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    [DeviceClassification("Dante HC SRC", false)]
    [ScopeNamePrefix("NetIoDanteHCSRC.")]
    [ScopeRegularity(Regularity)]
    public sealed class DanteHcSrcViewModel : DanteHcBaseViewModel
    {
    }
}
