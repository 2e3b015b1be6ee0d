/*
 * Declares the sixteen-input compensated stage box variant by passing a channel count of 16 to
 * CompensatedStageBoxVm. A nested handler carries the same classification attribute, and its
 * factory override returns a new instance of this view model.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBoxGUI.ViewModels {

	/// <summary>
	/// Implies that this class is a container for scope name annotations.
	/// </summary>
	[ScopeRegularity(Regularity)]
	[DeviceClassification("16 In Dante Stage Box (Compensated)", false)]
	[ScopeNamePrefix("NetIoStageBoxCompSixteenIn.")]
	public sealed class CompensatedSixteenInStageBoxViewModel : CompensatedStageBoxVm {
		public CompensatedSixteenInStageBoxViewModel()
			: base(16) {
		}

		[DeviceClassification("16 In Dante Stage Box (Compensated)", false)]
		public class ClassificationHandler : DanteDeviceClassificationsHandler {
			protected override DanteDeviceViewModel BuildDanteDeviceViewModel() {
				return new CompensatedSixteenInStageBoxViewModel();
			}
		}

		/// <summary>
		/// A short display name for this device type, separate from the longer classification
		/// string used in the attributes.
		/// </summary>
		protected override sealed string UserFriendlyClassification {
			get {
				return "SB i16 (Comp)";
			}
		}
	}
}
