using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBoxGUI.ViewModels {
	/// <summary>
	/// Mic path gain of a compensated channel, mirroring the line path with mic-named deployment
	/// keys.
	/// </summary>
	public class CompensatedMicGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation {

		/// <summary>
		/// This is the "available/LinkedPoint" control
		/// </summary>
		[AssignableControl("Select")]
		public LedSwitchAssignerControlViewModel SelectViewModel {
			get; private set;
		}

		/// <summary>
		/// This returns the gain the user left the mic trim set at
		/// </summary>
		public RealAssignerControlViewModel SecondaryRealValueViewModel {
			// The same instance as CompensationGainPoint, not a copy.
			get {
				return CompensationGainPoint;
			}
		}

		/// <summary>
		/// This is the user-entered mic gain.
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("Value", "MicGain")]
		public RealAssignerControlViewModel RealValueViewModel {
			get; private set;
		}

		/// <summary>
		/// The owning channel's clip flags; this is set to null on dispose to release the reference
		/// to the parent.
		/// </summary>
		public IHasCompensationSignalClipFlags SignalClipFlags {
			get; private set;
		}

		/// <summary>
		/// This is the gain point at which the unity attenuation signal level would put us
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("MicGainCompensationPoint")]
		public RealAssignerControlViewModel CompensationGainPoint {
			get; private set;
		}

		/// <summary>
		/// This is the dBu value we are attenuating the mic signal by
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("MicGainCompensatingTrim")]
		public LabelDisplayViewModel CompensatingTrim {
			get; private set;
		}


		public CompensatedMicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags) {
			SignalClipFlags = signalClipFlags;
			AddChildren(new ViewModel[]{
				SelectViewModel = new LedSwitchAssignerControlViewModel(),
				RealValueViewModel = new RealAssignerControlViewModel(),
				CompensationGainPoint = new RealAssignerControlViewModel(),
				CompensatingTrim= new LabelDisplayViewModel(),
			});
		}
		/// <summary>
		/// The base disposal runs in finally, so the children are disposed however the reference
		/// clearing ends.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if(disposing) {
					SignalClipFlags = null;
				}
			} finally {
				base.Dispose(disposing);
			}
		}
	}
}
