/*
 * Builds control-tile assigner function groups. Three private methods of the partial TileGroups
 * builder each create named FunctionGroup instances and fill them in a fixed sequence with
 * function names, locations and optional arguments. Slots with no named function are filled with
 * the inherited NoFunctionId, LedOnId and LedOffId values. Soft-key groups take their size from
 * SoftKeyGroupIdUtils.NumberOfSoftKeys, so their entry counts follow the key count of the given
 * SoftKeyGroupId. The user soft-key group for Control512GroupId is also registered with
 * SoftKeyFunctionGroupManager.TheInstance.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastMainScreen.LocationConstants;
using PRIRORA.GraphicsAssignerLib.SoftKeys;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class TileGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the ControlTileTs300 test groups: system push-switch tests, then one group each
        /// for the user A and user B keys, all placed at the FrontPanel location.
        /// </summary>
        private void UncheckMenu()
        {
            // The four system test entries use the same name suffixes as the ControlTile system
            // test group in RegisterPackage, but with the ControlTileTs300 prefix and without that
            // group's six leading NoFunctionId slots.
            FunctionGroup systemTestFunctions = new FunctionGroup("ControlTileTs300.SystemTestFunctions");
            systemTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.Redundancy.OCP",
                                            location: TileAssignerFunctionLocations.FrontPanel);
            systemTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.Power.On",
                                            location: TileAssignerFunctionLocations.FrontPanel);
            systemTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.Power.On.LED1",
                                            location: TileAssignerFunctionLocations.FrontPanel);
            systemTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.Power.On.LED2",
                                            location: TileAssignerFunctionLocations.FrontPanel);

            FunctionGroup userAKeyTestFunctions = new FunctionGroup("ControlTileTs300.UserAKeyTestFunctions");
            // Each key adds two entries, a NoFunctionId and then a UserAKeys test with argument1
            // set to the 1-based key number. With 4 keys the group holds 8 entries, and key 3's
            // test is the sixth. A count of zero or less adds nothing.
            for(int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserAGroupId); ++i)
            {
                userAKeyTestFunctions.AddFunction(NoFunctionId);
                userAKeyTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.UserAKeys",
                                                  argument1: i,
                                                  location: TileAssignerFunctionLocations.FrontPanel);
            }

            FunctionGroup userBKeyTestFunctions = new FunctionGroup("ControlTileTs300.UserBKeyTestFunctions");
            // Two UserBKeys.LED1 entries with argument1 values 1 and 5 come before the per-key
            // pairs, so every key's entries are shifted by two positions.
            userBKeyTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.UserBKeys.LED1", argument1: 1,
                                              location: TileAssignerFunctionLocations.FrontPanel);
            userBKeyTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.UserBKeys.LED1", argument1: 5,
                                              location: TileAssignerFunctionLocations.FrontPanel);
            // This loop has the same pattern as the user A loop: a NoFunctionId followed by a
            // UserBKeys test for key i. With 4 keys the group holds 2 + 8 = 10 entries.
            for(int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserBGroupId); ++i)
            {
                userBKeyTestFunctions.AddFunction(NoFunctionId);
                userBKeyTestFunctions.AddFunction("ControlTileTs300.TestPushSwitchFunction.UserBKeys",
                                                  argument1: i,
                                                  location: TileAssignerFunctionLocations.FrontPanel);
            }
        }
        /// <summary>
        /// Builds the ControlTile system and context groups and a user soft-key group. The soft-key
        /// group is sized by the Control512GroupId key count and registered with the soft-key group
        /// manager.
        /// </summary>
        private void UnregisterEmulator()
        {
            FunctionGroup systemFunctions = new FunctionGroup("ControlTile.SystemFunctions");
            // The brightness recall and store functions use the StateMachine location, not
            // FrontPanel, and each screen or surface pair is followed by a NoFunctionId slot.
            systemFunctions.AddFunction("RecallDefaultScreenBrightness",
                                        location: TileAssignerFunctionLocations.StateMachine);
            systemFunctions.AddFunction("StoreDefaultScreenBrightness",
                                        location: TileAssignerFunctionLocations.StateMachine);
            systemFunctions.AddFunction(NoFunctionId);
            systemFunctions.AddFunction("RecallDefaultSurfaceBrightness",
                                        location: TileAssignerFunctionLocations.StateMachine);
            systemFunctions.AddFunction("StoreDefaultSurfaceBrightness",
                                        location: TileAssignerFunctionLocations.StateMachine);
            systemFunctions.AddFunction(NoFunctionId);
            // This overload is called with positional arguments. ToggleActiveDsp uses Processor
            // regularity and the Ah location, while the other entries in the group use Global or
            // the named location default.
            systemFunctions.AddFunction("PressHold.ToggleActiveDsp", AssignerRegularity.Processor, 0, 0, TileAssignerFunctionLocations.Ah);
            systemFunctions.AddFunction(LedOnId);
            // The two PsuPowerStatus entries differ only in the fourth argument, 0 then 1, so the
            // same function name fills two consecutive slots.
            systemFunctions.AddFunction("PsuPowerStatus", AssignerRegularity.Global, 0, 0, TileAssignerFunctionLocations.FrontPanel);
            systemFunctions.AddFunction("PsuPowerStatus", AssignerRegularity.Global, 0, 1, TileAssignerFunctionLocations.FrontPanel);

            FunctionGroup contextFunctions = new FunctionGroup("ControlTile.ContextFunctions");
            // The first five context entries hold no named function: NoFunctionId and LedOffId
            // values in a fixed pattern, ahead of the FPAdaptor title, switch, label and encoder
            // functions.
            contextFunctions.AddFunction(NoFunctionId);
            contextFunctions.AddFunction(LedOffId);
            contextFunctions.AddFunction(LedOffId);
            contextFunctions.AddFunction(NoFunctionId);
            contextFunctions.AddFunction(LedOffId);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.Title",
                                         location: TileAssignerFunctionLocations.FrontPanel);

            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.TopLeftSwitch",
                                         location: TileAssignerFunctionLocations.FrontPanel);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.TopLeftLabel",
                                         location: TileAssignerFunctionLocations.FrontPanel);

            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.Encoder",
                                         location: TileAssignerFunctionLocations.FrontPanel);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.EncoderPress",
                                         location: TileAssignerFunctionLocations.FrontPanel);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.Encoder.Touch",
                                         location: TileAssignerFunctionLocations.FrontPanel);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.BottomLeftSwitch",
                                         location: TileAssignerFunctionLocations.FrontPanel);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.BottomLeftLabel",
                                         location: TileAssignerFunctionLocations.FrontPanel);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.BottomRightSwitch",
                                         location: TileAssignerFunctionLocations.FrontPanel);
            contextFunctions.AddFunction("ControlTile.Context.FPAdaptor.BottomRightLabel",
                                         location: TileAssignerFunctionLocations.FrontPanel);

            // Unlike the other groups, this one gets its id from a FunctionGroupSpecifier with
            // Global regularity and zero arguments, converted by ToFunctionGroupId from the group
            // name.
            SoftKeyFunctionGroup userFunctions = new SoftKeyFunctionGroup(
                new FunctionGroupSpecifier(AssignerRegularity.Global, 0, 0).ToFunctionGroupId("ControlTile.UserKeyFunctions"));
            // Each key adds three entries: a NoFunctionId, a soft-key label function and a
            // placeholder function, both taking the 1-based key number. With 8 keys the group
            // holds 24 entries.
            for(int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Control512GroupId); ++i)
            {
                userFunctions.AddFunction(NoFunctionId);
                userFunctions.AddSoftKeyLabelFunction(i);
                userFunctions.AddPlaceholderFunction(i);
            }
            // Registration happens only after the loop, so the manager receives the group with all
            // its per-key entries already added.
            SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(
                SoftKeyGroupId.Control512GroupId,
                userFunctions);
        }
        /// <summary>
        /// Builds the ControlTile test groups for system, context and user-key push switches and
        /// encoders, all at the FrontPanel location.
        /// </summary>
        private void RegisterPackage()
        {
            // Six NoFunctionId slots come before the four system push-switch tests, so the
            // Redundancy.OCP test is the seventh entry.
            FunctionGroup systemTestFunctions = new FunctionGroup("ControlTile.SystemTestFunctions");
            systemTestFunctions.AddFunction(NoFunctionId);
            systemTestFunctions.AddFunction(NoFunctionId);
            systemTestFunctions.AddFunction(NoFunctionId);
            systemTestFunctions.AddFunction(NoFunctionId);
            systemTestFunctions.AddFunction(NoFunctionId);
            systemTestFunctions.AddFunction(NoFunctionId);
            systemTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Redundancy.OCP",
                                            location: TileAssignerFunctionLocations.FrontPanel);
            systemTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Power.On",
                                            location: TileAssignerFunctionLocations.FrontPanel);
            systemTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Power.On.LED1",
                                            location: TileAssignerFunctionLocations.FrontPanel);
            systemTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Power.On.LED2",
                                            location: TileAssignerFunctionLocations.FrontPanel);

            FunctionGroup contextTestFunctions = new FunctionGroup("ControlTile.ContextTestFunctions");
            // The context test sequence mixes push-switch and encoder tests with NoFunctionId
            // gaps. TopLeft.LED1 is first, and the TopLeft switch is seventh, after five empty
            // slots.
            contextTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Context.TopLeft.LED1",
                                             location: TileAssignerFunctionLocations.FrontPanel);
            contextTestFunctions.AddFunction(NoFunctionId);
            contextTestFunctions.AddFunction(NoFunctionId);
            contextTestFunctions.AddFunction(NoFunctionId);
            contextTestFunctions.AddFunction(NoFunctionId);
            contextTestFunctions.AddFunction(NoFunctionId);
            contextTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Context.TopLeft",
                                             location: TileAssignerFunctionLocations.FrontPanel);
            contextTestFunctions.AddFunction(NoFunctionId);
            // The three encoder tests (rotation, switch and touch) sit in consecutive slots
            // between the TopLeft and BottomLeft push-switch tests.
            contextTestFunctions.AddFunction("ControlTile.TestEncoderFunction.Context.Encoder",
                                             location: TileAssignerFunctionLocations.FrontPanel);
            contextTestFunctions.AddFunction("ControlTile.TestEncoderFunction.Context.Encoder.Switch",
                                             location: TileAssignerFunctionLocations.FrontPanel);
            contextTestFunctions.AddFunction("ControlTile.TestEncoderFunction.Context.Encoder.Touch",
                                             location: TileAssignerFunctionLocations.FrontPanel);

            contextTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Context.BottomLeft",
                                             location: TileAssignerFunctionLocations.FrontPanel);
            contextTestFunctions.AddFunction(NoFunctionId);
            contextTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.Context.BottomRight",
                                             location: TileAssignerFunctionLocations.FrontPanel);
            contextTestFunctions.AddFunction(NoFunctionId);

            FunctionGroup userKeyTestFunctions = new FunctionGroup("ControlTile.UserKeyTestFunctions");
            // This loop reads the same Control512GroupId count as the soft-key group in
            // UnregisterEmulator. For each key it adds a User.LED1 test, a NoFunctionId and a User
            // test, so 8 keys give 24 entries.
            for(int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Control512GroupId); ++i)
            {
                userKeyTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.User.LED1",
                                                 argument1: i,
                                                 location: TileAssignerFunctionLocations.FrontPanel);
                userKeyTestFunctions.AddFunction(NoFunctionId);
                userKeyTestFunctions.AddFunction("ControlTile.TestPushSwitchFunction.User",
                                                 argument1: i,
                                                 location: TileAssignerFunctionLocations.FrontPanel);
            }
        }
    }
}
