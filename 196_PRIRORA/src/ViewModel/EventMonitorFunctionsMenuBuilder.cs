using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
namespace ViewModel
{
	/// <summary>
	/// Builds the monitor branch: one node per main monitor and one per studio monitor, each
	/// numbered from AssignerRegularityHelper.AllRegulars.
	/// </summary>
	internal sealed class EventMonitorFunctionsMenuBuilder : MenuBuilderBase
	{
		/// <summary>
		/// Main and studio monitors use separate regularity values; an item's regularity together
		/// with its monitor number picks which monitor it drives.
		/// </summary>
		private const AssignerRegularity MainMonitorRegularity = (AssignerRegularity)63;

		private const AssignerRegularity StudioMonitorRegularity = (AssignerRegularity)62;

		private MenuListNode monitorFunctionsBranch;

		private readonly object branchLock = new object();

		public EventMonitorFunctionsMenuBuilder()
		{
		}

		public MenuListNode MonitorFunctionsBranch
		{
			get
			{
				lock (this.branchLock)
				{
					bool flag = this.monitorFunctionsBranch == null;
					if (flag)
					{
						// Build happens inside the lock; the null test inside
						// BuildMonitorFunctionsBranch repeats this one and does no harm.
						this.BuildMonitorFunctionsBranch();
					}
					return this.monitorFunctionsBranch;
				}
			}
		}

		/// <summary>
		/// External selects come in 4 groups of 6, giving inputs 1-24; for example, group 2 gives
		/// first = 2*6+1 = 13 and last = 18, titled "Ext1: 13-18".
		/// </summary>
		private MenuListNode BuildExternalNode(string caption, int monitorNumber, int externalNumber)
		{
			MenuListNode menuListNode = MenuBuilderBase.NavigateBuilder("Ext" + externalNumber.ToString());
			// The first child selects the external source itself; the grouped per-input selects
			// follow it.
			SoftKeyFunctionMenuItem softKeyFunctionMenuItem = new SoftKeyFunctionMenuItem("External " + externalNumber.ToString(), "MonitorSectionMainMonitorSource.Ext" + externalNumber.ToString(), MainMonitorRegularity, monitorNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, caption + ": Ext" + externalNumber.ToString());
			menuListNode.AddChild(new FunctionMenuListNode(softKeyFunctionMenuItem));
			for (int group = 0; group < 4; group++)
			{
				int first = group * 6 + 1;
				int last = first + 5;
				MenuListNode menuListNode2 = MenuBuilderBase.NavigateBuilder("Ext" + externalNumber.ToString() + ": " + first.ToString() + "-" + last.ToString());
				for (int index = first; index <= last; index++)
				{
					// The input index is encoded in the function name ("...External2Select.7"),
					// while the argument after the monitor number stays 0.
					SoftKeyFunctionMenuItem softKeyFunctionMenuItem2 = new SoftKeyFunctionMenuItem("Ext" + externalNumber.ToString() + ": " + index.ToString(), "MonitorSectionExternal" + externalNumber.ToString() + "Select." + index.ToString(), MainMonitorRegularity, monitorNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, caption + ": Ext" + externalNumber.ToString() + "-" + index.ToString());
					menuListNode2.AddChild(new FunctionMenuListNode(softKeyFunctionMenuItem2));
				}
				menuListNode.AddChild(menuListNode2);
			}
			return menuListNode;
		}

		/// <summary>
		/// Sum selects differ from BuildExternalNode: the function name is fixed and the index is
		/// passed as a zero-based argument, so "Sum: 1" sends 0 and "Sum: 24" sends 23.
		/// </summary>
		private MenuListNode BuildExternalSumNode(string caption, int monitorNumber, int externalNumber)
		{
			MenuListNode menuListNode = MenuBuilderBase.NavigateBuilder("Ext" + externalNumber.ToString() + " Sum");
			for (int group = 0; group < 4; group++)
			{
				int first = group * 6 + 1;
				int last = first + 5;
				MenuListNode menuListNode2 = MenuBuilderBase.NavigateBuilder("Sum: " + first.ToString() + "-" + last.ToString());
				for (int index = first; index <= last; index++)
				{
					SoftKeyFunctionMenuItem softKeyFunctionMenuItem = new SoftKeyFunctionMenuItem("Sum: " + index.ToString(), "MonitorSectionExt" + externalNumber.ToString() + "SumSelect", MainMonitorRegularity, monitorNumber, index - 1, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, caption + ": Ext" + externalNumber.ToString() + " Sum-" + index.ToString());
					menuListNode2.AddChild(new FunctionMenuListNode(softKeyFunctionMenuItem));
				}
				menuListNode.AddChild(menuListNode2);
			}
			return menuListNode;
		}

		/// <summary>
		/// Studio sources 1-24 carry the monitor caption in the earlier caption argument, where the
		/// main monitor items put it in the last argument as "caption: label".
		/// </summary>
		private MenuListNode BuildSourceNode(string caption, int monitorNumber)
		{
			MenuListNode menuListNode = MenuBuilderBase.NavigateBuilder("Source");
			for (int group = 0; group < 4; group++)
			{
				int first = group * 6 + 1;
				int last = first + 5;
				MenuListNode menuListNode2 = MenuBuilderBase.NavigateBuilder("Source: " + first.ToString() + "-" + last.ToString());
				for (int index = first; index <= last; index++)
				{
					SoftKeyFunctionMenuItem softKeyFunctionMenuItem = new SoftKeyFunctionMenuItem("Source: " + index.ToString(), "StudioMonitorMonitorSourceSelect." + index.ToString(), StudioMonitorRegularity, monitorNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, true, caption, null, null);
					menuListNode2.AddChild(new FunctionMenuListNode(softKeyFunctionMenuItem));
				}
				menuListNode.AddChild(menuListNode2);
			}
			return menuListNode;
		}

		private void BuildMonitorFunctionsBranch()
		{
			bool flag = this.monitorFunctionsBranch == null;
			if (flag)
			{
				this.monitorFunctionsBranch = MenuBuilderBase.NavigateBuilder("Monitor Functions");
				// Each main monitor gets Cut, Dim, Ext1, Ext2, optional Ext1 Sum selects, two
				// inserts, Alt Return, Alt Input, an optional Ext1 Sum enable, and two level
				// preset recalls, in that order.
				foreach (int num in AssignerRegularityHelper.AllRegulars(MainMonitorRegularity))
				{
					string text = "Main Monitor " + num.ToString();
					MenuListNode menuListNode = MenuBuilderBase.NavigateBuilder(text);
					SoftKeyFunctionMenuItem newValue = new SoftKeyFunctionMenuItem("Cut", "MonitorSectionMainCutState", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, text, null, null);
					menuListNode.AddChild(new FunctionMenuListNode(newValue));
					SoftKeyFunctionMenuItem newValue2 = new SoftKeyFunctionMenuItem("Dim", "MonitorSectionMainDimState", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, text, null, null);
					menuListNode.AddChild(new FunctionMenuListNode(newValue2));
					menuListNode.AddChild(this.BuildExternalNode(text, num, 1));
					menuListNode.AddChild(this.BuildExternalNode(text, num, 2));
					// Ext1 Sum selects appear only on the lowest-numbered main monitor; the other
					// main monitors never get them.
					bool flag2 = num == AssignerRegularityHelper.Min(MainMonitorRegularity);
					if (flag2)
					{
						menuListNode.AddChild(this.BuildExternalSumNode(text, num, 1));
					}
					SoftKeyFunctionMenuItem newValue3 = new SoftKeyFunctionMenuItem("Insert A", "MonitorSectionMainInsertA", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, text + ": InsertA");
					menuListNode.AddChild(new FunctionMenuListNode(newValue3));
					SoftKeyFunctionMenuItem newValue4 = new SoftKeyFunctionMenuItem("Insert B", "MonitorSectionMainInsertB", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, text + ": InsertB");
					menuListNode.AddChild(new FunctionMenuListNode(newValue4));
					SoftKeyFunctionMenuItem newValue5 = new SoftKeyFunctionMenuItem("Alt Return", "MonitorSectionAltStereoReturn", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, text + ": AltReturn");
					menuListNode.AddChild(new FunctionMenuListNode(newValue5));
					SoftKeyFunctionMenuItem newValue6 = new SoftKeyFunctionMenuItem("Alt Input", "MonitorSectionAltMonitor", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, text + ": AltInput");
					menuListNode.AddChild(new FunctionMenuListNode(newValue6));
					// The same lowest-monitor test as above gates the Ext1 Sum enable. It passes 1
					// as its argument where the neighbouring items pass 0.
					bool flag3 = num == AssignerRegularityHelper.Min(MainMonitorRegularity);
					if (flag3)
					{
						SoftKeyFunctionMenuItem newValue7 = new SoftKeyFunctionMenuItem("Ext1 Sum", "MonitorSectionExternalSumEnable", MainMonitorRegularity, num, 1, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, text + ": Ext1Sum");
						menuListNode.AddChild(new FunctionMenuListNode(newValue7));
					}
					SoftKeyFunctionMenuItem newValue8 = new SoftKeyFunctionMenuItem("Recall Main Level Preset", "MonitorSectionMainLevel.RecallPresetLevel", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, text + ": RecallMainLevel");
					menuListNode.AddChild(new FunctionMenuListNode(newValue8));
					SoftKeyFunctionMenuItem newValue9 = new SoftKeyFunctionMenuItem("Recall Alt Trim Level Preset", "MonitorSectionAltTrim.RecallPresetLevel", MainMonitorRegularity, num, 0, AssignerFunctionLocation.UserAssignmentDialog, true, null, null, text + ": RecallAltTrimLevel");
					menuListNode.AddChild(new FunctionMenuListNode(newValue9));
					this.monitorFunctionsBranch.AddChild(menuListNode);
				}
				// Studio monitors are added after all main monitors, so they follow them in the
				// menu.
				foreach (int num2 in AssignerRegularityHelper.AllRegulars(StudioMonitorRegularity))
				{
					string text2 = "Studio Monitor " + num2.ToString();
					MenuListNode menuListNode2 = MenuBuilderBase.NavigateBuilder(text2);
					SoftKeyFunctionMenuItem newValue10 = new SoftKeyFunctionMenuItem("Cut", "StudioMonitorCutState", StudioMonitorRegularity, num2, 0, AssignerFunctionLocation.UserAssignmentDialog, true, text2, null, null);
					menuListNode2.AddChild(new FunctionMenuListNode(newValue10));
					SoftKeyFunctionMenuItem newValue11 = new SoftKeyFunctionMenuItem("Dim", "StudioMonitorDimState", StudioMonitorRegularity, num2, 0, AssignerFunctionLocation.UserAssignmentDialog, true, text2, null, null);
					menuListNode2.AddChild(new FunctionMenuListNode(newValue11));
					SoftKeyFunctionMenuItem newValue12 = new SoftKeyFunctionMenuItem("Talkback", "StudioMonitorTalkbackState", StudioMonitorRegularity, num2, 0, AssignerFunctionLocation.UserAssignmentDialog, true, text2, null, null);
					menuListNode2.AddChild(new FunctionMenuListNode(newValue12));
					SoftKeyFunctionMenuItem newValue13 = new SoftKeyFunctionMenuItem("Solo", "StudioMonitorSoloState", StudioMonitorRegularity, num2, 0, AssignerFunctionLocation.UserAssignmentDialog, true, text2, null, null);
					menuListNode2.AddChild(new FunctionMenuListNode(newValue13));
					menuListNode2.AddChild(this.BuildSourceNode(text2, num2));
					this.monitorFunctionsBranch.AddChild(menuListNode2);
				}
			}
		}
	}
}
