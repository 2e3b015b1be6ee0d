/*
 * Builds and caches a "Quick Controls" soft key menu from static tables that map each label to a
 * function name. The root has a "Routing" branch and a "Processing" branch. Each branch holds one
 * sub-menu per grouped table, followed by loose leaves from an ungrouped table. A "Path Event
 * Controls" leaf is added last when Options.Options.HasPathEvents is set. NavigateForm builds the
 * tree once under a lock; because the tree is cached, option values are read only on that first
 * call.
 */
namespace ViewModel
{
	using System.Runtime.CompilerServices;
	using System.CodeDom.Compiler;
	using Assigner = PRIRORA.NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem;

	/// <summary>
	/// Builds the soft key menu of quick controls for the routing and processing pages.
	/// </summary>
	sealed class ActivatorTokenRegistryStream : DriveLayoutRegistryStream
	{
		/// <summary>
		/// Maps each menu label to its function name. Its first key is chosen from
		/// Options.Options.IsBroadcastFamily when the type is initialized, so a later change to
		/// that option does not rename the entry. Because collection initializers use Add, a
		/// duplicate key in any of these tables throws while the type initializes.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, string> inputFunctions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ Options.Options.IsBroadcastFamily ? "Input Pages" : "Input",   "SelectInput" },
			{ "Digital Trim",   "SelectInputAndTrim" },
			{ "Mic Gain",       "SelectInputAndMicGain" },
			{ "Balance",        "SelectInputAndBalance" },
			{ "Surr Trim",      "SelectInputAndSurroundTrim" },
			{ "Routes",         "SelectInputAndRoutes" }
		};

		/// <summary>
		/// Not listed in routingGroups. BuildQuickControls instead adds these entries as leaves
		/// directly under "Routing", after the grouped sub-menus.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, string> busFunctions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "Master",     "SelectMaster" },
			{ "Track",      "SelectTrackBus" },
			{ "Stem",       "SelectStem" },
			{ "Mix Minus",  "SelectMixMinus" }
		};

		private static readonly System.Collections.Generic.Dictionary<string, string> faderFunctions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "Fader Pages",                "SelectFader" },
			{ "Fader Gain",                 "SelectFaderAndFaderGain" },
			{ "2nd Gain",                   "SelectFaderAndFader2Gain" },
			{ "Automix",                    "SelectFaderAndAutomix" }
		};

		/// <summary>
		/// Several labels here, such as "Pan", "Width" and "Depth", also appear in panFunctions.
		/// That is allowed because each table is a separate dictionary, and the function names
		/// still differ.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, string> auxFunctions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "Aux Pages",                  "SelectAux" },
			{ "Send Gain",                  "SelectAuxAndAuxGain" },
			{ "Pan",                        "SelectAuxAndAuxPanLeftRight"},
			{ "Width",                      "SelectAuxAndAuxPanWidth" },
			{ "Divergence",                 "SelectAuxAndAuxPanDivergence" },
			{ "Front/Rear",                 "SelectAuxAndAuxPanFrontRear" },
			{ "Depth",                      "SelectAuxAndAuxPanDepth" },
			{ "LF Gain",                    "SelectAuxAndAuxPanLFEGain" }
		};

		/// <summary>
		/// Static field initializers run in textual order, so the three tables it references must
		/// be declared above it. If one were moved below, this table would hold null for it and the
		/// build would fail when enumerating it.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> routingGroups = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>
		{
			{ "Input",  inputFunctions },
			{ "Fader",  faderFunctions },
			{ "Aux",    auxFunctions }
		};

		private static readonly System.Collections.Generic.Dictionary<string, string> eqFunctions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "EQ Pages",               "SelectEQ" },
			{ "Filters",                "SelectEQAndFilters" },
			{ "EQ 1",                   "SelectEQAndEQ1" },
			{ "EQ 2",                   "SelectEQAndEQ2" },
			{ "EQ 3",                   "SelectEQAndEQ3" },
			{ "EQ 4",                   "SelectEQAndEQ4" }
		};

		private static readonly System.Collections.Generic.Dictionary<string, string> panFunctions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "Pan Pages",                  "SelectPanner" },
			{ "Pan",                        "SelectPannerAndLRDivAndPanLR"},
			{ "Width",                      "SelectPannerAndLRDivAndWidth" },
			{ "Divergence",                 "SelectPannerAndLRDivAndDivergence" },
			{ "Front/Rear",                 "SelectPannerAndFRDivAndPanFR" },
			{ "Depth",                      "SelectPannerAndFRDivAndDepth" },
			{ "F/R Divergence",             "SelectPannerAndFRDivAndFrontRearDivergence" },
			{ "LF Gain",                    "SelectPannerAndPanBTLfeAndLfe" },
			{ "Bottom/Top",                 "SelectPannerAndPanBTLfeAndPanBT" },
			{ "Height",                     "SelectPannerAndPanBTLfeAndHeight" },
			{ "Theta Angle",                "SelectPannerAndThetaPanAndThetaAngle" },
			{ "Theta Spread",               "SelectPannerAndThetaPanAndThetaSpread" },
			{ "Theta Width",                "SelectPannerAndThetaPanAndThetaWidth" }
		};

		private static readonly System.Collections.Generic.Dictionary<string, string> dynamics1Functions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "Dyn 1 Pages",            "SelectDynamics1" },
			{ "Comp 1",                 "SelectDynamics1AndComp" },
			{ "Gate 1",                 "SelectDynamics1AndGate" },
			{ "DeEss 1",                "SelectDynamics1AndDeEsser" }
		};

		private static readonly System.Collections.Generic.Dictionary<string, string> dynamics2Functions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "Dyn 2 Pages",            "SelectDynamics2" },
			{ "Comp 2",                 "SelectDynamics2AndComp" },
			{ "Gate 2",                 "SelectDynamics2AndGate" },
			{ "DeEss 2",                "SelectDynamics2AndDeEsser" }
		};

		/// <summary>
		/// Like busFunctions, these entries are not grouped. They become leaves directly under
		/// "Processing", after the four processing sub-menus.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, string> otherProcessingFunctions = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "Insert",                 "SelectInsert" },
			{ "Delay",                  "SelectDelay" }
		};

		/// <summary>
		/// The same declaration-order rule as routingGroups applies here. Each key becomes a
		/// sub-menu label under "Processing".
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> processingGroups = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>
		{
			{ "EQ", eqFunctions },
			{ "Pan", panFunctions },
			{ "Dyn 1", dynamics1Functions },
			{ "Dyn 2", dynamics2Functions },
		};

		/// <summary>
		/// Serializes NavigateForm, so concurrent first calls run BuildQuickControls only once.
		/// </summary>
		private readonly object syncRoot = new object();

		/// <summary>
		/// Null until the first NavigateForm call; from then on every call returns this same node.
		/// </summary>
		private PRIRORA.UIFramework.MenuListNode quickControls;

		public ActivatorTokenRegistryStream()
		{
		}

		/// <summary>
		/// Builds the tree inside the lock on the first call and caches it, so all callers share
		/// one tree whose option-dependent parts were fixed by that first call.
		/// </summary>
		public PRIRORA.UIFramework.MenuListNode NavigateForm()
		{
			lock (syncRoot)
			{
				if (quickControls == null)
				{
					quickControls = BuildQuickControls();
				}
				return quickControls;
			}
		}

		/// <summary>
		/// Static, because it reads only the static tables and options. Sub-menus and leaves are
		/// added in the order the dictionaries enumerate.
		/// </summary>
		private static PRIRORA.UIFramework.MenuListNode BuildQuickControls()
		{
			PRIRORA.UIFramework.MenuListNode root = HideVector("Quick Controls");
			PRIRORA.UIFramework.MenuListNode routing = HideVector("Routing");
			foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, string>> group in routingGroups)
			{
				PRIRORA.UIFramework.MenuListNode groupNode = HideVector(group.Key);
				foreach (System.Collections.Generic.KeyValuePair<string, string> entry in group.Value)
				{
					// Every quick control leaf is built with the same arguments apart from label
					// and function name: IsQuickControls, zeros for both numbers,
					// IsBocaClient2Blank, false, and a null group name.
					groupNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(new Assigner(entry.Key, entry.Value, PRIRORA.NetworkTypes.AssignerRegularity.IsQuickControls, 0, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2Blank, false, null, null, null)));
				}
				routing.AddChild(groupNode);
			}
			// Runs after the grouped loop, so the bus leaves come after the "Input", "Fader" and
			// "Aux" sub-menus within "Routing".
			foreach (System.Collections.Generic.KeyValuePair<string, string> bus in busFunctions)
			{
				routing.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(new Assigner(bus.Key, bus.Value, PRIRORA.NetworkTypes.AssignerRegularity.IsQuickControls, 0, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2Blank, false, null, null, null)));
			}
			root.AddChild(routing);
			PRIRORA.UIFramework.MenuListNode processing = HideVector("Processing");
			foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, string>> group in processingGroups)
			{
				PRIRORA.UIFramework.MenuListNode groupNode = HideVector(group.Key);
				foreach (System.Collections.Generic.KeyValuePair<string, string> entry in group.Value)
				{
					groupNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(new Assigner(entry.Key, entry.Value, PRIRORA.NetworkTypes.AssignerRegularity.IsQuickControls, 0, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2Blank, false, null, null, null)));
				}
				processing.AddChild(groupNode);
			}
			foreach (System.Collections.Generic.KeyValuePair<string, string> entry in otherProcessingFunctions)
			{
				processing.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(new Assigner(entry.Key, entry.Value, PRIRORA.NetworkTypes.AssignerRegularity.IsQuickControls, 0, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2Blank, false, null, null, null)));
			}
			root.AddChild(processing);
			// Read only when the tree is first built; a cached tree keeps or lacks this leaf
			// whatever the option later becomes.
			if (Options.Options.HasPathEvents)
			{
				root.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(new Assigner("Path Event Controls", "SelectPathEvents", PRIRORA.NetworkTypes.AssignerRegularity.IsQuickControls, 0, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2Blank, false, null, null, null)));
			}
			return root;
		}
	}
}
