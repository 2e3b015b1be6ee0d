/*
 * Builds the UI model for a signal detector effect: a bypass switch, a threshold value and marker,
 * a meter, a presence LED and an optional threshold label. The constructor gives the threshold and
 * the marker one shared meter-scale law, so both map values the same way. LoadInScope then
 * registers every control with an assigner scope by name.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.MeterSlotsLib;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.Effects.ViewModels.Tools
{
	public class SignalDetectorViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		public SignalDetectorViewModel( bool makeLabelViewModels = false )
		{
			AddChildren( this.Bypass = new LedSwitchAssignerControlViewModel(),
				this.Threshold = new SelectableRealAssignerControlData(),
				this.ThresholdMarker = new RealAssignerControlViewModel(),
				this.Meter = new MeterViewModel(),
				this.SignalIsPresentLed = new LedAssignerControlViewModel() );
			// ThresholdLabel stays null unless the caller asks for it, and LoadInScope checks for
			// that.
			if ( makeLabelViewModels )
			{
				AddChildren( this.ThresholdLabel = new LabelDisplayViewModel() );
			}

			// MeterScale is read only once, here, so the law keeps the display type that applied
			// at construction even if the option changes later.
			ILaw law = new MeterScaleLaw( this.MeterScale, 0, 10 );
			this.Threshold.RealValueViewModel.SetPreferredLaw( law );
			this.ThresholdMarker.SetPreferredLaw( law );
		}

		public EffectsRackType EffectType => EffectsRackType.SignalDetector;
		
		public MeterDisplayType MeterScale => Options.Options.IsBroadcastFamily ? MeterDisplayType.STSignalPresentation : MeterDisplayType.UniversalGainReduction;

		public LedSwitchAssignerControlViewModel Bypass { get; }
		public SelectableRealAssignerControlData Threshold { get; }
		public RealAssignerControlViewModel ThresholdMarker { get; }
		public MeterViewModel Meter { get; }
		public LedAssignerControlViewModel SignalIsPresentLed { get; }
		public LabelDisplayViewModel ThresholdLabel { get; }

		public void LoadInScope( AssignerScope assignerScope )
		{
			assignerScope.BuildAssignerControls( new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>()
			{
				{ this.Threshold, "Threshold" },
				{ this.Bypass, "Bypass" },
				{ this.Meter, "Meter" },
				{ this.ThresholdMarker, "ThresholdMarker" },
				{ this.SignalIsPresentLed, "SignalIsPresentLed" }
			} );
			// The label is registered on its own because a null key would make the dictionary
			// above throw.
			if ( ThresholdLabel != null )
				assignerScope.BuildAssignerControl( this.ThresholdLabel, "ThresholdLabel" );
		}
	}
}
