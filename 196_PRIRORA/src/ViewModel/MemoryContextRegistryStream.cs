/*
 * Assembles the Console Functions drop-down tree from fixed soft-key functions and
 * option-dependent branches. It also keeps a Fire Scene branch of cue banks, rebuilt from cue
 * navigator events. DetachAspect builds a fresh root on each call and reads captionList. That
 * field stays null until BatchBuildSolution has run, so Fire Scene appears only in trees built
 * after a cue list arrived. ClearStream starts path-label monitoring for talkback groups, which
 * the Talkback Groups branch reads for its item titles. The Surface Lock, Save and Clear Query
 * items come from three FunctionId fields.
 */
using PRIRORA.UIFramework;
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.RalneRen.Platform;
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using PRIRORA.Severity;

namespace ViewModel
{
	/// <summary>
	/// Represents a drop-down menu subtree for the Cue Navigator Fire Scene menu.
	/// This subtree generally references one or more Cue Cart presets. Subtrees
	/// are split off at milestones of category.
	/// </summary>
	internal class MemoryContextRegistryStream : DriveLayoutRegistryStream
	{
		/// <summary>
		/// Bank size for the Fire Scene submenus. Each bank covers this many cues, e.g. cues 1-12,
		/// 13-24.
		/// </summary>
		public const int category = 12; // this needs to be consistent with the cue cart cell count

		#region Field & Property Instances

		///<summary>The Menu List Section for the Cue Navigator Fire Scene menu.</summary>
		private PRIRORA.UIFramework.MenuListNode captionList;

		/// <summary>
		/// Taken by BatchBuildSolution while it replaces and fills captionList.
		/// </summary>
		private readonly object queryEnabled = new object();

		/// <summary>
		/// The Surface Lock function identifier
		/// </summary>
		private readonly FunctionId windowCollection = new FunctionId("SurfaceLockSwitch", AssignerRegularity.BinarySwitch, 0, 0);

		/// <summary>
		/// The Save function identifier
		/// </summary>
		private readonly FunctionId lockAvailable = new FunctionId("ShowfileSaveSwitch", AssignerRegularity.TrueDynamicSwitch, 0, 0);
		/// <summary>
		/// The Clear Query function identifier
		/// </summary>

		private readonly FunctionId windowID = new FunctionId("QueryManager.ClearQuery", AssignerRegularity.BinarySwitch, 0, 0);

		#endregion Field & Property Instances

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MemoryContextRegistryStream"/> class.
		/// </summary>
		public MemoryContextRegistryStream() : base()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Starts monitoring the talkback group path labels.
		/// </summary>
		public void ClearStream()
		{
			// Monitoring starts only when the option is on, matching the Talkback Groups branch
			// that DetachAspect adds under the same option.
			if (Options.Options.HasTalkbackGroups)
			{
				PathLabelsMonitor.MonitorRegularities(
					new AssignerRegularity[] { AssignerRegularity.TalkbackGroup }
				);
			}
		}

        /// <summary>
        /// Builds the console functions menu list
        /// </summary>
        /// <returns>the top menu node of the console functions list</returns>
		internal MenuListNode DetachAspect()
        {
			// Each call builds a new tree. Except for captionList, no node is kept between calls.
			var root = HideVector("Console Functions");

			var soltyanaNode = HideVector("Solo Setup");
			// The same functions are told apart by regularity and regular. AdditiveSolo with
			// TrueMomentarySwitch is AFL and with TrueMomentarySwitchAdditivePfl is PFL, and
			// regular 1 or 2 picks the group.
			soltyanaNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("SIP", "SoloInPlaceEnable", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			soltyanaNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive AFL 1", "AdditiveSolo", AssignerRegularity.TrueMomentarySwitch, 1, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			soltyanaNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive PFL 1", "AdditiveSolo", AssignerRegularity.TrueMomentarySwitchAdditivePfl, 1, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			soltyanaNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive AFL 2", "AdditiveSolo", AssignerRegularity.TrueMomentarySwitch, 2, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			soltyanaNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Additive PFL 2", "AdditiveSolo", AssignerRegularity.TrueMomentarySwitchAdditivePfl, 2, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			soltyanaNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Backstop PFL Enable", "BackstopPflEnable", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			soltyanaNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Tile PFL Switch Disable", "DisableTilePflSwitch", AssignerRegularity.BinarySwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			root.AddChild(soltyanaNode);

			var layoutNode = HideVector("Tile Setup");
			layoutNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Screen Follow Select", "ScreenFollowSelectMode", AssignerRegularity.BinarySwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			layoutNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Link Channel Control Tile", "FocusLockMode", AssignerRegularity.BinarySwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			layoutNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Query To Focus Fader", "ShowQueryOnFocusFader", AssignerRegularity.BinarySwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			root.AddChild(layoutNode);

			// Channel View Options is added only when the option reports a KVM card, so its
			// position in the root varies with that option.
			if (Options.Options.HasKvmCard)
            {
				var workstationNode = HideVector("Channel View Options");
				workstationNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Anchor Channel View", "AnchorChannelViewFunction", AssignerRegularity.BinarySwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
				root.AddChild(workstationNode);
			}

			var optionsNode = HideVector("Follow Setup");
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Follow Mode On/Off", "SwitchFollowingActive", AssignerRegularity.BinarySwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			root.AddChild(optionsNode);

			var menuItems = HideVector("External Screen");
			// Live-family consoles use the shorter function names, e.g. "SelectOverview" instead
			// of "SelectOverviewScreen". The labels stay the same.
			menuItems.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Overview", Options.Options.IsLiveFamily? "SelectOverview": "SelectOverviewScreen", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			menuItems.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Automation", Options.Options.IsLiveFamily ? "SelectAutomation" : "SelectAutomationScreen", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			menuItems.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Effects", Options.Options.IsLiveFamily ? "SelectEffects" : "SelectEffectsScreen", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			menuItems.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Setup", Options.Options.IsLiveFamily ? "SelectSetup" : "SelectSetupScreen", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			root.AddChild(menuItems);

			// Branch from a static builder on another class, placed before Surface Lock.
			root.AddChild(ControlDesignerRegistryStream.UpdatePath());
			root.AddChild(UpdateTreeNode());

			var itemNodes1 = HideVector("Effects");
			var timestampNode = HideVector("Tempo Link");
			// Both bounds are inclusive, one item per effect rack, e.g. a range of 1 to 4 gives
			// "Rack 1 Tap Tempo" to "Rack 4 Tap Tempo".
			for (int rackIndex = AssignerRegularityHelper.Min(AssignerRegularity.EffectRacks); rackIndex <= AssignerRegularityHelper.Max(AssignerRegularity.EffectRacks); rackIndex++)
			{
				timestampNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Rack " + rackIndex.ToString() + " Tap Tempo", "TapTempoFunction.TempoDelay", AssignerRegularity.EffectRacks, rackIndex, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			}

			itemNodes1.AddChild(timestampNode);

			if (Options.Options.HasLoudnessMeters)
			{
				var loudnessMeters = HideVector("Loudness Meters");
				// Each pair carries a display name and a function name. These items also pass
				// "Loudness Meters" as an extra argument, which the other items here omit.
				foreach (var item in new PaneStreamRegistryStream<string, string>[]
				        {
							new PaneStreamRegistryStream<string, string>("Global Start", "LoudnessMeterGlobalStart"),
					        new PaneStreamRegistryStream<string, string>("Global Stop", "LoudnessMeterGlobalStop"),
					        new PaneStreamRegistryStream<string, string>("Global Reset", "LoudnessMeterGlobalReset.PressHold" )
				        })
				{
					loudnessMeters.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(item.DisplayName, item.FnName, AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false, "Loudness Meters")));
				}

				itemNodes1.AddChild(loudnessMeters);
			}
			root.AddChild(itemNodes1);


			var automationMenu = HideVector("Automation");
			root.AddChild(automationMenu);

			// The Fire Scene node is null until the first cue list event. The same node object is
			// attached to every root built until the next event replaces it.
			if (captionList != null)
			{
				automationMenu.AddChild(captionList);
			}
			// These items are added whether or not Fire Scene exists, so Automation is never
			// empty.
			automationMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Up", "Cue Navigator Up", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			automationMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Down", "Cue Navigator Down", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			automationMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Go", "Cue Navigator Fire", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			automationMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("New", "Cue Navigator New", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			automationMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Store", "Cue Navigator Store", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			automationMenu.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Undo", "Cue Navigator Undo Fire", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));


			var showItems1 = HideVector("Showfile");
			root.AddChild(showItems1);
			// Save comes from the lockAvailable identifier, Save As from a literal name.
			showItems1.AddChild(ToggleClient());
			showItems1.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save As", "ShowfileSaveAs", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));

			if (Options.Options.HasChannelNameOptionSetting)
			{
				var channelNameOptionMenu = HideVector("Channel Name");
				root.AddChild(channelNameOptionMenu);

				foreach (var kind in ChannelNameOptionHelper.PriorityOrder)
				{
					// The ContextMenu kind is skipped. Every other kind in priority order gets a
					// binary switch, with its description as the last argument.
					if (kind == ChannelNameOption.ContextMenu) continue;
					channelNameOptionMenu.AddChild(new FunctionMenuListNode(
						new SoftKeyFunctionMenuItem(
							ChannelNameOptionHelper.GetSoftKeyFunctionMenuItemName(kind),
							ChannelNameOptionHelper.GetSettingFunctionName(kind),
							AssignerRegularity.BinarySwitch, 0, 0,
							AssignerFunctionLocation.EncoderContextMenu,
							false,
							null,
							kind.ToDescription())));
				}
			}


			// Both mute-safe items sit directly under the root, not in a submenu.
			if (Options.Options.HasMuteSafe)
			{
				root.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Auto Mute Safe", "AutoMuteSafe", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));

				root.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Temporary Auto Mute Safe", "TempAutoMuteSafe", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false)));
			}

			// Clear Query sits at root level after the option-dependent entries above it.
			root.AddChild(CloseDockingPane());

			if (Options.Options.HasSignalSwitchers)
			{
				root.AddChild( MethodDictionaryRegistryStream.DeployForm() );
			}
			// One branch serves both redundancy options, and it is added only once even when both
			// are set.
			if (Options.Options.SupportsRedundantDsp || Options.Options.SupportsBackupAudioServer)
			{
				root.AddChild( OptionsListRegistryStream.DeployForm());
			}

			// Talkback Patch Matrix Groups
			if (Options.Options.HasTalkbackGroups)
			{
				var talkbackGroupsNode = HideVector("Talkback Groups");

				foreach (int talkbackIndex in AssignerRegularityHelper.AllRegulars(AssignerRegularity.TalkbackGroup))
				{
					// When the monitor has no label for the group, the title falls back to its
					// index, e.g. "Group 3". Labels that arrive later show only in trees built
					// afterwards.
					var title = PathLabelsMonitor.GetPathLabel(AssignerRegularity.TalkbackGroup, talkbackIndex)
					        ?? $"Group {talkbackIndex}";

					// Unlike most items here, this one passes true, the title, and "TB IN" as the
					// last argument.
					talkbackGroupsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(title + " IN", "Momentary.TalkbackGroupIn", AssignerRegularity.TalkbackGroup, talkbackIndex, 0, AssignerFunctionLocation.EncoderContextMenu, true, title, null, "TB IN")));
				}

				root.AddChild(talkbackGroupsNode);
			}

			if (Options.Options.HasAutomationRecallProtectMode)
			{
				root.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel View Edit Safe Mode", "AutomationRecallProtectMode", AssignerRegularity.BinarySwitch, 0, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false)));
			}

			// The caller owns the returned tree, and the next call builds a separate one.
			return root;
		}

        ///<summary>Constructs the Surface Lock menu item.</summary>
        private MenuListNode UpdateTreeNode()
        {
			// Name, regularity, regular and index all come from the windowCollection identifier,
			// so changing that field changes the item.
			return new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Surface Lock", this.windowCollection.Name, this.windowCollection.Regularity, this.windowCollection.Regular, this.windowCollection.Index, AssignerFunctionLocation.TrinityKvmTileMenu, false));
		}

        ///<summary>Constructs the Clear Query menu item.</summary>
        private MenuListNode CloseDockingPane()
        {
			// Built from the windowID identifier in the same way as Surface Lock.
			return new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Clear Query", this.windowID.Name, this.windowID.Regularity, this.windowID.Regular, this.windowID.Index, AssignerFunctionLocation.TrinityKvmTileMenu, false));
		}

        /// <summary>
        /// Constructs the Save menu item.
        /// </summary>
        private MenuListNode ToggleClient()
        {
			// Built from the lockAvailable identifier, which uses TrueDynamicSwitch rather than
			// BinarySwitch.
			return new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Save", this.lockAvailable.Name, this.lockAvailable.Regularity, this.lockAvailable.Regular, this.lockAvailable.Index, AssignerFunctionLocation.TrinityKvmTileMenu, false));
		}

        /// <summary>
        /// Creates the Cue Navigator fire scene menu.
        /// </summary>
        /// <remarks>
        /// The captions are broken down into banks of #category.
        /// </remarks>
        /// <param name="valuesDisposed">The <see cref="PRIRORA.NetworkTypes.CueNavigatorValueEventArgs"/> instance containing the event data.</param>
        public void BatchBuildSolution(PRIRORA.NetworkTypes.CueNavigatorValueEventArgs valuesDisposed)
		{
			lock (queryEnabled)
			{
				// A new node replaces the old one, so earlier banks are dropped. Roots built
				// before this call keep the old node. An empty cue list leaves Fire Scene with no
				// banks.
				this.captionList = HideVector("Fire Scene");


				// Steps one bank at a time. For 30 cues, i takes the values 0, 12 and 24, giving
				// three banks.
				for (int i = 0; i < valuesDisposed.CueList.Count; i += category)
				{
					int last = i + category;
					int begin = i + 1;
					// end is capped at the list count. For the bank at i=24 with 30 cues, last is
					// 36 but end is 30.
					int end = valuesDisposed.CueList.Count > last ? last : valuesDisposed.CueList.Count;
					// The title uses last, not end, so a partial final bank is still titled with
					// its full range, e.g. "25-36" holding cues 25 to 30.
					var childNode2 = HideVector(begin.ToString() + "-" + last.ToString());
					for (int j = begin; j <= end; j++)
					{
						// j counts cues from 1 for display, so j-1 is the list index.
						string tooltip = valuesDisposed.CueList[j - 1].SceneName; // 0-based index
						string title = j.ToString() + ":" + tooltip;
						// The cue's RoutingId is the regular for FireScene, and the scene name
						// serves both in the title, e.g. "13:Intro", and as the tooltip.
						childNode2.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(title, "FireScene", AssignerRegularity.CueListEntry, valuesDisposed.CueList[j - 1].RoutingId, 0, AssignerFunctionLocation.TrinityKvmTileMenu, false, tooltip)));
					}
					this.captionList.AddChild(childNode2);
				}
			}
		}

		#endregion
	}
}
