/*
 * Device view model for the eight-channel compensated stage box. It adds a channel count of 8 to
 * CompensatedStageBoxVm, plus a short display classification and scope and classification
 * attributes. The nested handler carries the same classification string and builds a new instance
 * of this class when asked for a Dante device view model.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("NetIoStageBoxCompEightInOut.")]
    [ScopeRegularity(Regularity)]
    [DeviceClassification("8 I/O Dante Stage Box (Compensated)")]
    public sealed class CompensatedEightInOutStageBoxViewModel : CompensatedStageBoxVm
    {
        /// <summary>
        /// The 8 passed to the base is the number of channels this model is built with.
        /// </summary>
        public CompensatedEightInOutStageBoxViewModel()
            : base(8)
        {
        }

        /// <summary>
        /// Shorter label for users than the full classification string on the class.
        /// </summary>
        protected override string UserFriendlyClassification => "SB 8.8 (Comp)";

        [DeviceClassification("8 I/O Dante Stage Box (Compensated)")]
        public class ClassificationHandler : DanteDeviceClassificationsHandler
        {
            protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
            {
                return new CompensatedEightInOutStageBoxViewModel();
            }
        }
    }
}
