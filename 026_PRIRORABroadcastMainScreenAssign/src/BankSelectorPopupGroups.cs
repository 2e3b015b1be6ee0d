/*
 * Builds the assigner control and function groups for a bank selector popup, in three sets:
 * surface, layers and banks. Each set is a static list of control and function group ids, made
 * once per regular that its regularity flags yield. Control groups are built once per channel view
 * control location and take the location in their name. Function groups are built once per channel
 * view number and take that number as their index and in a "PopupSourceN." function prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIConfig;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	public class BankSelectorPopupGroups : GroupBuilder
	{
		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> surfaceGroupIds = CreateGroupIds("BankSelectorPopupSurfaceControls", "BankSelectorPopupSurfaceFunctions", AssignerRegularity.Keyboard | AssignerRegularity.Controller);
		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> layerGroupIds = CreateGroupIds("BankSelectorPopupLayersControls", "BankSelectorPopupLayersFunctions", AssignerRegularity.QuickClick | AssignerRegularity.Keyboard);
		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> bankGroupIds = CreateGroupIds("BankSelectorPopupBanksControls", "BankSelectorPopupBanksFunctions", AssignerRegularity.QuickClick | AssignerRegularity.Controller);

		/// <summary>
		/// Returns a deferred LINQ query, so AllRegulars() runs again each time the static fields
		/// are enumerated. Both ids in a pair share the regularity and regular, and both use index
		/// 0.
		/// </summary>
		private static IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> CreateGroupIds(string controlsName, string functionsName, AssignerRegularity regularity)
		{
			return from regular in regularity.AllRegulars()
			select  new Tuple<ControlGroupId, FunctionGroupId>(new ControlGroupId(controlsName, regularity, regular, 0), new FunctionGroupId(functionsName, regularity, regular, 0));
		}

		/// <summary>
		/// Surface ids come first, then layer ids, then bank ids.
		/// </summary>
		public static IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> GroupIdsForStaticAssignment => surfaceGroupIds.Concat(layerGroupIds).Concat(bankGroupIds);

		private void BuildControlGroupsForLocation(AssignerControlLocation location)
		{
			// The id's name gets the location appended, so each location gets its own group name.
			// Regularity, regular and index come unchanged from the static id.
			foreach (ControlGroup item in from ids in surfaceGroupIds
			select new ControlGroup(ids.Item1.Name  + location.ToString(), ids.Item1.Regularity, ids.Item1.Regular, ids.Item1.Index, location))
			{
				item.AddControl("BankSelectorPresetLayers");
				item.AddControl("BankSelectorUserLayers");
				item.AddControl("BankSelectorCurrentTile");
				item.AddControl("BankSelectorTileList");
				item.AddControl("BankSelectorSendBankToScreen");
				item.AddControl("CurrentScreenBank");
			}
			// The layer and bank groups below add the same five panel controls (SelectedButton,
			// Assigned, Color, Name, Empty), under BankSelectLayerPanel and BankSelectBankPanel
			// respectively.
			foreach (ControlGroup item2 in from ids in layerGroupIds
			select new ControlGroup(ids.Item1.Name + location.ToString(), ids.Item1.Regularity, ids.Item1.Regular, ids.Item1.Index, location))
			{
				item2.AddControl("BankSelectLayerPanel.SelectedButton");
				item2.AddControl("BankSelectLayerPanel.Assigned");
				item2.AddControl("BankSelectLayerPanel.Color");
				item2.AddControl("BankSelectLayerPanel.Name");
				item2.AddControl("BankSelectLayerPanel.Empty");
			}
			foreach (ControlGroup item3 in from ids in bankGroupIds
			select new ControlGroup(ids.Item1.Name + location.ToString(), ids.Item1.Regularity, ids.Item1.Regular, ids.Item1.Index, location))
			{
				item3.AddControl("BankSelectBankPanel.SelectedButton");
				item3.AddControl("BankSelectBankPanel.Assigned");
				item3.AddControl("BankSelectBankPanel.Color");
				item3.AddControl("BankSelectBankPanel.Name");
				item3.AddControl("BankSelectBankPanel.Empty");
			}
		}
		protected override void BuildControlGroups()
		{
			// Builds one full set of surface, layer and bank control groups for each location this
			// helper returns.
			foreach (AssignerControlLocation channelViewControlLocation in AssignerControlLocationHelper.GetChannelViewControlLocations())
			{
				BuildControlGroupsForLocation(channelViewControlLocation);
			}
		}

		private void BuildFunctionGroupsForView(int view)
		{
			// For example, view 2 gives "PopupSource2.", so the functions below become names such
			// as "PopupSource2.SelectTile".
			string prefix = "PopupSource" + view.ToString() + ".";
			// The function group keeps the static id's name unchanged and replaces its index 0
			// with the view number. Views are told apart by that index, not by the name.
			foreach (FunctionGroup item in from ids in surfaceGroupIds
			select new FunctionGroup(ids.Item2.Name, ids.Item2.Regularity, ids.Item2.Regular, view))
			{
				item.AddFunction(prefix + "SelectSystemLayerType", null, null, 0, AssignerFunctionLocation.Surface);
				item.AddFunction(prefix + "SelectUserLayerType", null, null, 0, AssignerFunctionLocation.Surface);
				item.AddFunction(prefix + "SelectTile", null, null, 0, AssignerFunctionLocation.Surface);
				// This is the only function here given AssignerRegularity.Channel and 0 in place
				// of the two nulls.
				item.AddFunction(prefix + "ChannelTileIDsAndNames", AssignerRegularity.Channel, 0, 0, AssignerFunctionLocation.Surface);
				item.AddFunction(prefix + "SendBankToScreen", null, null, 0, AssignerFunctionLocation.Surface);
				// This function takes no view prefix. Instead it passes the view number where the
				// other calls pass 0.
				item.AddFunction("AssignBankToScreen", null, null, view, AssignerFunctionLocation.Surface);
			}
			foreach (FunctionGroup item2 in from ids in layerGroupIds
			select new FunctionGroup(ids.Item2.Name, ids.Item2.Regularity, ids.Item2.Regular, view))
			{
				item2.AddFunction(prefix + "SelectLayer", null, null, 0, AssignerFunctionLocation.Surface);
				// The LED-on function sits second, between SelectLayer and LayerColour. The bank
				// group repeats this order.
				item2.AddFunction(LedOnId);
				item2.AddFunction(prefix + "LayerColour", null, null, 0, AssignerFunctionLocation.Surface);
				item2.AddFunction(prefix + "LayerName", null, null, 0, AssignerFunctionLocation.Surface);
				item2.AddFunction(prefix + "LayerEmpty", null, null, 0, AssignerFunctionLocation.Surface);
			}
			foreach (FunctionGroup item3 in from ids in bankGroupIds
				select new FunctionGroup(ids.Item2.Name, ids.Item2.Regularity, ids.Item2.Regular, view))
			{
				item3.AddFunction(prefix + "SelectBank", null, null, 0, AssignerFunctionLocation.Surface);
				item3.AddFunction(LedOnId);
				item3.AddFunction(prefix + "BankColour", null, null, 0, AssignerFunctionLocation.Surface);
				item3.AddFunction(prefix + "BankName", null, null, 0, AssignerFunctionLocation.Surface);
				item3.AddFunction(prefix + "BankEmpty", null, null, 0, AssignerFunctionLocation.Surface);
			}
		}

		protected override void BuildFunctionGroups()
		{
			// Views are numbered from 1 up to and including UISizes.MaxChannelViews. If that value
			// is below 1, no function groups are built.
			for (int i = 1; i <= UISizes.MaxChannelViews; i++)
			{
				BuildFunctionGroupsForView(i);
			}
		}
	}
}
