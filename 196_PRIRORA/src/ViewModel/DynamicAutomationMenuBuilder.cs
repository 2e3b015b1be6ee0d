namespace ViewModel
{
	using PRIRORA.NetworkTypes;
	using PRIRORA.NetworkTypes.MiscAssignerArgs;
	using PRIRORA.UIFramework;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Builds the "Dynamic Automation" soft key tree. Each call builds a new tree and nothing here
	/// caches it, so callers that need one shared instance must hold on to the result.
	/// </summary>
	internal sealed class DynamicAutomationMenuBuilder : MenuBuilderBase
	{
		public DynamicAutomationMenuBuilder()
		{
		}

		internal MenuListNode OrderBitmap()
		{
			var automationBranch = NavigateBuilder("Dynamic Automation");
			{
				// Global commands take no index: the two integer arguments stay 0 for every item
				// in this branch.
				var globalBranch = NavigateBuilder("Global commands");
				var autoEnableItem = new SoftKeyFunctionMenuItem("Auto Enable"
					, "PressHold.AutomationEnable"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(autoEnableItem));
				var newMixItem = new SoftKeyFunctionMenuItem("New Mix"
					, "PressHold.AutomationNewMix"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(newMixItem));
				var autoglideItem = new SoftKeyFunctionMenuItem("Autoglide"
					, "AutoglideEnabled"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(autoglideItem));
				var allReplayItem = new SoftKeyFunctionMenuItem("All Replay"
					, "AllReplay"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(allReplayItem));
				// Store Mix and Store Mix As use the dim location, while every other global
				// command uses the panel location.
				var storeMixItem = new SoftKeyFunctionMenuItem("Store Mix"
					, "StoreMixSwitch"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorDimNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(storeMixItem));
				var storeMixAsItem = new SoftKeyFunctionMenuItem("Store Mix As"
					, "MixPassStoreAs"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorDimNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(storeMixAsItem));
				var setSectionStartItem = new SoftKeyFunctionMenuItem("Set Section Start"
					, "SetSectionStart"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(setSectionStartItem));
				var clearSectionStartItem = new SoftKeyFunctionMenuItem("Clear Section Start"
					, "ClearSectionStart"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(clearSectionStartItem));
				var writeOnTouchItem = new SoftKeyFunctionMenuItem("Write on Touch"
					, "WriteOnTouch"
					, AssignerRegularity.BreakAssignerRegularityNumberGlobal
					, 0
					, 0
					, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
					, false);
				globalBranch.AddChild(new FunctionMenuListNode(writeOnTouchItem));
				automationBranch.AddChild(globalBranch);
			}
			{
				// Produces one sub-branch per block, each with the six modes in modeList and then
				// Snap/Rollback, so 8 blocks x 7 items gives 56 function items.
				var modesBranch = NavigateBuilder("Modes");
				var blockList = new AutoBlock[]
				{
					AutoBlock.Input,
					AutoBlock.Routing,
					AutoBlock.Fader,
					AutoBlock.Aux,
					AutoBlock.Insert,
					AutoBlock.Trim,
					AutoBlock.Dynamics,
					AutoBlock.Eq,
				};
				// The order of this array is the order of the menu items under each block.
				var modeList = new AutomationMode[] { AutomationMode.None, AutomationMode.Touch, AutomationMode.Latch, AutomationMode.ToClose, AutomationMode.Enabled, AutomationMode.FollowPlugin };
				foreach (var block in blockList )
				{
					var blockName = block.ToDescription();
					var blockBranch = NavigateBuilder(blockName);
					string fatherComponent = blockName;
					foreach(var mode in modeList)
					{
						// The key is built from enum names, not descriptions, so renaming an
						// AutoBlock or AutomationMode member changes the key, while editing a
						// description only changes the caption. For example, Fader with Touch
						// gives "AutomationModeFader.Touch".
						var modeItem = new SoftKeyFunctionMenuItem(mode.ToDescription()
						, "AutomationMode" + block.ToString() + "." + mode.ToString()
						, AssignerRegularity.BreakAssignerRegularityNumberGlobal
						, 0
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, false
						, fatherComponent);
						blockBranch.AddChild(new FunctionMenuListNode(modeItem));
					}
					// Snap/Rollback is not an AutomationMode member, so it is appended after the
					// mode loop with a literal suffix in the key.
					var snapItem = new SoftKeyFunctionMenuItem("Snap/Rollback"
						, "AutomationMode" + block.ToString() + ".Snap/Rollback"
						, AssignerRegularity.BreakAssignerRegularityNumberGlobal
						, 0
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, false,
						fatherComponent);
					blockBranch.AddChild(new FunctionMenuListNode(snapItem));
					modesBranch.AddChild(blockBranch);
				}
				automationBranch.AddChild(modesBranch);
			}
			return automationBranch;
		}
	}
}
