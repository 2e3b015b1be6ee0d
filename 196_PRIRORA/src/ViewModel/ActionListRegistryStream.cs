/*
 * Builds and caches a soft key menu tree of main and studio monitor functions. The root "Monitor
 * Functions" gets one child per value that AssignerRegularityHelper.AllRegulars yields for
 * IsSoundOne, then one per value it yields for IsSoundTwo. Each child holds function leaves plus
 * nested source menus. The private helpers build those source menus, splitting 24 numbered choices
 * into four sub-menus of six each. MonitorFunctionsBranch is the only entry point: it takes a lock
 * and builds the tree on first read, so later reads share the same node objects.
 */
namespace ViewModel
{
	using System.Runtime.CompilerServices;
	using System.CodeDom.Compiler;
	using PRIRORA.NetworkTypes;
	using System.Linq;
	using Assigner = PRIRORA.NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem;

	/// <summary>
	/// Builds the soft key menu of main and studio monitor functions.
	/// </summary>
	sealed class ActionListRegistryStream : DriveLayoutRegistryStream
	{
		/// <summary>
		/// Guards the lazy build, so concurrent first reads of MonitorFunctionsBranch build the
		/// tree once and no reader gets it while BuildMonitorFunctions is still adding children.
		/// </summary>
		private readonly object syncRoot = new object();

		/// <summary>
		/// Stays null until the first read of MonitorFunctionsBranch; after that it holds the
		/// finished root and is never replaced.
		/// </summary>
		private PRIRORA.UIFramework.MenuListNode monitorFunctions;

		public ActionListRegistryStream()
		{
		}

		/// <summary>
		/// Callers get the same cached root on every read, so any change they make to its children
		/// is seen by all later readers.
		/// </summary>
		public PRIRORA.UIFramework.MenuListNode MonitorFunctionsBranch
		{
			get
			{
				lock (syncRoot)
				{
					// The check and the build both run inside the lock, so two threads racing on
					// the first read cannot both build.
					if (monitorFunctions == null)
					{
						BuildMonitorFunctions();
					}
					return monitorFunctions;
				}
			}
		}

		/// <summary>
		/// Returns a node labelled "Ext" plus the external number. Its first child is one leaf that
		/// selects that external as a whole. After it come four range sub-menus holding 24 numbered
		/// leaves. Every leaf uses IsSoundOne, the caller's monitor number and groupName, with 0 as
		/// the fifth argument.
		/// </summary>
		private PRIRORA.UIFramework.MenuListNode CreateExternalSourceMenu(string groupName, int monitor, int external)
		{
			PRIRORA.UIFramework.MenuListNode group = HideVector("Ext" + external);

			// This leaf's function name ends in ".Ext" plus the external number, e.g.
			// "MonitorSectionMainMonitorSource.Ext2" for external 2. It differs from the numbered
			// leaves below, which name the external in the middle of the string.
			Assigner function = new Assigner(
				"Ext" + external, 
				"MonitorSectionMainMonitorSource.Ext" + external, 
				AssignerRegularity.IsSoundOne, 
				monitor, 
				0, 
				PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
				true, 
				groupName, 
				null, 
				null);
			group.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));

			// Each pass covers six numbers: i = 0 gives first 1 and last 6, and i = 3 gives first
			// 19 and last 24. The ranges therefore run 1–6, 7–12, 13–18 and 19–24, and the range
			// label is made from the same two numbers.
			for (int i = 0; i < 4; i++)
			{
				int first = i * 6 + 1;
				int last = first + 5;
				PRIRORA.UIFramework.MenuListNode rangeNode = HideVector("Ext" + external + ": " + first + "-" + last);
				for (int j = first; j <= last; j++)
				{
					// The choice number is part of both label and function name, e.g. external 1
					// with j = 7 gives "Ext1: 7" and "MonitorSectionExternal1Select.7".
					function = new Assigner(
						"Ext" + external + ": " + j, 
						"MonitorSectionExternal" + external + "Select." + j, 
						AssignerRegularity.IsSoundOne, 
						monitor, 
						0, 
						PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
						true, 
						groupName, 
						null, 
						null);
					rangeNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				}

				group.AddChild(rangeNode);
			}

			return group;
		}

		/// <summary>
		/// Has the same four-by-six layout as CreateExternalSourceMenu, but without the leading
		/// whole-external leaf. The group name passed to every leaf gets " Ext" plus the external
		/// number appended.
		/// </summary>
		private PRIRORA.UIFramework.MenuListNode CreateExternalSumMenu(string groupName, int monitor, int external)
		{
			PRIRORA.UIFramework.MenuListNode group = HideVector("Ext" + external + " Sum");
			for (int i = 0; i < 4; i++)
			{
				int first = i * 6 + 1;
				int last = first + 5;
				PRIRORA.UIFramework.MenuListNode rangeNode = HideVector("Sum: " + first + "-" + last);
				for (int j = first; j <= last; j++)
				{
					int select = j;
					// All 24 leaves share one function name and differ only in the fifth argument,
					// which is the one-based choice minus one. "Sum: 1" passes 0 and "Sum: 24"
					// passes 23.
					Assigner function = new Assigner(
						"Sum: " + j, 
						"MonitorSectionExt" + external + "SumSelect", 
						AssignerRegularity.IsSoundOne, 
						monitor, 
						select - 1, 
						PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
						true, 
						groupName + " Ext" + external, 
						null, 
						null);
					rangeNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				}
				group.AddChild(rangeNode);
			}

			return group;
		}

		/// <summary>
		/// Builds the same 1–24 range layout for a studio monitor, under IsSoundTwo rather than
		/// IsSoundOne. Each leaf's function name ends in its number, e.g.
		/// "StudioMonitorMonitorSourceSelect.13".
		/// </summary>
		private PRIRORA.UIFramework.MenuListNode CreateStudioSourceMenu(string groupName, int monitor)
		{
			PRIRORA.UIFramework.MenuListNode sources = HideVector("Source");
			for (int i = 0; i < 4; i++)
			{
				int first = i * 6 + 1;
				int last = first + 5;
				PRIRORA.UIFramework.MenuListNode rangeNode = HideVector("Source: " + first + "-" + last);
				for (int j = first; j <= last; j++)
				{
					Assigner function = new Assigner(
						"Source: " + j, 
						"StudioMonitorMonitorSourceSelect." + j, 
						AssignerRegularity.IsSoundTwo, 
						monitor, 
						0, 
						PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, 
						true, 
						groupName, 
						null, 
						null);
					rangeNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				}
				sources.AddChild(rangeNode);
			}
			return sources;
		}

		/// <summary>
		/// Fills monitorFunctions in two passes: main monitors first, then studio monitors. Within
		/// each node, children are added in a fixed order. Only the main monitor whose number
		/// equals AssignerRegularityHelper.Min for IsSoundOne gets the extra "Ext1 Sum" entries.
		/// </summary>
		private void BuildMonitorFunctions()
		{
			// Repeats the caller's null check, so a second call cannot rebuild the tree or add a
			// second set of children.
			if (monitorFunctions != null)
			{
				return;
			}
			// The root is stored before its children are added; only the surrounding lock in
			// MonitorFunctionsBranch stops other readers from seeing it half filled.
			monitorFunctions = HideVector("Monitor Functions");
			foreach (int item in AssignerRegularityHelper.AllRegulars(AssignerRegularity.IsSoundOne))
			{
				string monitorName = "Main Monitor " + item;
				PRIRORA.UIFramework.MenuListNode monitorNode = HideVector(monitorName);
				Assigner function = new Assigner("Cut", "MonitorSectionMainCutState", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Dim", "MonitorSectionMainDimState", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				// Both externals get the same kind of menu; only the external number, 1 or 2,
				// changes the labels and function names.
				monitorNode.AddChild(CreateExternalSourceMenu(monitorName, item, 1));
				monitorNode.AddChild(CreateExternalSourceMenu(monitorName, item, 2));
				// Compared with the lowest IsSoundOne number, so only one main monitor gets the
				// Ext1 sum menu, placed between the external source menus and "Insert A".
				if (item == AssignerRegularityHelper.Min(AssignerRegularity.IsSoundOne))
				{
					monitorNode.AddChild(CreateExternalSumMenu(monitorName, item, 1));
				}
				function = new Assigner("Insert A", "MonitorSectionMainInsertA", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Insert B", "MonitorSectionMainInsertB", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Alt Return", "MonitorSectionAltStereoReturn", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Alt Input", "MonitorSectionAltMonitor", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				if (item == AssignerRegularityHelper.Min(AssignerRegularity.IsSoundOne))
				{
					// Unlike the other main monitor leaves, this one passes 1 as the fifth
					// argument. It is added only for the same lowest-numbered monitor, between
					// "Alt Input" and the preset recalls.
					Assigner function2 = new Assigner("Ext1 Sum", "MonitorSectionExternalSumEnable", AssignerRegularity.IsSoundOne, item, 1, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
					monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function2));
				}
				function = new Assigner("Recall Main Level Preset", "MonitorSectionMainLevel.RecallPresetLevel", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Recall Alt Trim Level Preset", "MonitorSectionAltTrim.RecallPresetLevel", AssignerRegularity.IsSoundOne, item, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, monitorName, null, null);
				monitorNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				monitorFunctions.AddChild(monitorNode);
			}
			// Studio nodes come after all main monitor nodes under the same root. Each holds Cut,
			// Dim, Talkback and Solo leaves followed by its source menu, all tied to that studio
			// number.
			foreach (int studio in AssignerRegularityHelper.AllRegulars(AssignerRegularity.IsSoundTwo))
			{
				string studioName = "Studio Monitor " + studio;
				PRIRORA.UIFramework.MenuListNode studioNode = HideVector(studioName);
				Assigner function = new Assigner("Cut", "StudioMonitorCutState", AssignerRegularity.IsSoundTwo, studio, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, studioName, null, null);
				studioNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Dim", "StudioMonitorDimState", AssignerRegularity.IsSoundTwo, studio, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, studioName, null, null);
				studioNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Talkback", "StudioMonitorTalkbackState", AssignerRegularity.IsSoundTwo, studio, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, studioName, null, null);
				studioNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				function = new Assigner("Solo", "StudioMonitorSoloState", AssignerRegularity.IsSoundTwo, studio, 0, PRIRORA.NetworkTypes.AssignerFunctionLocation.IsBocaClient2G5, true, studioName, null, null);
				studioNode.AddChild(new PRIRORA.UIFramework.FunctionMenuListNode(function));
				studioNode.AddChild(CreateStudioSourceMenu(studioName, studio));
				monitorFunctions.AddChild(studioNode);
			}
		}
	}
}
