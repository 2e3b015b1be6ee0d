/*
 * Defines the assigner control groups and function groups for a layer manager screen. These cover
 * surface-wide groups, per-regular source and destination layer and bank groups, a selected
 * destination layer and bank, and source and destination path panels. Static fields produce the
 * layer, bank and surface ids through CreateGroupIds, pairing each ControlGroupId with the
 * FunctionGroupId of the same regular in one tuple, so the control and function passes walk the
 * same regulars. BuildControlGroups and BuildFunctionGroups are the two GroupBuilder overrides,
 * and each calls its private builders in a fixed order. Path function groups come from a
 * precomputed specifier array over every layerable path regularity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRen.Platform;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.Functions;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// All builder methods are static and the class declares no instance fields, so instances carry
    /// no state of their own; the work happens in the two overrides.
    /// </summary>
    public class LayerManagerGroups : GroupBuilder
    {
		public LayerManagerGroups()	{	}

		/// <summary>
		/// These names are used for groups built with an explicit regularity and regular inside
		/// loops, not through CreateGroupIds; the two path control names also get the control
		/// location appended.
		/// </summary>
		public const string SelectedDestLayerFunctionGroupName = @"LayerManagerSelectedDestLayerFunctions";
		public const string SelectedDestBankFunctionGroupName = @"LayerManagerSelectedDestBankFunctions";
		public const string SourcePathsControlGroupName = @"LayerManagerSourcePathsControls";
		public const string DestPathsControlGroupName = @"LayerManagerDestPathsControls";
		public const string PathsFunctionGroupName = @"LayerManagerPathsFunctions";

		/// <summary>
		/// Single-regular ids (regular 1, index 0) for the selected destination layer and bank
		/// control groups, each built once at type initialisation.
		/// </summary>
		public static ControlGroupId SelectedDestLayerControlGroupId = new ControlGroupId(@"LayerManagerSelectedDestLayerControls", AssignerRegularity.Single, 1, 0);
		public static ControlGroupId SelectedDestBankControlGroupId = new ControlGroupId(@"LayerManagerSelectedDestBankControls", AssignerRegularity.Single, 1, 0);

		/// <summary>
		/// ToArray runs the query once at type initialisation, flattening the specifiers of all
		/// layerable path regularities; BuildPathFunctionGroups builds one function group per
		/// entry.
		/// </summary>
		private static readonly FunctionGroupSpecifier[] pathFunctionGroupSpecifiers =
			PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity, null, null, 0, null)).ToArray();

		/// <summary>
		/// Unlike the specifier array, these tuple sequences are deferred Select queries, so each
		/// enumeration creates fresh Tuple, ControlGroupId and FunctionGroupId objects. Surface
		/// groups use Multiple, layers Multi3 and banks Multi4.
		/// </summary>
		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> surfaceGroupIds =
			CreateGroupIds(@"LayerManagerSurfaceControls", @"LayerManagerSurfaceFunctions", AssignerRegularity.Multiple);

		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> sourceLayersGroupIds =
			CreateGroupIds(@"LayerManagerSourceLayersControls", @"LayerManagerSourceLayersFunctions", AssignerRegularity.Multi3);

		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> destLayersGroupIds =
			CreateGroupIds(@"LayerManagerDestLayersControls", @"LayerManagerDestLayersFunctions", AssignerRegularity.Multi3);

		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> sourceBanksGroupIds =
			CreateGroupIds(@"LayerManagerSourceBanksControls", @"LayerManagerSourceBanksFunctions", AssignerRegularity.Multi4);

		private static readonly IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> destBanksGroupIds =
			CreateGroupIds(@"LayerManagerDestBanksControls", @"LayerManagerDestBanksFunctions", AssignerRegularity.Multi4);

		/// <summary>
		/// Chains the five lists in surface, source layer, destination layer, source bank,
		/// destination bank order; the selected and path groups are not included. Static
		/// initialisers run in text order, so this field must stay below the five it reads,
		/// otherwise it would see nulls and Concat would throw ArgumentNullException.
		/// </summary>
		public static IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> GroupIdsForStaticAssignment =
			surfaceGroupIds.Concat(sourceLayersGroupIds).Concat(destLayersGroupIds).Concat(sourceBanksGroupIds).Concat(destBanksGroupIds);


        /// <summary>
        /// Gives one tuple per regular, with the control and function id sharing that regular and
        /// index 0. Enumerable.Range counts up from Min for NumRegulars values: a Min of 1 with
        /// NumRegulars 4 gives regulars 1, 2, 3 and 4. A count of zero gives an empty sequence, and
        /// a negative count throws ArgumentOutOfRangeException when Range is called.
        /// </summary>
        private static IEnumerable<Tuple<ControlGroupId, FunctionGroupId>> CreateGroupIds(string controlGroupName, string functionGroupName, 
			AssignerRegularity regularity)
        {
            return Enumerable.Range(AssignerRegularityHelper.Min(regularity), AssignerRegularityHelper.NumRegulars(regularity))
		    .Select(regular => new Tuple<ControlGroupId, FunctionGroupId>(
			        new ControlGroupId(controlGroupName, regularity, regular, 0),
			        new FunctionGroupId(functionGroupName, regularity, regular, 0)
			    ));
        }

        /// <summary>
        /// Surface, layer and bank groups all go to the Right location. Path control groups are
        /// built twice, for Right and for RightA2, so each Fader regular gets a source and a
        /// destination group at both locations.
        /// </summary>
        protected override void BuildControlGroups()
		{
			BuildSurfaceControlGroups();
			BuildLayerControlGroups();
			BuildBankControlGroups();
           
            BuildPathControlGroups(AssignerControlLocation.Right);
            BuildPathControlGroups(AssignerControlLocation.RightA2);
        }

        protected override void BuildFunctionGroups()
        {
            BuildSurfaceFunctionGroups();
            BuildLayerFunctionGroups();
            BuildBankFunctionGroups();
            BuildPathFunctionGroups();
        }


        private static void BuildSurfaceControlGroups()
        {
            // Each surface control group gets fourteen controls, the same count as the functions
            // given to each surface function group in BuildSurfaceFunctionGroups.
            foreach (var group in surfaceGroupIds.Select(ids => new ControlGroup(ids.Item1, AssignerControlLocation.Right)))
            {
                group.AddControl(@"Source.SystemLayers");
                group.AddControl(@"Source.UserLayers");
                group.AddControl(@"Source.CurrentTile");
                group.AddControl(@"Source.TileList");
                group.AddControl(@"Destination.UserLayers");
                group.AddControl(@"Destination.CurrentTile");
                group.AddControl(@"Destination.TileList");
				group.AddControl(@"Source.PathDragDrop");
				group.AddControl(@"Destination.PathDragDrop");
				group.AddControl(@"Destination.Delete");
				group.AddControl(@"Source.LayerDragDrop");
				group.AddControl(@"Destination.LayerDragDrop");
				group.AddControl(@"Source.BankDragDrop");
				group.AddControl(@"Destination.BankDragDrop");
            }
        }
        private static void BuildLayerControlGroups()
        {
            foreach (var group in sourceLayersGroupIds.Select(ids => new ControlGroup(ids.Item1, AssignerControlLocation.Right)))
			{
				group.AddControl(@"Source.Layer.Selected");
				group.AddControl(@"Source.Layer.Colour");
				group.AddControl(@"Source.Layer.Name");
            }
			foreach (var group in destLayersGroupIds.Select(ids => new ControlGroup(ids.Item1, AssignerControlLocation.Right)))
			{
				group.AddControl(@"Destination.Layer.Selected");
				group.AddControl(@"Destination.Layer.Colour");
				group.AddControl(@"Destination.Layer.Name");
			}
			// Unlike the per-regular Multi3 groups above, the selected destination layer has a
			// single control group at the Single id, holding only colour and name.
			var destinationLayerGroup = new ControlGroup(SelectedDestLayerControlGroupId, AssignerControlLocation.Right);
			destinationLayerGroup.AddControl(@"Layer.SelectedColour");
			destinationLayerGroup.AddControl(@"Layer.SelectedName");
        }

        private static void BuildBankControlGroups()
        {
            foreach (var group in sourceBanksGroupIds.Select(ids => new ControlGroup(ids.Item1, AssignerControlLocation.Right)))
            {
				group.AddControl(@"Source.Bank.Selected");
				group.AddControl(@"Source.Bank.Colour");
				group.AddControl(@"Source.Bank.Name");
			}
			foreach (var group in destBanksGroupIds.Select(ids => new ControlGroup(ids.Item1, AssignerControlLocation.Right)))
			{
				group.AddControl(@"Destination.Bank.Selected");
				group.AddControl(@"Destination.Bank.Colour");
				group.AddControl(@"Destination.Bank.Name");
			}
			var destinationBankGroup = new ControlGroup(SelectedDestBankControlGroupId, AssignerControlLocation.Right);
			destinationBankGroup.AddControl(@"Bank.SelectedColour");
			destinationBankGroup.AddControl(@"Bank.SelectedName");
        }

		private static void BuildPathControlGroups(AssignerControlLocation location)
		{
			// The loop bound includes Max. The location is both appended to the name and passed to
			// the constructor; string concatenation uses the enum member name, giving for example
			// LayerManagerSourcePathsControlsRightA2, so RightA2 groups never share a name with
			// the Right ones.
			for (var regular = AssignerRegularityHelper.Min(AssignerRegularity.Fader); regular <= AssignerRegularityHelper.Max(AssignerRegularity.Fader); ++regular)
			{
				var sourceGroup = new ControlGroup(SourcePathsControlGroupName + location, AssignerRegularity.Fader, regular, 0, location);
                sourceGroup.AddControl(@"Source.PathPanel.PathVisibility");
                sourceGroup.AddControl(@"Source.PathPanel.PathNumber");
                sourceGroup.AddControl(@"Source.PathPanel.PathType");
                sourceGroup.AddControl(@"Source.PathPanel.PathFormatName");
                sourceGroup.AddControl(@"Source.PathPanel.InfoPanel.PathName");
                sourceGroup.AddControl(@"Source.PathPanel.InfoPanel.PathEyeconix");
                sourceGroup.AddControl(@"Source.PathPanel.InfoPanel.PathColour");
			}
			// A separate loop with the same bounds, so every source group for a location is built
			// before any destination group; each holds the same seven controls, under Destination.
			for (var regular = AssignerRegularityHelper.Min(AssignerRegularity.Fader); regular <= AssignerRegularityHelper.Max(AssignerRegularity.Fader); ++regular)
			{
				var destGroup = new ControlGroup(DestPathsControlGroupName + location, AssignerRegularity.Fader, regular, 0, location);
                destGroup.AddControl(@"Destination.PathPanel.PathVisibility");
                destGroup.AddControl(@"Destination.PathPanel.PathNumber");
                destGroup.AddControl(@"Destination.PathPanel.PathType");
                destGroup.AddControl(@"Destination.PathPanel.PathFormatName");
                destGroup.AddControl(@"Destination.PathPanel.InfoPanel.PathName");
                destGroup.AddControl(@"Destination.PathPanel.InfoPanel.PathEyeconix");
                destGroup.AddControl(@"Destination.PathPanel.InfoPanel.PathColour");
			}
		}
        private static void BuildSurfaceFunctionGroups()
        {
            // Each surface function group takes the FunctionGroupId from the same tuple whose
            // ControlGroupId named the matching surface control group.
            foreach (var group in surfaceGroupIds.Select(ids => new FunctionGroup(ids.Item2)))
            {
				group.AddFunction(@"Source.SelectSystemLayerType", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.SelectUserLayerType", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.SelectTile", null, null, null, AssignerFunctionLocation.Range);
				// The two ChannelTileIDsAndNames functions are the only ones here given a
				// regularity (Channel, regular 0, index 0); the rest pass null for all three.
				group.AddFunction(@"Source.ChannelTileIDsAndNames", AssignerRegularity.Channel, 0, 0, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.SelectUserLayerType", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.SelectTile", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.ChannelTileIDsAndNames", AssignerRegularity.Channel, 0, 0, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.BankEdit", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.BankArrange", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.BankDelete", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.LayerDragDrop", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.LayerSideDrop", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.BankDragDrop", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.BankSideDrop", null, null, null, AssignerFunctionLocation.Range);
            }
        }

		private static void BuildLayerFunctionGroups()
        {
            foreach (var group in sourceLayersGroupIds.Select(ids => new FunctionGroup(ids.Item2)))
			{
				group.AddFunction(@"Source.SelectLayer", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.LayerColour", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.LayerName", null, null, null, AssignerFunctionLocation.Range);
			}
			foreach (var group in destLayersGroupIds.Select(ids => new FunctionGroup(ids.Item2)))
			{
				group.AddFunction(@"Dest.SelectLayer", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.LayerColour", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.LayerName", null, null, null, AssignerFunctionLocation.Range);
			}
			// A selected-layer function group is made for each Layer regular, the regularity the
			// graphics assigner's (092) selected layer reports and its layer functions stand at.
			// Only colour and name are offered, with no select function.
			for (var regular = AssignerRegularityHelper.Min(AssignerRegularity.Layer); regular <= AssignerRegularityHelper.Max(AssignerRegularity.Layer); ++regular)
			{
				// Built at the Layer regularity rather than the Multi3 used by the per-regular
				// destination layer function groups above.
				var selectedGroup = new FunctionGroup(SelectedDestLayerFunctionGroupName, AssignerRegularity.Layer, regular, 0);
				selectedGroup.AddFunction(@"Dest.LayerColour", null, null, null, AssignerFunctionLocation.Range);
				selectedGroup.AddFunction(@"Dest.LayerName", null, null, null, AssignerFunctionLocation.Range);
			}
        }

        private static void BuildBankFunctionGroups()
        {
            foreach (var group in sourceBanksGroupIds.Select(ids => new FunctionGroup(ids.Item2)))
			{
				group.AddFunction(@"Source.SelectBank", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.BankColour", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Source.BankName", null, null, null, AssignerFunctionLocation.Range);
			}
			foreach (var group in destBanksGroupIds.Select(ids => new FunctionGroup(ids.Item2)))
			{
				group.AddFunction(@"Dest.SelectBank", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.BankColour", null, null, null, AssignerFunctionLocation.Range);
				group.AddFunction(@"Dest.BankName", null, null, null, AssignerFunctionLocation.Range);
			}
			// Selected bank function groups use Multi4, the same regularity as the source and
			// destination bank groups, so there is one per bank regular; as with layers, only
			// colour and name are offered.
			for (var regular = AssignerRegularityHelper.Min(AssignerRegularity.Multi4); regular <= AssignerRegularityHelper.Max(AssignerRegularity.Multi4); ++regular)
			{
				var selectedGroup = new FunctionGroup(SelectedDestBankFunctionGroupName, AssignerRegularity.Multi4, regular, 0);
				selectedGroup.AddFunction(@"Dest.BankColour", null, null, null, AssignerFunctionLocation.Range);
				selectedGroup.AddFunction(@"Dest.BankName", null, null, null, AssignerFunctionLocation.Range);
			}
        }
  
		private static void BuildPathFunctionGroups()
		{
			foreach (var specifier in pathFunctionGroupSpecifiers)
			{
                // Slave regularities are resolved to their master before taking LongLabel, so a
                // slave path gets its master's display function; other regularities use their own
                // label.
                var displayFunction = CommonFunctionStore.GetDisplayFunctionId(
			        (specifier.Regularity.IsSlaveRegularity() ? specifier.Regularity.GetMasterRegularity() : specifier.Regularity).LongLabel());
// ReSharper disable once RedundantArgumentDefaultValue
				var formatDisplayFunction = CommonTempestFunctionStore.GetRegularFormatDisplayFunction(specifier.Regularity, specifier.Regular, "{0:000}");

				// The id combines the shared PathsFunctionGroupName with the specifier, so path
				// function groups are told apart by the specifier's regularity and regular.
				var pathGroup =
					new FunctionGroup(specifier.ToFunctionGroupId(PathsFunctionGroupName));
				pathGroup.AddFunction(LedOnId);
				pathGroup.AddFunction(formatDisplayFunction);
				pathGroup.AddFunction(displayFunction);
				// Unformatted paths get NoFunctionId in the fourth slot, so each path function
				// group has seven entries either way, the same count as the controls in each path
				// control group.
				if (specifier.Regularity.IsFormattedPath())
				{
					pathGroup.AddFunction(@"Format", null, null, null, AssignerFunctionLocation.Static);
				}
				else
				{
					pathGroup.AddFunction(NoFunctionId);
				}
                // Label, Eyeconix and colour, like Format, use the Static function location,
                // unlike the Range functions of the surface, layer and bank groups.
                pathGroup.AddFunction(@"PathLabel", null, null, null, AssignerFunctionLocation.Static);
                pathGroup.AddFunction(@"PathEyeconix", null, null, null, AssignerFunctionLocation.Static);
                pathGroup.AddFunction(@"PathColour", null, null, null, AssignerFunctionLocation.Static);
			}
		}
    }
}
