/*
 * Builds the assigner function-group trees for channel tiles. JoinSymbol walks every
 * function-group specifier of every layerable path regularity. For each one it assembles a query
 * tree, a disable-query tree and a strip tree, and the entries depend on which capabilities
 * PathRegularityConfig reports for that regularity. Missing capabilities are filled with
 * NoFunctionId, so each group keeps the same entry count and order whatever the regularity
 * supports. UncheckWindow builds a matching set of test groups for the MainTile_20 specifiers
 * only, with ids prefixed by the tile type name and with test functions placed slot for slot like
 * the strip from JoinSymbol.
 */
namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    using PRIRORA.NetworkTypes;
    using System.Linq;
    using UIConfig;
    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerGroups.GenericFunction;
    using Effects.AssignerConfig;

    /// <summary>
    /// Contains all group builders for <see cref="PRIRORA.BroadcastMainScreen.AssignerConfig"/>.
    /// </summary>
    public partial class TileGroups : GroupBuilder
    {
        #region Private Methods

        /// <summary>
        /// For each specifier, builds three sibling trees: query, disable-query and strip. Each
        /// group id comes from the specifier plus a fixed suffix, so two specifiers never share an
        /// id unless ToFunctionGroupId maps them together.
        /// </summary>
        private void JoinSymbol()
        {
            // SelectMany flattens the specifiers of all regularities into one loop. A regularity
            // that yields no specifiers adds no groups.
            foreach (FunctionGroupSpecifier symbol in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)))
            {
                AssignerRegularity regularity = symbol.Regularity;
                int regular = symbol.Regular;

                // Both top-level query groups are created for every specifier, whichever branch
                // below fills them.
                FunctionGroup ChanTileQueryFunctions = new FunctionGroup(symbol.ToFunctionGroupId("ChanTile.QueryFunctions"));
                FunctionGroup ChanTileDisableQueryFunctions = new FunctionGroup(symbol.ToFunctionGroupId("ChanTile.DisableQueryFunctions"));

                if (PathRegularityConfig.HasDawControlFunctions(regularity))
                {
                    //Enable Query button display Function group
                    FunctionGroup ChanMasterTileQueryFunctionsDaw1 = new FunctionGroup(symbol.ToFunctionGroupId("Chan/MasterTile.QueryFunctions.DAW"));
                    // The same DAW group instance is passed to both the query and the
                    // disable-query parents. A DAW regularity therefore gets identical content in
                    // both trees.
                    ChanTileQueryFunctions.AddFunctionGroup(ChanMasterTileQueryFunctionsDaw1);
                    ChanTileDisableQueryFunctions.AddFunctionGroup(ChanMasterTileQueryFunctionsDaw1);

                    //DAW sel button
                    FunctionGroup ChanMasterTileQueryFunctionsDawSel = new FunctionGroup(symbol.ToFunctionGroupId("Chan/MasterTile.QueryFunctions.DAW.Sel"));
                    // Unlike the other AddFunctionGroup calls, this one passes an extra
                    // "DawQuerySwitch" argument. The Sel group then holds two entries, DawSel and
                    // a placeholder.
                    ChanMasterTileQueryFunctionsDaw1.AddFunctionGroup(ChanMasterTileQueryFunctionsDawSel, "DawQuerySwitch");
                    ChanMasterTileQueryFunctionsDawSel.AddFunction("DawSel");
                    ChanMasterTileQueryFunctionsDawSel.AddFunction(NoFunctionId);

                    FunctionGroup ChanQueryTileQueryFunctionsDawRec = new FunctionGroup(symbol.ToFunctionGroupId("Chan/MasterTile.QueryFunctions.DAW.Rec"));
                    ChanQueryTileQueryFunctionsDawRec.AddFunction("RecArm");
                    ChanQueryTileQueryFunctionsDawRec.AddFunction(NoFunctionId);

                    FunctionGroup ChanQueryTileQueryFunctionsDawAuto = new FunctionGroup(symbol.ToFunctionGroupId("Chan/MasterTile.QueryFunctions.DAW.Auto"));
                    ChanQueryTileQueryFunctionsDawAuto.AddFunction("AutoSw");
                    ChanQueryTileQueryFunctionsDawAuto.AddFunction(NoFunctionId);

                }
                else
                {
                    //Enable Query button display Function group
                    FunctionGroup ChanMasterTileQueryFunctionsQuery1 = new FunctionGroup(symbol.ToFunctionGroupId("Chan/MasterTile.QueryFunctions.Query"));
                    // The non-DAW query tree is nested two levels deep: the Query group holds the
                    // Query.Query content group, which holds the actual entries.
                    ChanTileQueryFunctions.AddFunctionGroup(ChanMasterTileQueryFunctionsQuery1);
                    FunctionGroup ChanTileQueryFunctionsQuery = new FunctionGroup(symbol.ToFunctionGroupId("ChanTile.QueryFunctions.Query.Query"));
                    ChanMasterTileQueryFunctionsQuery1.AddFunctionGroup(ChanTileQueryFunctionsQuery);

                    // Either branch adds exactly two entries, so the content group has length two
                    // whether or not the regularity supports query. With query, the two entries
                    // are Follow.Query and QueryHold at Strip2.
                    if (PathRegularityConfig.HasQuery(regularity))
                    {
                        ChanTileQueryFunctionsQuery.AddFunction("Follow.Query", AssignerFunctionLocation.Strip2);
                        ChanTileQueryFunctionsQuery.AddFunction("QueryHold", AssignerFunctionLocation.Strip2);
                    }
                    else
                    {
                        ChanTileQueryFunctionsQuery.AddFunction(NoFunctionId);
                        ChanTileQueryFunctionsQuery.AddFunction(NoFunctionId);
                    }

                    //Disable Query button display Function group

                    FunctionGroup ChanTileDisableQueryFunctionsQuery1 = new FunctionGroup(symbol.ToFunctionGroupId("ChanTile.DisableQueryFunctions.Query"));
                    // The disable-query tree has the same two-level shape as the query tree, but
                    // its content is always two placeholders.
                    ChanTileDisableQueryFunctions.AddFunctionGroup(ChanTileDisableQueryFunctionsQuery1);
                    FunctionGroup ChanTileDisableQueryFunctionsQuery = new FunctionGroup(symbol.ToFunctionGroupId("ChanTile.DisableQueryFunctions.Query.Query"));
                    ChanTileDisableQueryFunctionsQuery1.AddFunctionGroup(ChanTileDisableQueryFunctionsQuery);

                    ChanTileDisableQueryFunctionsQuery.AddFunction(NoFunctionId);
                    ChanTileDisableQueryFunctionsQuery.AddFunction(NoFunctionId);
                }



                //Regular bitmap get function group
                FunctionGroup ChanTileStrip = new FunctionGroup(symbol.ToFunctionGroupId("ChanTileStripFunctions"));
                // The bitmap group is the strip's first child. BuildPrimaryPageCellFunctions fills
                // it after it is attached.
                FunctionGroup ChanTileStripBitmap = new FunctionGroup(symbol.ToFunctionGroupId("BitmapDisplayGroup"));
                ChanTileStrip.AddFunctionGroup(ChanTileStripBitmap);
                // BuildPrimaryPageCellFunctions fills the bitmap group from the regularity and regular index of
                // this specifier.
                BuildPrimaryPageCellFunctions(ChanTileStripBitmap, regularity, regular);
                FunctionGroup ChanTileSolo = new FunctionGroup(symbol.ToFunctionGroupId("ChanTile.SoloFunctions"));
                ChanTileStrip.AddFunctionGroup(ChanTileSolo);
                // The solo group always ends with two entries, and the AFL/PFL check takes
                // precedence over HasSolo. With AFL/PFL plus solo-in-place it holds
                // CombinedFollowAFLSIP and Momentary.Follow.PFL, both at Function5. With AFL/PFL
                // only, Momentary.Follow.AFL replaces the first entry. With plain solo it holds
                // Solo and a placeholder, and with neither it holds two placeholders.
                if (PathRegularityConfig.HasAflPfl(regularity))
                {
                    if (PathRegularityConfig.HasSoloInPlace(regularity))
                    {
                        ChanTileSolo.AddFunction("CombinedFollowAFLSIP", AssignerFunctionLocation.Function5);
                    }
                    else
                    {
                        ChanTileSolo.AddFunction("Momentary.Follow.AFL", AssignerFunctionLocation.Function5);
                    }
                    ChanTileSolo.AddFunction("Momentary.Follow.PFL", AssignerFunctionLocation.Function5);
                }
                else if (PathRegularityConfig.HasSolo(regularity))
                {
                    ChanTileSolo.AddFunction("Solo");
                    ChanTileSolo.AddFunction(NoFunctionId);
                }
                else
                {
                    ChanTileSolo.AddFunction(NoFunctionId);
                    ChanTileSolo.AddFunction(NoFunctionId);
                }
                // FaderMute is added unconditionally, as the strip's third entry after the bitmap
                // and solo groups.
                ChanTileStrip.AddFunction("FaderMute");
                FunctionGroup ChanTileMeter = new FunctionGroup(symbol.ToFunctionGroupId("ChanTile.MeterFunctions"));
                ChanTileStrip.AddFunctionGroup(ChanTileMeter);
                // The meter group always gets nine entries. Indexes 0–1 are the auto-mix gain
                // meters, index 2 is the signal meter, and indexes 3–8 are the two sets of
                // dynamics entries. Each capability branch pads with NoFunctionId to keep those
                // positions fixed.
                if (PathRegularityConfig.HasAutoMix(regularity))
                {
                    ChanTileMeter.AddFunction("AutoMixMemberAutoGainMeter");
                    ChanTileMeter.AddFunction("AutoMixMemberGateGainMeter");
                }
                else
                {
                    ChanTileMeter.AddFunction(NoFunctionId);
                    ChanTileMeter.AddFunction(NoFunctionId);
                }
                if (PathRegularityConfig.HasMeter(regularity))
                {
                    ChanTileMeter.AddFunction("Meter");
                }
                else
                {
                    ChanTileMeter.AddFunction(NoFunctionId);
                }
                if (PathRegularityConfig.HasDynamics(regularity))
                {
                    // Each of the six dynamics entries is added with DeEsserMeterMode.Off cast to
                    // uint as an extra argument.
                    ChanTileMeter.AddFunction("Dynamics1DeEsserMode", (uint)DeEsserMeterMode.Off);
                    ChanTileMeter.AddFunction("Dynamics1CompDeEsserGainMeter", (uint)DeEsserMeterMode.Off);
                    ChanTileMeter.AddFunction("Dynamics1GateStatusMeter", (uint)DeEsserMeterMode.Off);
                    ChanTileMeter.AddFunction("Dynamics2DeEsserMode", (uint)DeEsserMeterMode.Off);
                    ChanTileMeter.AddFunction("Dynamics2CompDeEsserGainMeter", (uint)DeEsserMeterMode.Off);
                    ChanTileMeter.AddFunction("Dynamics2GateStatusMeter", (uint)DeEsserMeterMode.Off);
                }
                else
                {
                    ChanTileMeter.AddFunction(NoFunctionId);
                    ChanTileMeter.AddFunction(NoFunctionId);
                    ChanTileMeter.AddFunction(NoFunctionId);
                    ChanTileMeter.AddFunction(NoFunctionId);
                    ChanTileMeter.AddFunction(NoFunctionId);
                    ChanTileMeter.AddFunction(NoFunctionId);
                }
                // The trailing placeholder gives the strip five entries: bitmap group, solo group,
                // FaderMute, meter group and this slot. UncheckWindow puts BackstopPflSwitch in
                // the same fifth position.
                ChanTileStrip.AddFunction(NoFunctionId);
            }
        }

        /// <summary>
        /// Builds the test counterparts of the JoinSymbol groups for one tile type. Every entry is
        /// a named test switch or fader function at Function6 rather than a capability-dependent
        /// function.
        /// </summary>
        private void UncheckWindow(TileType tileType)
        {
            // Unlike JoinSymbol, only the specifiers of AssignerRegularity.MainTile_20 are
            // visited, whatever the tile type.
            foreach (FunctionGroupSpecifier regularity in GetFunctionGroupSpecifiers(AssignerRegularity.MainTile_20))
            {
                // Every id and function name is prefixed with tileType.ToString(). For example, a
                // tile type whose name is T yields "TTile.QueryTestFunctions", so different tile
                // types get separate groups for the same specifier.
                FunctionGroup ChanTileQueryFunctions = new FunctionGroup(regularity.ToFunctionGroupId(tileType.ToString() + "Tile.QueryTestFunctions"));
                FunctionGroup ChanTileQueryFunctionsQuery1 = new FunctionGroup(regularity.ToFunctionGroupId(tileType.ToString() + "Tile.QueryTestFunctions.Query"));
                ChanTileQueryFunctions.AddFunctionGroup(ChanTileQueryFunctionsQuery1);
                FunctionGroup ChanTileQueryFunctionsQuery = new FunctionGroup(regularity.ToFunctionGroupId(tileType.ToString() + "Tile.QueryTestFunctions.Query.Content"));
                ChanTileQueryFunctionsQuery1.AddFunctionGroup(ChanTileQueryFunctionsQuery);
                // Two identical QSwitch entries fill the content group, matching the two-entry
                // query content built by JoinSymbol. The three null arguments are passed through
                // as given, with the location set to Function6.
                ChanTileQueryFunctionsQuery.AddFunction(tileType.ToString() + "Tile.Strip.TestPushSwitchFunction.QSwitch", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileQueryFunctionsQuery.AddFunction(tileType.ToString() + "Tile.Strip.TestPushSwitchFunction.QSwitch", null, null, null, AssignerFunctionLocation.Function6);

                //Regular bitmap get function group
                FunctionGroup ChanTileStrip = new FunctionGroup(regularity.ToFunctionGroupId(tileType.ToString() + "TileStripTestFunctions"));
                FunctionGroup ChanTileStripBitmap = new FunctionGroup(regularity.ToFunctionGroupId(tileType.ToString() + "Tile.TestBitmapDisplayGroup"));
                ChanTileStrip.AddFunctionGroup(ChanTileStripBitmap);
                // The stowed builder takes a single NetworkFunctionId rather than a
                // regularity/regular pair. That id is built from the test select-switch LED name,
                // the specifier's Regularity and Regular, index 0 and Function6.
                BuildStowedPrimaryPageCellFunctions(ChanTileStripBitmap, new NetworkFunctionId(tileType.ToString() + "Tile.Strip.TestSelectSwitchFunction.SelectSwitch.LED1", regularity.Regularity, regularity.Regular, 0, AssignerFunctionLocation.Function6));
                FunctionGroup ChanTileSolo = new FunctionGroup(regularity.ToFunctionGroupId(tileType.ToString() + "Tile.SoloTestFunctions"));
                ChanTileStrip.AddFunctionGroup(ChanTileSolo);
                // AflSwitch plus a placeholder keeps the test solo group at two entries, like the
                // solo group in JoinSymbol.
                ChanTileSolo.AddFunction(tileType.ToString() + "Tile.Strip.TestPushSwitchFunction.AflSwitch", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileSolo.AddFunction(NoFunctionId);
                ChanTileStrip.AddFunction(tileType.ToString() + "Tile.Strip.TestPushSwitchFunction.MuteSwitch", null, null, null, AssignerFunctionLocation.Function6);
                FunctionGroup ChanTileMeter = new FunctionGroup(regularity.ToFunctionGroupId(tileType.ToString() + "Tile.MeterTestFunctions"));
                ChanTileStrip.AddFunctionGroup(ChanTileMeter);
                // The nine meter entries line up with JoinSymbol's meter layout. AutoMix and
                // AutoMixGate take the auto-mix slots and Signal takes the meter slot. LedOffId
                // sits at indexes 3 and 6, where the DeEsserMode entries are, and Comp/Gate fill
                // the gain and status slots of each dynamics set.
                ChanTileMeter.AddFunction(tileType.ToString() + "Tile.Strip.TestFaderFunction.AutoMix", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileMeter.AddFunction(tileType.ToString() + "Tile.Strip.TestFaderFunction.AutoMixGate", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileMeter.AddFunction(tileType.ToString() + "Tile.Strip.TestFaderFunction.Signal", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileMeter.AddFunction(LedOffId);
                ChanTileMeter.AddFunction(tileType.ToString() + "Tile.Strip.TestFaderFunction.Comp1", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileMeter.AddFunction(tileType.ToString() + "Tile.Strip.TestFaderFunction.Gate1", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileMeter.AddFunction(LedOffId);
                ChanTileMeter.AddFunction(tileType.ToString() + "Tile.Strip.TestFaderFunction.Comp2", null, null, null, AssignerFunctionLocation.Function6);
                ChanTileMeter.AddFunction(tileType.ToString() + "Tile.Strip.TestFaderFunction.Gate2", null, null, null, AssignerFunctionLocation.Function6);
                // BackstopPflSwitch occupies the strip's fifth slot, which JoinSymbol leaves as
                // NoFunctionId.
                ChanTileStrip.AddFunction(tileType.ToString() + "Tile.Strip.TestPushSwitchFunction.BackstopPflSwitch", null, null, null, AssignerFunctionLocation.Function6);
            }
        }
        #endregion Private Methods
    }
}
