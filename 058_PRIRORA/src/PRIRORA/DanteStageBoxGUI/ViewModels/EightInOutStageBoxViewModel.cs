/*
 * Stage box model with eight inputs and eight outputs, shown to users as "SB 8.8"; its
 * classification string matches the handler that constructs it, and its scope names get the
 * "NetIoStageBoxEightInOut." prefix.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [DeviceClassification("8 I/O Dante Stage Box", false)]
    [ScopeNamePrefix("NetIoStageBoxEightInOut.")]
    [ScopeRegularity(Regularity)]
    // ReSharper disable once InconsistentNaming
    public sealed class EightInOutStageBoxViewModel : StageBoxVm
    {
        public EightInOutStageBoxViewModel() : base(numInputs: 8, numOutputs: 8)
        {
        }

        protected override string UserFriendlyClassification => "SB 8.8";
    }
}
