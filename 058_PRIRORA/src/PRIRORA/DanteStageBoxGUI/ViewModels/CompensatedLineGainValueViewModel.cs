using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBoxGUI.ViewModels {
	/// <summary>
	/// Line path gain of a compensated channel, with the trim value, the compensation gain point
	/// and a select control.
	/// </summary>
	public class CompensatedLineGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation {

		/// <summary>
		/// This is the "available/LinkedPoint" control
		/// </summary>
		[AssignableControl("Select")]
		public LedSwitchAssignerControlViewModel SelectViewModel {
			get; private set;
		}

		/// <summary>
		/// This returns the gain the user left the line trim set at
		/// </summary>
		public RealAssignerControlViewModel SecondaryRealValueViewModel {
			// Returns the compensation gain point itself rather than a separate control, so both
			// names refer to one object.
			get {
				return CompensationGainPoint;
			}
		}

		/// <summary>
		/// This is the user-entered line gain.
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("Value", "LineGain")]
		public RealAssignerControlViewModel RealValueViewModel {
			get; private set;
		}

		/// <summary>
		/// The owning channel's clip flags, supplied at construction; cleared on dispose so this
		/// child no longer holds its parent.
		/// </summary>
		public IHasCompensationSignalClipFlags SignalClipFlags {
			get; private set;
		}

		/// <summary>
		/// This is the gain point at which the unity attenuation signal level would put us
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("LineGainCompensationPoint")]
		public RealAssignerControlViewModel CompensationGainPoint {
			get; private set;
		}

		/// <summary>
		/// This is the dBu value we are attenuating the line signal by
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("LineGainCompensatingTrim")]
		public LabelDisplayViewModel CompensatingTrim {
			get; private set;
		}


		public CompensatedLineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags) {
			SignalClipFlags = signalClipFlags;
			AddChildren(new ViewModel[]{
				SelectViewModel = new LedSwitchAssignerControlViewModel(),
				RealValueViewModel = new RealAssignerControlViewModel(),
				CompensationGainPoint = new RealAssignerControlViewModel(),
				CompensatingTrim = new LabelDisplayViewModel(),
			});
		}
		/// <summary>
		/// The reference is dropped inside try so that base disposal always runs, even if clearing
		/// it throws.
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
