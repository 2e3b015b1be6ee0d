namespace ViewModel
{
	using Options;
	using PRIRORA.NetworkTypes;
	using PRIRORA.NetworkTypes.MiscAssignerArgs;
	using PRIRORA.UIFramework;
	using System.Collections.Generic;

	/// <summary>
	/// Builds the "Quick Controls" tree from the static tables below. Each group's dictionary key
	/// becomes a sub-branch caption, and each entry becomes an item whose key is the caption and
	/// whose value is the command.
	/// </summary>
	internal sealed class QuickControlsMenuBuilder : MenuBuilderBase
	{
		private MenuListNode quickControlsBranch;
		private readonly object syncRoot = new object();

		public QuickControlsMenuBuilder()
		{
		}

		/// <summary>
		/// The dictionary keys are menu captions, so they must be unique within a table. A
		/// duplicate key throws while the type initializes.
		/// </summary>
		private static readonly Dictionary<string, string> busCommands = new Dictionary<string, string> {
			{ "Master", "SelectMaster" },
			{ "Track", "SelectTrackBus" },
			{ "Stem", "SelectStem" },
			{ "Mix Minus", "SelectMixMinus" }
		};

		private static readonly Dictionary<string, string> inputCommands = new Dictionary<string, string> {
			{ Options.IsBroadcastFamily ? "Input Pages" : "Input", "SelectInput" },
			{ "Digital Trim", "SelectInputAndTrim" },
			{ "Mic Gain", "SelectInputAndMicGain" },
			{ "Balance", "SelectInputAndBalance" },
			{ "Surr Trim", "SelectInputAndSurroundTrim" },
			{ "Routes", "SelectInputAndRoutes" },

		};

		private static readonly Dictionary<string, string> faderCommands = new Dictionary<string, string> {
			{ "Fader Pages", "SelectFader" },
			{ "Fader Gain", "SelectFaderAndFaderGain" },
			{ "2nd Gain", "SelectFaderAndFader2Gain" },
			{ "Automix", "SelectFaderAndAutomix" },
		};

		private static readonly Dictionary<string, string> auxCommands = new Dictionary<string, string> {
			{ "Aux Pages", "SelectAux" },
			{ "Send Gain", "SelectAuxAndAuxGain" },
			{ "Pan", "SelectAuxAndAuxPanLeftRight" },
			{ "Width", "SelectAuxAndAuxPanWidth" },
			{ "Divergence", "SelectAuxAndAuxPanDivergence" },
			{ "Front/Rear", "SelectAuxAndAuxPanFrontRear" },
			{ "Depth", "SelectAuxAndAuxPanDepth" },
			{ "LF Gain", "SelectAuxAndAuxPanLFEGain" },
		};

		/// <summary>
		/// Routing shows these groups as sub-branches first, then the bus commands as direct items.
		/// Menu order follows the enumeration order of the dictionaries.
		/// </summary>
		private static readonly Dictionary<string, Dictionary<string, string>> routingGroups = new Dictionary<string, Dictionary<string, string>> {
			{ "Input", inputCommands },
			{ "Fader", faderCommands },
			{ "Aux", auxCommands },
		};

		private static readonly Dictionary<string, string> processingCommands = new Dictionary<string, string> {
			{ "Insert", "SelectInsert" },
			{ "Delay", "SelectDelay" },
		};
		
		private static readonly Dictionary<string, string> eqCommands = new Dictionary<string, string> {
			{ "EQ Pages", "SelectEQ" },
			{ "Filters", "SelectEQAndFilters" },
			{ "EQ 1", "SelectEQAndEQ1" },
			{ "EQ 2", "SelectEQAndEQ2" },
			{ "EQ 3", "SelectEQAndEQ3" },
			{ "EQ 4", "SelectEQAndEQ4" },
		};
		private static readonly Dictionary<string, string> dynamics1Commands = new Dictionary<string, string> {
			{ "Dyn 1 Pages", "SelectDynamics1" },
			{ "Comp 1", "SelectDynamics1AndComp" },
			{ "Gate 1", "SelectDynamics1AndGate" },
			{ "DeEss 1", "SelectDynamics1AndDeEsser" },
		};
		private static readonly Dictionary<string, string> dynamics2Commands = new Dictionary<string, string> {
			{ "Dyn 2 Pages", "SelectDynamics2" },
			{ "Comp 2", "SelectDynamics2AndComp" },
			{ "Gate 2", "SelectDynamics2AndGate" },
			{ "DeEss 2", "SelectDynamics2AndDeEsser" },
		};
		private static readonly Dictionary<string, string> panCommands = new Dictionary<string, string> {
			{ "Pan Pages", "SelectPanner" },
			{ "Pan", "SelectPannerAndLRDivAndPanLR" },
			{ "Width", "SelectPannerAndLRDivAndWidth" },
			{ "Divergence", "SelectPannerAndLRDivAndDivergence" },
			{ "Front/Rear", "SelectPannerAndFRDivAndPanFR" },
			{ "Depth", "SelectPannerAndFRDivAndDepth" },
			{ "F/R Divergence", "SelectPannerAndFRDivAndFrontRearDivergence" },
			{ "LF Gain", "SelectPannerAndPanBTLfeAndLfe" },
			{ "Bottom/Top", "SelectPannerAndPanBTLfeAndPanBT" },
			{ "Height", "SelectPannerAndPanBTLfeAndHeight" },
			{ "Theta Angle", "SelectPannerAndThetaPanAndThetaAngle" },
			{ "Theta Spread", "SelectPannerAndThetaPanAndThetaSpread" },
			{ "Theta Width", "SelectPannerAndThetaPanAndThetaWidth" },
		};
		private static readonly Dictionary<string, Dictionary<string, string>> processingGroups = new Dictionary<string, Dictionary<string, string>> {
			{ "EQ", eqCommands },
			{ "Pan", panCommands },
			{ "Dyn 1", dynamics1Commands },
			{ "Dyn 2", dynamics2Commands },
		};

		/// <summary>
		/// The tree is built lazily under the lock, so every caller receives the same instance.
		/// </summary>
		public MenuListNode ConnectDisk()
		{
			lock (syncRoot)
			{
				if (quickControlsBranch == null)
				{
					quickControlsBranch = BuildQuickControlsBranch();
				}
				return quickControlsBranch;
			}
		}

		private static MenuListNode BuildQuickControlsBranch()
		{
			var quickControls = NavigateBuilder("Quick Controls");
			{
				var routingBranch = NavigateBuilder("Routing");
				// Within each group, the "... Pages" entry is listed first so that it appears
				// first in the menu.
				foreach (var group in routingGroups)
				{
					var groupBranch = NavigateBuilder(group.Key);
					foreach (var command in group.Value)
					{
						groupBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(command.Key, command.Value, AssignerRegularity.BreakAssignerRegularityNumberChannel)));
					}
					routingBranch.AddChild(groupBranch);
				}
				foreach (var command in busCommands)
				{
					routingBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(command.Key, command.Value, AssignerRegularity.BreakAssignerRegularityNumberChannel)));
				}
				quickControls.AddChild(routingBranch);
			}
			{
				var processingBranch = NavigateBuilder("Processing");
				foreach (var group in processingGroups)
				{
					var groupBranch = NavigateBuilder(group.Key);
					foreach (var command in group.Value)
					{
						groupBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(command.Key, command.Value, AssignerRegularity.BreakAssignerRegularityNumberChannel)));
					}
					processingBranch.AddChild(groupBranch);
				}
				foreach (var command in processingCommands)
				{
					processingBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(command.Key, command.Value, AssignerRegularity.BreakAssignerRegularityNumberChannel)));
				}
				quickControls.AddChild(processingBranch);
				// The path events item is read only when the tree is first built. Because the tree
				// is cached, a later change to HasPathEvents is not reflected.
				if (Options.HasPathEvents)
				{
					quickControls.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Path Event Controls", "SelectPathEvents", AssignerRegularity.BreakAssignerRegularityNumberChannel)));
				}
				return quickControls;
			}
		}
	}
}
