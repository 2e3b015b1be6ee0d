/*
 * Lazily builds a "Monitor Functions" menu tree with one branch for each main monitor index and
 * one for each studio monitor index, in the order AssignerRegularityHelper.AllRegulars yields
 * them. The MonitorFunctionsBranch getter takes a lock, builds once and then returns the cached
 * root. Main branches get cut, dim, two external-source selectors, inserts, alternate return and
 * input, and level-recall items. Studio branches get cut, dim, talkback, solo and a source
 * selector. The three Create helpers each split 24 numbered choices into four groups of six.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.Routing.ViewModels;
using PRIRORA.UIFramework;

namespace ViewModel;

internal sealed class RegistryEventArgsRegistryStream : DriveLayoutRegistryStream
{
	/// <summary>
	/// Null until the first read of MonitorFunctionsBranch. After that it stays the same root.
	/// </summary>
	private MenuListNode monitorFunctionsBranch;

	private readonly object syncRoot = new object();

	public MenuListNode MonitorFunctionsBranch
	{
		get
		{
			// Doing check-then-build under the lock stops two first callers from building separate
			// trees.
			lock (syncRoot)
			{
				if (monitorFunctionsBranch == null)
				{
					BuildMonitorFunctionsBranch();
				}
				return monitorFunctionsBranch;
			}
		}
	}

	/// <summary>
	/// Returns an "Ext{n}" node. Its first child selects external input n itself, followed by four
	/// groups of six numbered sources. For example, with externalIndex 2, source 7 and monitorName
	/// "Main Monitor 1", the key is "MonitorSectionExternal2Select.7" and the trailing text is
	/// "Main Monitor 1: Ext2-7".
	/// </summary>
	private MenuListNode CreateExternalSourceNode(string monitorName, int monitorIndex, int externalIndex)
	{
		MenuListNode node = DriveLayoutRegistryStream.HideVector("Ext" + externalIndex);
		SoftKeyFunctionMenuItem externalItem = new SoftKeyFunctionMenuItem("External " + externalIndex, "MonitorSectionMainMonitorSource.Ext" + externalIndex, AssignerRegularity.MainAssigner, monitorIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, monitorName + ": Ext" + externalIndex);
		node.AddChild(new FunctionMenuListNode(externalItem));
		for (int group = 0; group < 4; group++)
		{
			// Groups 0 to 3 give the ranges 1-6, 7-12, 13-18 and 19-24. For group 2: first = 2*6+1
			// = 13 and last = 18.
			int first = group * 6 + 1;
			int last = first + 5;
			MenuListNode groupNode = DriveLayoutRegistryStream.HideVector("Ext" + externalIndex + ": " + first + "-" + last);
			for (int source = first; source <= last; source++)
			{
				// Here the source number is built into the function key and the extra argument
				// stays 0, unlike in the sum node.
				SoftKeyFunctionMenuItem sourceItem = new SoftKeyFunctionMenuItem("Ext" + externalIndex + ": " + source, "MonitorSectionExternal" + externalIndex + "Select." + source, AssignerRegularity.MainAssigner, monitorIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, monitorName + ": Ext" + externalIndex + "-" + source);
				groupNode.AddChild(new FunctionMenuListNode(sourceItem));
			}
			node.AddChild(groupNode);
		}
		return node;
	}

	/// <summary>
	/// Unlike the source node, every sum shares one key, "MonitorSectionExt{n}SumSelect", and
	/// passes the zero-based sum - 1 as its argument: Sum 1 sends 0 and Sum 24 sends 23. This node
	/// has no leading toggle item.
	/// </summary>
	private MenuListNode CreateExternalSumNode(string monitorName, int monitorIndex, int externalIndex)
	{
		MenuListNode node = DriveLayoutRegistryStream.HideVector("Ext" + externalIndex + " Sum");
		for (int group = 0; group < 4; group++)
		{
			int first = group * 6 + 1;
			int last = first + 5;
			MenuListNode groupNode = DriveLayoutRegistryStream.HideVector("Sum: " + first + "-" + last);
			for (int sum = first; sum <= last; sum++)
			{
				SoftKeyFunctionMenuItem sumItem = new SoftKeyFunctionMenuItem("Sum: " + sum, "MonitorSectionExt" + externalIndex + "SumSelect", AssignerRegularity.MainAssigner, monitorIndex, sum - 1, AssignerFunctionLocation.Hardkey, visible: true, null, null, monitorName + ": Ext" + externalIndex + " Sum-" + sum);
				groupNode.AddChild(new FunctionMenuListNode(sumItem));
			}
			node.AddChild(groupNode);
		}
		return node;
	}

	private MenuListNode CreateStudioSourceNode(string monitorName, int monitorIndex)
	{
		MenuListNode node = DriveLayoutRegistryStream.HideVector("Source");
		for (int group = 0; group < 4; group++)
		{
			int first = group * 6 + 1;
			int last = first + 5;
			MenuListNode groupNode = DriveLayoutRegistryStream.HideVector("Source: " + first + "-" + last);
			for (int source = first; source <= last; source++)
			{
				// The monitor name goes into an earlier constructor slot than in the main-monitor
				// items. The source number is carried in the key, e.g.
				// "StudioMonitorMonitorSourceSelect.13".
				SoftKeyFunctionMenuItem sourceItem = new SoftKeyFunctionMenuItem("Source: " + source, "StudioMonitorMonitorSourceSelect." + source, AssignerRegularity.StudioMonitor, monitorIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, monitorName);
				groupNode.AddChild(new FunctionMenuListNode(sourceItem));
			}
			node.AddChild(groupNode);
		}
		return node;
	}

	/// <summary>
	/// Called by the getter under syncRoot. The early return turns a repeated call into a no-op
	/// instead of replacing a tree that callers may already hold.
	/// </summary>
	private void BuildMonitorFunctionsBranch()
	{
		if (monitorFunctionsBranch != null)
		{
			return;
		}
		monitorFunctionsBranch = DriveLayoutRegistryStream.HideVector("Monitor Functions");
		// Main branches are added before studio branches. Within each kind, the order is whatever
		// AllRegulars yields.
		foreach (int mainIndex in AssignerRegularityHelper.AllRegulars(AssignerRegularity.MainAssigner))
		{
			string mainName = "Main Monitor " + mainIndex;
			MenuListNode mainNode = DriveLayoutRegistryStream.HideVector(mainName);
			SoftKeyFunctionMenuItem cut = new SoftKeyFunctionMenuItem("Cut", "MonitorSectionMainCutState", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, mainName);
			mainNode.AddChild(new FunctionMenuListNode(cut));
			SoftKeyFunctionMenuItem dim = new SoftKeyFunctionMenuItem("Dim", "MonitorSectionMainDimState", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, mainName);
			mainNode.AddChild(new FunctionMenuListNode(dim));
			mainNode.AddChild(CreateExternalSourceNode(mainName, mainIndex, 1));
			mainNode.AddChild(CreateExternalSourceNode(mainName, mainIndex, 2));
			// Only the lowest main index, as given by AssignerRegularityHelper.Min, gets the Ext1
			// Sum selector here and the Ext1 Sum enable item further down. Other main monitors
			// skip both.
			if (mainIndex == AssignerRegularityHelper.Min(AssignerRegularity.MainAssigner))
			{
				mainNode.AddChild(CreateExternalSumNode(mainName, mainIndex, 1));
			}
			SoftKeyFunctionMenuItem insertA = new SoftKeyFunctionMenuItem("Insert A", "MonitorSectionMainInsertA", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, mainName + ": InsertA");
			mainNode.AddChild(new FunctionMenuListNode(insertA));
			SoftKeyFunctionMenuItem insertB = new SoftKeyFunctionMenuItem("Insert B", "MonitorSectionMainInsertB", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, mainName + ": InsertB");
			mainNode.AddChild(new FunctionMenuListNode(insertB));
			SoftKeyFunctionMenuItem altReturn = new SoftKeyFunctionMenuItem("Alt Return", "MonitorSectionAltStereoReturn", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, mainName + ": AltReturn");
			mainNode.AddChild(new FunctionMenuListNode(altReturn));
			SoftKeyFunctionMenuItem altInput = new SoftKeyFunctionMenuItem("Alt Input", "MonitorSectionAltMonitor", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, mainName + ": AltInput");
			mainNode.AddChild(new FunctionMenuListNode(altInput));
			if (mainIndex == AssignerRegularityHelper.Min(AssignerRegularity.MainAssigner))
			{
				// This item passes 1 as its argument, where the surrounding main items pass 0.
				SoftKeyFunctionMenuItem ext1Sum = new SoftKeyFunctionMenuItem("Ext1 Sum", "MonitorSectionExternalSumEnable", AssignerRegularity.MainAssigner, mainIndex, 1, AssignerFunctionLocation.Hardkey, visible: true, null, null, mainName + ": Ext1Sum");
				mainNode.AddChild(new FunctionMenuListNode(ext1Sum));
			}
			SoftKeyFunctionMenuItem recallMainLevel = new SoftKeyFunctionMenuItem("Recall Main Level Preset", "MonitorSectionMainLevel.RecallPresetLevel", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, mainName + ": RecallMainLevel");
			mainNode.AddChild(new FunctionMenuListNode(recallMainLevel));
			SoftKeyFunctionMenuItem recallAltTrimLevel = new SoftKeyFunctionMenuItem("Recall Alt Trim Level Preset", "MonitorSectionAltTrim.RecallPresetLevel", AssignerRegularity.MainAssigner, mainIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, null, null, mainName + ": RecallAltTrimLevel");
			mainNode.AddChild(new FunctionMenuListNode(recallAltTrimLevel));
			monitorFunctionsBranch.AddChild(mainNode);
		}
		// Every studio index gets the same shape: four state toggles, then the 24-entry source
		// selector.
		foreach (int studioIndex in AssignerRegularityHelper.AllRegulars(AssignerRegularity.StudioMonitor))
		{
			string studioName = "Studio Monitor " + studioIndex;
			MenuListNode studioNode = DriveLayoutRegistryStream.HideVector(studioName);
			SoftKeyFunctionMenuItem cut = new SoftKeyFunctionMenuItem("Cut", "StudioMonitorCutState", AssignerRegularity.StudioMonitor, studioIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, studioName);
			studioNode.AddChild(new FunctionMenuListNode(cut));
			SoftKeyFunctionMenuItem dim = new SoftKeyFunctionMenuItem("Dim", "StudioMonitorDimState", AssignerRegularity.StudioMonitor, studioIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, studioName);
			studioNode.AddChild(new FunctionMenuListNode(dim));
			SoftKeyFunctionMenuItem talkback = new SoftKeyFunctionMenuItem("Talkback", "StudioMonitorTalkbackState", AssignerRegularity.StudioMonitor, studioIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, studioName);
			studioNode.AddChild(new FunctionMenuListNode(talkback));
			SoftKeyFunctionMenuItem solo = new SoftKeyFunctionMenuItem("Solo", "StudioMonitorSoloState", AssignerRegularity.StudioMonitor, studioIndex, 0, AssignerFunctionLocation.Hardkey, visible: true, studioName);
			studioNode.AddChild(new FunctionMenuListNode(solo));
			studioNode.AddChild(CreateStudioSourceNode(studioName, studioIndex));
			monitorFunctionsBranch.AddChild(studioNode);
		}
	}
}
