using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
#pragma warning disable 1591
    
    /// <summary>
    /// The scope name prefix and regularity decide how the assigner addresses this device's
    /// controls; changing them renames every control the device binds.
    /// </summary>
    [ScopeRegularity(Regularity)]
    [ScopeNamePrefix("NetIoStageBoxSixteenIn.")]
    [DeviceClassification("16 In Dante Stage Box", false)]
    public sealed class SixteenInStageBoxViewModel : StageBoxVm
    {
        /// <summary>
        /// Sixteen inputs and no outputs.
        /// </summary>
        public SixteenInStageBoxViewModel() : base(16, 0)
        {
        }

        /// <summary>
        /// The short name shown to the user, as opposed to the classification string in the
        /// attributes.
        /// </summary>
        protected override string UserFriendlyClassification
        {
            get
            {
                return "SB i16";
            }
        }
    }

#pragma warning restore 1591
}
