/*
 * Registers the channel view's assigner groups by running a series of group builders in a fixed
 * order, then makes the initial group selections once every builder has run.
 */
using PRIRORA.AccessControl.AssignerConfig;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.FrontPanel.Broadcast.AssignerConfig;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.FrontPanel.Shared.AssignerConfig;
using PRIRORA.MainMenuButton.AssignerConfig;
using PRIRORA.StatusStrip.AssignerConfig;

namespace BroadcastChannelView
{
	static class ChannelViewGroups
	{
		/// <summary>
		/// Each builder is created, used once for BuildGroups and then dropped.
		/// </summary>
		public static void ListDomain()
		{
			new ScreenStripFunctionPanelLabelAdaptors().BuildGroups();
			new GlobalBayGroups(1, 0).BuildGroups();
			new MainMenuScreenViewGroups().BuildGroups();
			new ApplicationViewControllerGroups().BuildGroups();
			new ChannelViewStaticGroups().BuildGroups();
			new StudioMonitorGroups().BuildGroups();
            new BroadcastStatusStripGroups().BuildGroups();
			// DAW control groups are built only when the HasDawControl option is set; otherwise
			// none are added.
			if (Options.Options.HasDawControl) { new DawControlGroups().BuildGroups(); }
			new DynamicAutomationGroups().BuildGroups();
			new MetersDisplayGroups().BuildGroups();
			new AccessControlClientGroup().BuildGroups();
			new ChannelViewPopoutUserKeysGroup().BuildGroups();
			// Selections are made after all the builds, so they cover every group built above; two
			// selection collections are set up in turn.
			GroupSelectionFunction.MakeInitialSelections();
			PRIRORA.AssignerGroups.GenericFunction.GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
		}
	}
}
