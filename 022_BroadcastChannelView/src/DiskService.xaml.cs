/*
 * Provides the WPF window and view model for a broadcast channel view, plus a helper that builds
 * the assigner groups for it. DiskService takes a caption set that picks its screen ID, and only
 * the "1" window starts the hibernation and tile screen saver monitors, which share one static
 * inactivity counter. When a strip's details button is clicked, the window chooses a bay section,
 * presses the strip's Selected control if it is not already lit, and shows the details view.
 * ViewInfo builds the child view models, builds the follow-detail assigner control inside a
 * Regular1 scope, and pairs control groups with function groups through the GroupManager
 * singleton. TreeNodeSerializer runs the group builders and then makes the initial group
 * selections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.RalneRen;
using PRIRORA.ChannelView.Controls.Broadcast.ChannelDetails;
using PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.ModalDialog.MeteringMasteringReference;
using PRIRORA.NetworkConnectionManager;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.TempestUtils;
using PRIRORA.TempestUtils.VirtualKeyboard;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;
using PRIRORA.RalneRen.ScreenSaver;
using Options;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Interfaces;
using PRIRORA.StatusStrip.Data;
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.WpfCustomControls;

namespace BroadcastChannelView
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class DiskService : ApplicationViewMainWindow, IPopoutWindowParent
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MainWindow", SourceLevels.Warning);

		/// <summary>
		/// Static, so every DiskService window shares one counter; both monitors and the reset
		/// delegate below read this same instance.
		/// </summary>
		public static InputInactivityCounter InputInactivityCounter { get; } = new InputInactivityCounter();

		/// <summary>
		/// Stays null unless this is the "1" window and the surface hibernation option is on.
		/// </summary>
		protected readonly HibernationInputMonitor hibernationMonitor;
		/// <summary>
		/// Passed to both monitors as the source of input; the code shown never reassigns it, so it
		/// stays Channel.
		/// </summary>
		private static HibernationSource s_inputSource = HibernationSource.Channel;
		protected readonly TileScreenSaverMonitor screenSaverMonitor;

		protected override Action GetHibernationResetInactivityFunction()
		{
			// Returns the shared counter's reset method, or a null delegate when no counter
			// exists.
			return InputInactivityCounter == null ? (Action)null : InputInactivityCounter.ResetInactivityCount;
		}

		/// <summary>
		/// The base name is "BroadcastChannelView" plus the caption set, so "2" gives
		/// "BroadcastChannelView2".
		/// </summary>
		public DiskService(string captionSet, string urlInitialized)
			: base("BroadcastChannelView" + captionSet, urlInitialized)
		{
			InitializeComponent();
			AttachEventHandlers();

			SetScreenID(captionSet);

			// Only the primary window creates monitors, so a popout does not add a second pair on
			// the shared counter.
			if (captionSet == "1")
			{
				if (Options.Options.SupportsSurfaceHibernation)
					hibernationMonitor = new HibernationInputMonitor(InputInactivityCounter, s_inputSource);

				if (Options.Options.SupportsTileScreenSaver)
					screenSaverMonitor = new TileScreenSaverMonitor(InputInactivityCounter, s_inputSource);
			}
		}

		private void SetScreenID(string captionSet)
		{
			// Only "2" maps to the popout screen; "1" and any other value, such as "3", fall back
			// to Broadcast.
			switch (captionSet)
			{
				case "1": ScreenID = ScreenID.Broadcast; break;
				case "2": ScreenID = ScreenID.BroadcastPopout1; break;
				default: ScreenID = ScreenID.Broadcast; break;
			}

			// Setting Topmost to true and then straight back to false brings the window to the
			// front without keeping it above other windows.
			if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
			{
				WindowState = WindowState.Normal;
				Topmost = true;
				Topmost = false;
			}
		}

		/// <summary>
		/// Event handler for the strip-view details button click event.
		/// </summary>
		private void ChannelStripView_ShowDetailsRequested(object sender, RoutedEventArgs e)
		{
			// If the DataContext is not a ViewInfo, the bay section choice is skipped, but strip
			// selection and showing the details still run.
			ViewInfo viewInfo = DataContext as ViewInfo;
			if (viewInfo != null)
			{
				// A click that starts in an InfoView selects the Eyeconix section; a click from
				// any other source selects the channel view section.
				if (e.OriginalSource is InfoView)
					viewInfo.ChannelDetails.BaySectionSelector.SelectEyeconixSectionIntoBay();
				else
					viewInfo.ChannelDetails.BaySectionSelector.SelectChannelViewSectionIntoBay();
			}

			FrameworkElement element = e.OriginalSource as FrameworkElement;
			if (element != null)
			{
				StripViewModel stripViewModel = element.DataContext as StripViewModel;
				// The press is sent only when the strip's LED is off, so a strip that is already
				// selected gets no second press.
				if (stripViewModel != null && !stripViewModel.Selected.BoolLedState)
					stripViewModel.Selected.SendPress();
			}

			// Runs in every case, even when no view model or strip was found.
			ChannelDetailsView.RequestShow();
		}

		protected sealed override void AttachEventHandlers()
		{
			base.AttachEventHandlers();
		}

		protected sealed override void OnParentAppSelectedForView(bool selectionState)
		{
			// Only a deselection raises the event; a selection does nothing here.
			if (!selectionState)
				DeselectedOrMoved?.Invoke(this, EventArgs.Empty);
		}

		#region IPopoutWindowParent implementation

		/// <summary>
		/// Implements i.PopoutWindowParent.
		/// Provides a sectional control for inclusion in the popout window.
		/// </summary>
		public System.Windows.Controls.Control DetailsView
		{
			// Gives the popout window the same details control that this window hosts.
			get { return this.ChannelDetailsView; }
		}

		/// <summary>
		/// Event to notify the popout window that it has become de-selected or moved.
		/// </summary>
		public event EventHandler DeselectedOrMoved;

		#endregion IPopoutWindowParent implementation
	}

	/// <summary>
	/// The root view model for the window. It owns the child view models, which are registered once
	/// with AddChildren.
	/// </summary>
	internal class ViewInfo : SkeletonRootViewModel, IMakesInitialAssignments
	{
		private readonly StatusStripViewModel statusStrip;
		private readonly StripsViewModel strips;
		private readonly QuickControlLabelsViewModel quickControlLabels;
		private readonly LedSwitchAssignerControlViewModel followDetailButton;
		private readonly ChannelDetailsViewModel channelDetails;

		public ViewInfo(ScreenViewMenuRootItem param)
			: base(param)
		{
			// Worked out first because the strips view model needs the bay number when it is
			// built.
			int bayId = GetBayID(param);
			AddChildren(
			  statusStrip = new StatusStripViewModel
				{
					RedundancyIconsT1 = new RedundancyIconsViewModel(RedundancyRank.Tier1),
					RedundancyIconsT2 = new RedundancyIconsViewModel(RedundancyRank.Tier2)
				},
				strips = new StripsViewModel(true, bayId),
				quickControlLabels = new QuickControlLabelsViewModel(),
				followDetailButton = new LedSwitchAssignerControlViewModel(),
				channelDetails = new ChannelDetailsViewModel(QuickControlLabels),
				PRIRORA.AccessControl.AccessControlClient.TheInstance
				);
		}

		public StatusStripViewModel StatusStrip { get { return statusStrip; } }
		public StripsViewModel Strips { get { return strips; } }
		public QuickControlLabelsViewModel QuickControlLabels { get { return quickControlLabels; } }
		public LedSwitchAssignerControlViewModel FollowDetail { get { return followDetailButton; } }
		public ChannelDetailsViewModel ChannelDetails { get { return channelDetails; } }

		public override void Load()
		{
			base.Load();
			// The scope is disposed after the children load and the follow-detail control is
			// built, so both happen under Regular1.
			using (var scope = new AssignerScope { Regularity = AssignerRegularity.Regular1 })
			{
				LoadAllScopedChildren(scope);
				// Builds the follow-detail assigner control, using "FollowDetailButton" as its
				// name.
				scope.BuildAssignerControls(
					new Dictionary<IBuildsAssignerControl, string>
						{
							{FollowDetail, "FollowDetailButton"}
						}
				);
			}
		}

		/// <summary>
		/// Each call pairs a control group with a function group on the GroupManager singleton.
		/// </summary>
		public void MakeInitialAssignments()
		{
			Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
				.Assign(PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootControlGroupId,
					PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups.RootFunctionGroupId);
			Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
                .Assign(PRIRORA.FrontPanel.Broadcast.AssignerConfig.ChannelViewStaticGroups.RootControlGroupId,
                        PRIRORA.FrontPanel.Broadcast.AssignerConfig.ChannelViewStaticGroups.RootFunctionGroupId);
			// Status bar controls use Regular1, but their functions use Regular2.
			Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
				.Assign(new ControlGroupId("StatusBarControls", AssignerRegularity.Regular1, 0, 0),
						new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Regular2, 0, 0)
				);
			Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
				.Assign(new ControlGroupId("SummaryMeterDisplayControls"),
						new FunctionGroupId("SummaryMeterDisplayFunctions")
				);
			AssignChannelViewGroups();
			Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
				.Assign(PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.DynamicAutomationGroups.PopoutControlGroupId, PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.DynamicAutomationGroups.PopoutFunctionGroupId);
			Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
				.Assign(new ControlGroupId("ChannelViewUserButtonsControls"),
						new FunctionGroupId("ChannelViewUserButtonsFunctions")
				);
		}

		private void AssignChannelViewGroups()
		{
			// Assigns four studio monitor pairs, with IDs 1 through 4, each using
			// UniqueSwitchables regularity.
			for (int id = 1; id <= 4; ++id)
			{
				Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
					.Assign(new ControlGroupId("StudioMonitorControls", AssignerRegularity.UniqueSwitchables, id, 0),
							new FunctionGroupId("StudioMonitorFunctions", AssignerRegularity.UniqueSwitchables, id, 0)
					);
			}

			// Make assignments to the regular 0, 1 and 2.
			foreach (int consoleId in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Regular012))
			{
				// Each console ID yields its own DAW popout pair, tagged with that ID.
				Singleton<PRIRORA.AssignerGroups.GroupManager>.Instance
					.Assign(
					new ControlGroupId("DawPopoutControls", AssignerRegularity.Regular012, consoleId, 0),
					new FunctionGroupId("DawPopoutFunctions", AssignerRegularity.Regular012, consoleId, 0));
			}
		}

		private int GetBayID(ScreenViewMenuRootItem param)
		{
			// Only the channel and popout roots are expected here.
			PriroraAssert.Assert(param == ScreenViewMenuRootItem.BroadcastChannel || param == ScreenViewMenuRootItem.BroadcastPopout);

			// A popout maps to bay 2. Anything else, including a value that gets past the assert,
			// maps to bay 1.
			if (param == ScreenViewMenuRootItem.BroadcastPopout)
				return 2;
			else
				return 1;
		}
	}
	/// <summary>
	/// Builds each assigner group definition that the assignments above refer to, and then makes
	/// the initial selections.
	/// </summary>
	internal static class TreeNodeSerializer
	{
		public static void UncheckDockingPane()
		{
			new PRIRORA.FrontPanel.Shared.AssignerConfig.
				ScreenStripFunctionPanelLabelAdaptors().BuildGroups();
			new PRIRORA.FrontPanel.Shared.AssignerConfig.
				GlobalBayGroups(1, 0).BuildGroups();
			new PRIRORA.MainMenuButton.AssignerConfig.
				MainMenuScreenViewGroups().BuildGroups();
			new PRIRORA.ApplicationViewController.AssignerConfig.ApplicationViewControllerGroups().BuildGroups();
			new PRIRORA.FrontPanel.Broadcast.AssignerConfig.ChannelViewStaticGroups().BuildGroups();
			new PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.StudioMonitorGroups().BuildGroups();
			new PRIRORA.StatusStrip.AssignerConfig.BroadcastStatusStripGroups().BuildGroups();
			// DAW control groups are built only when the DAW control option is on.
			if(Options.Options.HasDawControl)
				new PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.DawControlGroups().BuildGroups();
			new PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.DynamicAutomationGroups().BuildGroups();
			
			new PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders.MetersDisplayGroups().BuildGroups();
			new PRIRORA.AccessControl.AssignerConfig.AccessControlClientGroup().BuildGroups();

			new PRIRORA.FrontPanel.Shared.ChannelViewPopoutUserKeysGroup().BuildGroups();

			// Runs after every group builder above, so the selections can see all of the built
			// groups.
			PRIRORA.AssignerGroups.GroupSelectionFunction.MakeInitialSelections();
			PRIRORA.AssignerGroups.GenericFunction.GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
		}
	}
}
