namespace ViewModel
{
	using PRIRORA.NetworkTypes;
	using PRIRORA.NetworkTypes.MiscAssignerArgs;
	using PRIRORA.UIFramework;

	/// <summary>
	/// Builds the "Monitor Functions" tree once, on first read of MonitorFunctionsBranch, and hands
	/// out the same instance after that.
	/// </summary>
	internal sealed class MonitorFunctionsMenuBuilder : MenuBuilderBase
	{
		private MenuListNode monitorFunctionsBranch;
		private readonly object syncRoot = new object();

		public MonitorFunctionsMenuBuilder()
		{
		}

		public MenuListNode MonitorFunctionsBranch
		{
			get
			{
				// The lock lets only one thread run the build. Without it, two first readers could
				// each build a tree and receive different instances.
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
		/// Builds "Ext&lt;n&gt;": a source item for the external input, then four range
		/// sub-branches of six selects each. For n = 1 the ranges are "Ext1: 1-6", "Ext1: 7-12",
		/// "Ext1: 13-18" and "Ext1: 19-24".
		/// </summary>
		private MenuListNode BuildExternalSourceBranch(string caption, int regularity, int externalIndex)
		{
			var externalBranch = NavigateBuilder("Ext"+ externalIndex.ToString());
			var externalItem = new SoftKeyFunctionMenuItem("Ext" + externalIndex.ToString()
				, "MonitorSectionMainMonitorSource.Ext" + externalIndex.ToString()
				, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
				, regularity
				, 0
				, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
				, true, caption);
			externalBranch.AddChild(new FunctionMenuListNode(externalItem));
			for (int i = 0; i < 4; i++)
			{
				// first and last are one-based. For i = 2, first = 13 and last = 18; the last
				// range ends at 24.
				var first = i * 6 + 1;
				var last = first + 5;
				var rangeBranch = NavigateBuilder("Ext" + externalIndex.ToString() + ": " + first.ToString() + "-" + last.ToString());
				for (int j = first; j <= last; j++)
				{
					// The selected number is carried in the key suffix, for example
					// "MonitorSectionExternal2Select.7", and the fifth argument stays 0.
					var selectItem = new SoftKeyFunctionMenuItem("Ext" + externalIndex.ToString() + ": " + j.ToString()
						, "MonitorSectionExternal" + externalIndex.ToString() + "Select." + j.ToString()
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
					rangeBranch.AddChild(new FunctionMenuListNode(selectItem));
				}
				externalBranch.AddChild(rangeBranch);
			}
			return externalBranch;
		}

		/// <summary>
		/// Unlike the source selects, all 24 sum items share one key, and the position is passed as
		/// the zero-based fifth argument. "Sum: 1" passes 0 and "Sum: 24" passes 23.
		/// </summary>
		private MenuListNode BuildExternalSumBranch(string caption, int regularity, int externalIndex)
		{
			var sumBranch = NavigateBuilder("Ext" + externalIndex.ToString() + " Sum");
			for (int i = 0; i < 4; i++)
			{
				var first = i * 6 + 1;
				var last = first + 5;
				var rangeBranch = NavigateBuilder("Sum: " + first.ToString() + "-" + last.ToString());
				for (int j = first; j <= last; j++)
				{
					var sumItem = new SoftKeyFunctionMenuItem("Sum: " + j.ToString()
						, "MonitorSectionExt" + externalIndex.ToString() + "SumSelect"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, j - 1
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption + " Ext" + externalIndex.ToString());
					rangeBranch.AddChild(new FunctionMenuListNode(sumItem));
				}
				sumBranch.AddChild(rangeBranch);
			}
			return sumBranch;
		}

		/// <summary>
		/// Studio sources use the same 4 x 6 layout, with the one-based number carried in the key.
		/// </summary>
		private MenuListNode BuildStudioSourceBranch(string caption, int regularity)
		{
			var sourceBranch = NavigateBuilder("Source");
			for (int i = 0; i < 4; i++)
			{
				var first = i * 6 + 1;
				var last = first + 5;
				var rangeBranch = NavigateBuilder("Source: " + first.ToString() + "-" + last.ToString());
				for (int j = first; j <= last; j++)
				{
					var sourceItem = new SoftKeyFunctionMenuItem("Source: " + j.ToString()
						, "StudioMonitorMonitorSourceSelect." + j.ToString()
						, AssignerRegularity.BreakAssignerRegularityNumberStudio
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
					rangeBranch.AddChild(new FunctionMenuListNode(sourceItem));
				}
				sourceBranch.AddChild(rangeBranch);
			}
			return sourceBranch;
		}

		/// <summary>
		/// The null check guards against building twice. Call this only while holding syncRoot, as
		/// the property getter does.
		/// </summary>
		private void BuildMonitorFunctionsBranch()
		{
			if (monitorFunctionsBranch == null)
			{
				monitorFunctionsBranch = NavigateBuilder("Monitor Functions");
				{
					// One "Main Monitor" branch is created for each regular value of the main/alt
					// monitor kind. The caption includes that value, and every item in the branch
					// is tagged with it.
					foreach (int regularity in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor))
					{
						var caption = "Main Monitor " + regularity.ToString();
						var mainBranch = NavigateBuilder(caption);
						var cutItem = new SoftKeyFunctionMenuItem("Cut"
						, "MonitorSectionMainCutState"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(cutItem));
						var dimItem = new SoftKeyFunctionMenuItem("Dim"
						, "MonitorSectionMainDimState"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(dimItem));
						mainBranch.AddChild(BuildExternalSourceBranch(caption, regularity, 1));
						mainBranch.AddChild(BuildExternalSourceBranch(caption, regularity, 2));
						// The Ext1 Sum branch appears only under the lowest main monitor. Any
						// other instance gets only the Ext1 and Ext2 source branches.
						if (regularity == AssignerRegularityHelper.Min(AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor))
						{
							mainBranch.AddChild(BuildExternalSumBranch(caption, regularity, 1));
						}
						var insertAItem = new SoftKeyFunctionMenuItem("Insert A"
						, "MonitorSectionMainInsertA"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(insertAItem));
						var insertBItem = new SoftKeyFunctionMenuItem("Insert B"
						, "MonitorSectionMainInsertB"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(insertBItem));
						var altReturnItem = new SoftKeyFunctionMenuItem("Alt Return"
						, "MonitorSectionAltStereoReturn"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(altReturnItem));
						var altInputItem = new SoftKeyFunctionMenuItem("Alt Input"
						, "MonitorSectionAltMonitor"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(altInputItem));
						// The sum enable item follows the same lowest-monitor rule as the Ext1 Sum
						// branch above. It passes 1 as the fifth argument, where its siblings pass
						// 0.
						if (regularity == AssignerRegularityHelper.Min(AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor))
						{
							var sumEnableItem = new SoftKeyFunctionMenuItem("Ext1 Sum"
							, "MonitorSectionExternalSumEnable"
							, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
							, regularity
							, 1
							, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
							, true
							, caption);
							mainBranch.AddChild(new FunctionMenuListNode(sumEnableItem));
						}
						var mainLevelPresetItem = new SoftKeyFunctionMenuItem("Recall Main Level Preset"
						, "MonitorSectionMainLevel.RecallPresetLevel"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(mainLevelPresetItem));
						var altTrimPresetItem = new SoftKeyFunctionMenuItem("Recall Alt Trim Level Preset"
						, "MonitorSectionAltTrim.RecallPresetLevel"
						, AssignerRegularity.BreakAssignerRegularityNumberMainAltMonitor
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						mainBranch.AddChild(new FunctionMenuListNode(altTrimPresetItem));
						monitorFunctionsBranch.AddChild(mainBranch);
					}
					// Studio monitor branches come after all main monitor branches, one for each
					// regular value of the studio kind.
					foreach (int regularity in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BreakAssignerRegularityNumberStudio))
					{
						var caption = "Studio Monitor " + regularity.ToString();
						var studioBranch = NavigateBuilder(caption);
						var cutItem = new SoftKeyFunctionMenuItem("Cut"
						, "StudioMonitorCutState"
						, AssignerRegularity.BreakAssignerRegularityNumberStudio
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						studioBranch.AddChild(new FunctionMenuListNode(cutItem));
						var dimItem = new SoftKeyFunctionMenuItem("Dim"
						, "StudioMonitorDimState"
						, AssignerRegularity.BreakAssignerRegularityNumberStudio
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						studioBranch.AddChild(new FunctionMenuListNode(dimItem));
						var talkbackItem = new SoftKeyFunctionMenuItem("Talkback"
						, "StudioMonitorTalkbackState"
						, AssignerRegularity.BreakAssignerRegularityNumberStudio
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						studioBranch.AddChild(new FunctionMenuListNode(talkbackItem));
						var soloItem = new SoftKeyFunctionMenuItem("Solo"
						, "StudioMonitorSoloState"
						, AssignerRegularity.BreakAssignerRegularityNumberStudio
						, regularity
						, 0
						, AssignerFunctionLocation.BreakAssignerMonitorPanelNumber
						, true
						, caption);
						studioBranch.AddChild(new FunctionMenuListNode(soloItem));
						studioBranch.AddChild(BuildStudioSourceBranch(caption, regularity));
						monitorFunctionsBranch.AddChild(studioBranch);
					}
				}
			}
		}
	}
}
