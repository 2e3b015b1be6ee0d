using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.AccessControl;
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.FrontPanel.Broadcast.AssignerConfig;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;
using PRIRORA.RalneRen.ScreenSaver;
using PRIRORA.StatusStrip.Data;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace BroadcastChannelView
{
	/// <summary>
	/// Main Channel View window
	/// </summary>
	public partial class ChannelViewMainWindow : ApplicationViewMainWindow, IPopoutWindowParent
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MainWindow", System.Diagnostics.SourceLevels.Warning);
		protected readonly HibernationInputMonitor hibernationInputMonitor;		// handles monitoring the input for Hibernation
		protected readonly TileScreenSaverMonitor tileScreenSaverMonitor;		// handles monitoring the input for the tile screen saver
		/// <summary>
		/// Gets the counter responsible for counting the period of inactivity on the surface
		/// </summary>
		public static InputInactivityCounter InputInactivityCounter
		{
			get;
		} = new InputInactivityCounter();
		/// <summary>
		/// Both input monitors report against this source; it is static, so every window of this
		/// class uses the same one.
		/// </summary>
		private static HibernationSource s_inputSource = HibernationSource.UI;
		#region Hibernation and Tile Screen Saver
		/// <summary>
		/// Construct the window and its components
		/// </summary>
		/// <param name="config">Args to auto-construct.</param>
		public ChannelViewMainWindow(string config, string identity) : base("BroadcastChannelView" + config, identity)
		{
			InitializeComponent();
			AttachEventHandlers();
			InitialiseScreen(config);
			// Only the "1" configuration creates the hibernation and screen saver monitors; for
			// any other value both fields stay null. Both monitors share the one static inactivity
			// counter.
			if (config == "1")
			{
				if (Options.Options.SupportsSurfaceHibernation)
				{
					hibernationInputMonitor = new HibernationInputMonitor(InputInactivityCounter, s_inputSource);
				}
				if (Options.Options.SupportsTileScreenSaver)
				{
					tileScreenSaverMonitor = new TileScreenSaverMonitor(InputInactivityCounter, s_inputSource);
				}
			}
		}
		/// <summary>
		/// Gets the function to reset Hibernation
		/// </summary>
		/// <returns>The function to reset Hibernation</returns>
		protected override Action GetHibernationResetInactivityFunction()
		{
			// The counter is initialised once with the type and has no setter, so the null branch
			// is not reached by the shown code.
			return (InputInactivityCounter != null) ? new Action(InputInactivityCounter.ResetInactivityCount) : null;
		}
		#endregion 
		/// <summary>
		/// Sets the screen for the configuration and brings the window to the front on a console.
		/// </summary>
		private void InitialiseScreen(string config)
		{
			// Unknown configuration strings fall back to the full channel view, the same as "1";
			// only "2" picks the small view.
			switch (config)
			{
				case "1":
					ScreenID = ScreenID.Main;
					break;
				case "2":
					ScreenID = ScreenID.Small;
					break;
				default:
					ScreenID = ScreenID.Main;
					break;
			}
			#region Window focus
			if (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole)
			{
				WindowState = WindowState.Normal;
				// Setting Topmost on and then straight off raises the window to the front without
				// leaving it pinned above other windows.
				Topmost = true;
				Topmost = false;
			}
			#endregion
		}
		#region Popup window show/hide methods and events
		/// <summary>
		/// Picks which bay section the details panel shows (an InfoView source gets one section,
		/// anything else the channel view section), selects the channel, then shows the panel.
		/// </summary>
		private void ChannelStripView_ShowDetailsRequested(object sender, RoutedEventArgs e)
		{
			if (DataContext is ChannelViewDataRoot viewModel)
			{
				if (e.OriginalSource is InfoView)
				{
					viewModel.ChannelDetails.BaySectionSelector.SelectEyeconixSectionIntoBay();
				}
				else
				{
					viewModel.ChannelDetails.BaySectionSelector.SelectChannelViewSectionIntoBay();
				}
			}
			//Select this channel
			if (e.OriginalSource is FrameworkElement feSource)
			{
				if (feSource.DataContext is StripViewModel vmChannelStrip)
				{
					// Pressing only when the LED is not on, since a press on an already selected
					// channel would act on it again; a null LED state counts as not on and gets a
					// press.
					if (vmChannelStrip.Selected.BoolLedState != true)
					{
						vmChannelStrip.Selected.SendPress();
					}
				}
			}
			// The panel is shown even when the DataContext or the source is not of the expected
			// type.
			channelDetailsView.RequestShow();
		}
		#endregion
		protected sealed override void AttachEventHandlers()
		{
			base.AttachEventHandlers();
		}

		protected sealed override void OnParentAppSelectedForView(bool selectionState)
		{
			if (!selectionState)
			{
				// Raised only when the parent app is deselected; a selection raises nothing.
				DeselectedOrMoved?.Invoke(this, EventArgs.Empty);
			}
		}

		public Control DetailsView
		{
			get
			{
				return channelDetailsView;
			}
		}
		public event EventHandler DeselectedOrMoved;
	}

	/// <summary>
	/// View Loader.
	/// </summary> 
	class ChannelViewDataRoot : SkeletonRootViewModel, IMakesInitialAssignments
	{
		#region Child ViewModels
		/// <summary>
		/// Gets status strip our view model.
		/// </summary>
		private readonly StatusStripViewModel statusStrip;

		/// <summary>
		/// Gets strips view model
		/// </summary>
		private readonly StripsViewModel strips;

		/// <summary>
		/// Gets quick control labels view model
		/// </summary>
		private readonly QuickControlLabelsViewModel quickControlLabels;

		/// <summary>
		/// Gets follow detail view model
		/// </summary>
		private readonly LedSwitchAssignerControlViewModel followDetail;

		/// <summary>
		/// Gets the channel details view model
		/// </summary>
		private readonly ChannelDetailsViewModel channelDetails;
		#endregion

		#region constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public ChannelViewDataRoot(ScreenViewMenuRootItem rootItem) : base(rootItem)
		{
			// Read before the children are built because the strips view model takes the mode in
			// its constructor.
			int stripsDisplayMode = GetStripsDisplayMode(rootItem);
			// The two redundancy icon view models are built first so the status strip can take
			// them for its T1 and T2 icons. The channel details view model uses the
			// QuickControlLabels property, so it must follow the line that sets
			// quickControlLabels.
			AddChildren(
				new RedundancyIconsViewModel(RedundancyRank.Main).Show(out var masterRedundancyIcons),
				new RedundancyIconsViewModel(RedundancyRank.Backup).Show(out var slaveRedundancyIcons),
				( statusStrip = new StatusStripViewModel() {
					RedundancyIconsT1 = masterRedundancyIcons,
					RedundancyIconsT2 = slaveRedundancyIcons
				} ).Show(out var shownStatusStrip),
				( strips = new StripsViewModel( true, stripsDisplayMode ) ).Show(out var shownStrips),
				( quickControlLabels = new QuickControlLabelsViewModel() ).Show(out var shownQuickControlLabels),
				( followDetail = new LedSwitchAssignerControlViewModel() ).Show(out var shownFollowDetail),
				(channelDetails = new ChannelDetailsViewModel(QuickControlLabels)).Show(out var shownChannelDetails),
				AccessControlClient.TheInstance);
		}
		#endregion
		#region viewmodel properties
		/// <summary>
		/// Gets the status strip view model
		/// </summary>
		public StatusStripViewModel StatusStrip
		{
			get { return statusStrip; }
		}

		/// <summary>
		/// Gets strips view model
		/// </summary>
		public StripsViewModel Strips
		{
			get { return strips; }
		}

		/// <summary>
		/// Gets quick control labels view model
		/// </summary>
		public QuickControlLabelsViewModel QuickControlLabels
		{
			get { return quickControlLabels; }
		}

		/// <summary>
		/// Gets follow detail view model
		/// </summary>
		public LedSwitchAssignerControlViewModel FollowDetail
		{
			get { return followDetail; }
		}

		/// <summary>
		/// Gets the channel details view model
		/// </summary>
		public ChannelDetailsViewModel ChannelDetails
		{
			get { return channelDetails; }
		}
		#endregion

		public override void Load()
		{
	        base.Load();

			using ( var scopedAssigner = new AssignerScope() { Regularity = AssignerRegularity.Continuous } )
			{
				// Children load inside one Continuous-scoped assigner, and the follow detail button
				// is built before the scope is disposed, so both share that scope.
				LoadAllScopedChildren(scopedAssigner);

				scopedAssigner.BuildAssignerControls( new Dictionary<IBuildsAssignerControl, string>() {
					{ FollowDetail, "FollowDetailButton" }
				});
			}
		}

		public void MakeInitialAssignments()
		{
			// Each call pairs one control group with one function group; the root groups go first,
			// then the status bar, meters, ordinal, popout automation and user button groups.
			Singleton<GroupManager>.Instance.Assign(
				controlGroupId: ApplicationViewControllerGroups.RootControlGroupId,
				functionGroupId: ApplicationViewControllerGroups.RootFunctionGroupId);
			Singleton<GroupManager>.Instance.Assign(
				controlGroupId: ChannelViewStaticGroups.RootControlGroupId,
				functionGroupId: ChannelViewStaticGroups.RootFunctionGroupId);
			// The status bar pairs a Continuous-scoped control group with a Monitoring-scoped function
			// group, unlike the other fixed pairs, which have one regularity on both sides.
			Singleton<GroupManager>.Instance.Assign(
				controlGroupId: new ControlGroupId(
					name: "StatusBarControls",
					regularity: AssignerRegularity.Continuous,
					regular: 0,
					index: 0),
				functionGroupId: new FunctionGroupId(
					name: "StatusBarFunctions",
					regularity: AssignerRegularity.Monitoring,
					regular: 0,
					index: 0));
			Singleton<GroupManager>.Instance.Assign(
				controlGroupId: new ControlGroupId(
					name: "SummaryMeterDisplayControls",
					regularity: AssignerRegularity.MasterFaderPath,
					regular: 0,
					index: 0),
				functionGroupId: new FunctionGroupId(
					name: "SummaryMeterDisplayFunctions",
					regularity: AssignerRegularity.MasterFaderPath,
					regular: 0,
					index: 0));

			AssignOrdinalGroups();
			Singleton<GroupManager>.Instance.Assign(	// Popout Automation
				controlGroupId: DynamicAutomationGroups.PopoutControlGroupId,
				functionGroupId: DynamicAutomationGroups.PopoutFunctionGroupId);

			Singleton<GroupManager>.Instance.Assign(
				controlGroupId: new ControlGroupId(
					name: "ChannelViewUserButtonsControls",
					regularity: AssignerRegularity.Continuous,
					regular: 0,
					index: 0),
				functionGroupId: new FunctionGroupId(
					name: "ChannelViewUserButtonsFunctions",
					regularity: AssignerRegularity.Continuous,
					regular: 0,
					index: 0));
		}

		private void AssignOrdinalGroups()
		{
			// Monitor mode ordinals run from 1 to 4 inclusive, so four pairs are assigned.
			const int MAX_NUMBER_OF_MONITOR_MODES = 4;
			for (int monitorModeOrdinal = 1; monitorModeOrdinal <= MAX_NUMBER_OF_MONITOR_MODES; ++monitorModeOrdinal)
			{
				Singleton<GroupManager>.Instance.Assign(
					controlGroupId: new ControlGroupId(
						name: "StudioMonitorControls",
						regularity: AssignerRegularity.MonitorControllerEvent,
						regular: monitorModeOrdinal,
						index: 0),
					functionGroupId: new FunctionGroupId(
						name: "StudioMonitorFunctions",
						regularity: AssignerRegularity.MonitorControllerEvent,
						regular: monitorModeOrdinal,
						index: 0));
			}

			// One pair per DAW plugin instance, each keyed by the instance number as its ordinal.
			foreach (int channelPluginInstance in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
			{
				Singleton<GroupManager>.Instance.Assign(
					controlGroupId: new ControlGroupId(
						name: "DawPopoutControls",
						regularity: AssignerRegularity.Daw,
						regular: channelPluginInstance,
						index: 0),
					functionGroupId: new FunctionGroupId(
						name: "DawPopoutFunctions",
						regularity: AssignerRegularity.Daw,
						regular: channelPluginInstance,
						index: 0));
			}
		}

		private int GetStripsDisplayMode(ScreenViewMenuRootItem rootItem)
		{
			// Any other root item fails the assertion; if it goes on, it gets mode 1.
			PriroraAssert.Assert(rootItem == ScreenViewMenuRootItem.ChannelView || rootItem == ScreenViewMenuRootItem.ChannelView2);

			// ChannelView2 gives mode 2 and everything else mode 1, the same 1 and 2
			// used as the window configurations.
			return rootItem == ScreenViewMenuRootItem.ChannelView2 ? 2 : 1;
		}
	}
}
