/*
 * Fader panel view model. It registers its Selected switch as FaderSelected and creates the gain
 * control, the value labels, the mute display, the VCA group list and the mute, zero dB, AFL and
 * PFL switches. LoadInScope binds all of these except Selected under the FaderPanel. prefix.
 * Unlike the bus panels, it has no bus list and does not call LoadAllScopedChildren.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class FaderPanelViewModel : SelectablePanelViewModel, ILoadsInAssignerScope
	{
		public FaderPanelViewModel ()
		{
			// Selected is left out of the LoadInScope dictionary and is reached only through
			// SelectableViewControls under the FaderSelected key.
			SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
								{
									{"FaderSelected", Selected = new LedSwitchAssignerControlViewModel()}
								};
			LockDisabled =					new LedSwitchAssignerControlViewModel();
			FaderGain =						new SelectableRealAssignerControlData (true);
			FaderGainValue =				new LabelDisplayViewModel();
			Fader2GainValue =				new LabelDisplayViewModel();
			ExtraParamValue =				new LabelDisplayViewModel();
			FaderGainMuteDisplay =			new LedAssignerControlViewModel();
			VcaGroups =						new IntListViewModel();
			Mute =							new LedSwitchAssignerControlViewModel();
			ZerodB =						new LedSwitchAssignerControlViewModel();
			PathAfl =						new LedSwitchAssignerControlViewModel();
			PathPfl =						new LedSwitchAssignerControlViewModel();
		}

		#region Public Properties

		public LedSwitchAssignerControlViewModel Selected { get; private set; }
		public LedSwitchAssignerControlViewModel LockDisabled { get; private set; }
		public SelectableRealAssignerControlData FaderGain { get; private set; }
		public LabelDisplayViewModel FaderGainValue { get; private set; }
		public LabelDisplayViewModel Fader2GainValue { get; private set; }
		public LabelDisplayViewModel ExtraParamValue { get; private set; }
		public LedAssignerControlViewModel FaderGainMuteDisplay { get; private set; }
		public IntListViewModel VcaGroups { get; private set; }
		public LedSwitchAssignerControlViewModel Mute { get; private set; }
		public LedSwitchAssignerControlViewModel ZerodB { get; private set; }
		public LedSwitchAssignerControlViewModel PathAfl { get; private set; }
		public LedSwitchAssignerControlViewModel PathPfl { get; private set; }

		#endregion

		#region Public methods

		public void LoadInScope (AssignerScope assignerScope)
		{
			// Each control is paired with the name it is built under: ZerodB is bound as
			// FaderToZero, and PathAfl and PathPfl as AFL and PFL. The dictionary initializer
			// calls Add, so listing a control twice would throw ArgumentException before anything
			// is built.
			assignerScope.Extend("FaderPanel.").BuildAssignerControls (new Dictionary<IBuildsAssignerControl, string> {
				{LockDisabled, "LockDisabled" },
				{FaderGain, "Gain"},
				{FaderGainValue, "GainValue"},
				{Fader2GainValue, "Gain2Value"},
				{ExtraParamValue, "ExtraParamValue"},
				{FaderGainMuteDisplay, "GainMuteDisplay"},
				{VcaGroups, "VcaGroups"},
				{Mute, "Mute"},
				{ZerodB, "FaderToZero"},
				{PathAfl, "AFL"},
				{PathPfl, "PFL"},
			});
		}
		#endregion
	}
}
