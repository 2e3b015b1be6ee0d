/*
 * Builds the view model for one compensated analogue input channel. The constructor creates each
 * control view model and registers it as a child; the line and mic gain view models are handed
 * this instance, which implements IHasCompensationSignalClipFlags. A handler on the mode selector
 * re-raises change notifications for the three derived gain properties whenever the selector's
 * value name changes, so bindings read them again. Those properties choose the mic or line gain
 * path by comparing that value name with the AnalogueInputMode names.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBoxGUI.ViewModels {
	/// <summary>
	/// Implies that this class is a container for scope name annotations.
	/// </summary>
	[ScopeNamePrefix("Input.")]
	public class CompensatedInputChannelVm : ContainerViewModel, IOwnable, IInputChannelVm, IHasCompensationSignalClipFlags {
		[AssignableCompensatedAnalogueInputControlAttribute("Name")]
		public LabelDisplayViewModel Name { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("Label")]
		public ValueDisplayStringViewModel Label { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("ResetLabel")]
		public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

		/// <summary>
		/// Typed as the interface, but the constructor builds a
		/// CompensatedInputChannelOwnershipViewModel and casts the assignment back to that type so
		/// it fits into the ViewModel child array.
		/// </summary>
		[AssignableComponent("Ownership")]
		public IOwnership Ownership { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("Attention")]
		public LedSwitchAssignerControlViewModel Attention { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("Pad")]
		public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

		/// <summary>
		/// Declared as EnumValueNameAssignerControlViewModel but holds a
		/// GenericEnumValueNameAssignerControlViewModel; its ValueName string decides whether the
		/// mic or the line gain path is current.
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("Mode")]
		public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("Mute")]
		public LedSwitchAssignerControlViewModel Mute { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("SignalLevel", "Level")]
		public MeterViewModel SignalLevel { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("SignalLevelClipFlag", "LevelClipFlag")]
		public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

		///
		/// This will be null
		///
		public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get { return null; } }
		///<summary> This indicates we are using either the compensated line or compensated mic path, but that has had the -x dBu correction applied. This may be clipping even if the UncompensatedSignalClipFlag isn't (or vice versa) </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("CompensatedSignalClipFlag", "CompensatedSignalClipFlag")]
		public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

		/// <summary>
		/// Indicates the channel's 0-based index.
		/// Redefined solely to rename used scope. 
		/// </summary>
		[ScopeIndexSpecifierProperty]
		public int ChannelNumber { get; set; }

		/// <summary>
		/// Like LineViewModel, this is built with this channel passed in and cast back to its
		/// concrete type to join the child array.
		/// </summary>
		[AssignableComponent("Mic")]
		public IChannelGainVm MicViewModel { get; private set; }

		[AssignableComponent("Line")]
		public IChannelGainVm LineViewModel { get; private set; }


		/// <summary>
		/// Init 
		/// </summary>
		public CompensatedInputChannelVm() {
			//assign to properties
			AddChildren(new ViewModel[]{
				Name = new LabelDisplayViewModel(),
				Label = new ValueDisplayStringViewModel(),
				ResetLabel = new LedSwitchAssignerControlViewModel(),
				Attention = new LedSwitchAssignerControlViewModel(),
				(Ownership = new CompensatedInputChannelOwnershipViewModel()) as CompensatedInputChannelOwnershipViewModel,
				PadEnable = new LedSwitchAssignerControlViewModel(),
				MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(), //Note: This doesn't instantiate properly if we use EnumValueNameAssignerControlViewModel
				Mute = new LedSwitchAssignerControlViewModel(),
				SignalLevel = new MeterViewModel(),
				SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
				CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
				(LineViewModel = new CompensatedInputChannelLineVm(this)) as CompensatedInputChannelLineVm,
				(MicViewModel = new CompensatedInputChannelMicVm(this)) as CompensatedInputChannelMicVm
			});
			// Only ValueName changes matter, because the three gain properties below are computed
			// from ValueName on every read and store nothing that could raise its own
			// notification.
			MicLineSelect.PropertyChanged += (sender, e) => {
				if(e.PropertyName == nameof(MicLineSelect.ValueName)) {
					OnPropertyChanged(nameof(RealValVm));
					OnPropertyChanged(nameof(CurrentGain));
					OnPropertyChanged(nameof(CurrentGainLabel));
				}
			};
		}

		/// <summary>
		/// Returns MicViewModel when ValueName equals the Mic mode name and LineViewModel when it
		/// equals the Line mode name; any other value, such as an empty or unrecognised name, gives
		/// null.
		/// </summary>
		private IChannelGainVm GetSelectedChannelGain() {
			if(MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString())) {
				return MicViewModel;
			} else if(MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString())) {
				return LineViewModel;
			} else {
				// Callers turn this null into a null result through their null-conditional access.
				return null;
			}
		}

		/// <summary>
		/// Follows the selected path to its Gain, then to that gain's RealValueViewModel Value;
		/// null when neither mode is selected.
		/// </summary>
		public RealValueViewModel RealValVm {
			get {
				return GetSelectedChannelGain()?.Gain.RealValueViewModel.Value;
			}
		}

		/// <summary>
		/// The selectable gain of the current path, or null when the mode name matches neither Mic
		/// nor Line.
		/// </summary>
		public ISelectableRealValue CurrentGain {
			get {
				return GetSelectedChannelGain()?.Gain;
			}
		}
		/// <summary>
		/// The gain label of the current path; switching from Mic to Line changes which label
		/// object is returned.
		/// </summary>
		public ValueDisplayStringViewModel CurrentGainLabel {
			get {
				return GetSelectedChannelGain()?.GainLabel;
			}
		}
	}
}
