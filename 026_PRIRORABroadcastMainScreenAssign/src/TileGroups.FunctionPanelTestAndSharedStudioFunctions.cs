/*
 * Builds nested FunctionGroup trees of test functions for a tile type, plus a shared studio
 * monitor group for each view specifier. ViewReference derives group ids from the tile type's name
 * plus fixed suffixes and fills each group with AddFunction calls. NoFunctionId and LedOffId fill
 * positions between real entries, so the order of the calls sets each entry's place.
 * IncreaseDirectory repeats one small swap group with a nested level group once per specifier from
 * GetFunctionGroupSpecifiers. Both methods rely on helpers and placeholder ids inherited from
 * GroupBuilder.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// FunctionGroup defines for tiles.
    /// </summary>
    public partial class TileGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the test-function tree for one tile type. Only FocusFaderFunctionPanel and
        /// MasterFaderFunctionPanel are accepted; any other value throws, but only after every group below
        /// has been built, so the check does not stop the work.
        /// </summary>
        private void ViewReference(TileType captionSet)
        {
            // Every ToFunctionGroupId call below goes through this one specifier, so all groups
            // made that way share the View regularity, seat 0 and sub-seat 0.
            FunctionGroupSpecifier specifier = new FunctionGroupSpecifier(AssignerRegularity.View, seatId:0, subSeat:0);

            // The enum concatenates by name, so FocusFaderFunctionPanel yields the id text
            // "FocusFaderFunctionPanel.TestFunctions"; the other groups follow the same pattern.
            FunctionGroup viewReference = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".TestFunctions"));

            FunctionGroup testStudio = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".TestFunctions.Studio"));

            viewReference.AddFunctionGroup(testStudio);

            // Adds one function name four times, told apart only by index 0 to 3, before the swap
            // group is attached below.
            for (int index = 0; index < 4; index++)
                testStudio.AddFunction(captionSet + ".Studio.TestPushSwitchFunction.Call",  index: index);

            // The swap group becomes the studio group's child after its four indexed Call entries,
            // and it then receives its own entries.
            FunctionGroup testSwap = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".Studio.SwapGroup"));
            testStudio.AddFunctionGroup(testSwap);

            testSwap.AddFunction(captionSet + ".Studio.TestPushSwitchFunction.Cut");

            testSwap.AddFunction(captionSet + ".Studio.TestEncoderFunction.Encoder.LED1");

            // The placeholder takes the position between the encoder LED1 entry and Talk, keeping
            // Talk fourth in the group.
            testSwap.AddFunction(NoFunctionId);

            testSwap.AddFunction(captionSet + ".Studio.TestPushSwitchFunction.Talk");


            // Nested inside the swap group, so the encoder, switch and touch entries sit one level
            // below Cut, LED1 and Talk.
            FunctionGroup monitorEncoder = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".TestFunctions.Monitor.Encoder"));
            testSwap.AddFunctionGroup(monitorEncoder);

            monitorEncoder.AddFunction(captionSet + ".Studio.TestEncoderFunction.Encoder");
            monitorEncoder.AddFunction(captionSet + ".Studio.TestEncoderFunction.Encoder.Switch");
            monitorEncoder.AddFunction(captionSet + ".Studio.TestEncoderFunction.Encoder.Touch");


            // Second child of the root, beside the studio group.
            FunctionGroup testMonitor = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".TestFunctions.Monitor"));

            viewReference.AddFunctionGroup(testMonitor);

            //Function group for test monitor swap group
            FunctionGroup testMonitorSwapGroup =
                new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".TestFunctions.Monitor.SwapGroup"));

            testMonitor.AddFunctionGroup(testMonitorSwapGroup);
            // Unlike the studio entries, which are added by plain name, these are wrapped in
            // NetworkFunctionId with the View regularity given explicitly.
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Rev", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Phase", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Pfl", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Ex1", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.St", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.M", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Alt", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Ex2", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Dim", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestPushSwitchFunction.Cut", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestEncoderFunction.Main.Encoder.LED1", AssignerRegularity.View));
            // The placeholder separates the LED1 entry from the three main encoder entries that
            // follow.
            testMonitorSwapGroup.AddFunction(NoFunctionId);
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestEncoderFunction.Main.Encoder", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestEncoderFunction.Main.Encoder.Switch", AssignerRegularity.View));
            testMonitorSwapGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestEncoderFunction.Main.Encoder.Touch", AssignerRegularity.View));

            //Function group for test monitor misc group
            FunctionGroup testMonitorMiscGroup =
                new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".TestFunctions.Monitor.Misc"));

            // The misc group hangs under the swap group, not directly under testMonitor, and its
            // first entry is a placeholder.
            testMonitorSwapGroup.AddFunctionGroup(testMonitorMiscGroup);
            testMonitorMiscGroup.AddFunction(NoFunctionId);
            testMonitorMiscGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestEncoderFunction.Misc.Encoder", AssignerRegularity.View));
            testMonitorMiscGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestEncoderFunction.Misc.Encoder.Switch", AssignerRegularity.View));
            testMonitorMiscGroup.AddFunction(new NetworkFunctionId(captionSet + ".Monitor.TestEncoderFunction.Misc.Encoder.Touch", AssignerRegularity.View));


            // Third and last child of the root group built in this method.
            FunctionGroup testFocusFaderGroup = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".TestFunctions.MasterTile.FocusFader"));

            viewReference.AddFunctionGroup(testFocusFaderGroup);

            testFocusFaderGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction", AssignerRegularity.View));
            testFocusFaderGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction", AssignerRegularity.View));
            testFocusFaderGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.BackstopPfl", AssignerRegularity.View));
            testFocusFaderGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.Pfl", AssignerRegularity.View));
            testFocusFaderGroup.AddFunction(NoFunctionId);


            // A separate group whose id omits the ".TestFunctions" part; it starts with Afl and a
            // placeholder before the nested query group.
            FunctionGroup testFocusFaderFunctionsGroup = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".FocusFaderTestFunctions"));

            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.Afl", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(NoFunctionId);

            // Query group plus a nested content group, two levels under this group, with the Q
            // entries in the innermost one.
            FunctionGroup testFocusFaderFunctionsQueryGroup = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".Focus.TestPushSwitchFunction.Query"));

            testFocusFaderFunctionsGroup.AddFunctionGroup(testFocusFaderFunctionsQueryGroup);

            FunctionGroup testFocusFaderFunctionsQueryGroupContent = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + ".Focus.TestPushSwitchFunction.Query.Content"));

            testFocusFaderFunctionsQueryGroup.AddFunctionGroup(testFocusFaderFunctionsQueryGroupContent);

            testFocusFaderFunctionsQueryGroupContent.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.Q", AssignerRegularity.View));
            testFocusFaderFunctionsQueryGroupContent.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.Q", AssignerRegularity.View));


            // BuildStowedPrimaryPageCellFunctions puts the Lock LED1 entry into this group between the nested query group
            // and the fillers that follow. Its place in the call order decides where it sits among
            // the entries.
            BuildStowedPrimaryPageCellFunctions(testFocusFaderFunctionsGroup, new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.Lock.LED1", AssignerRegularity.View));

            // Once the Lock LED1 entry is in place, these calls add two placeholders, Mute, and
            // two more placeholders, in that order.
            testFocusFaderFunctionsGroup.AddFunction(NoFunctionId);
            testFocusFaderFunctionsGroup.AddFunction(NoFunctionId);
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.Mute", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(NoFunctionId);
            testFocusFaderFunctionsGroup.AddFunction(NoFunctionId);
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction.AutoMix", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction.AutoMixGate", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction.Signal", AssignerRegularity.View));
            // LedOffId entries split the list into runs: AutoMix, AutoMixGate and Signal; then
            // Comp1 and Gate1; then Comp2, Gate2 and BackstopPfl.
            testFocusFaderFunctionsGroup.AddFunction(LedOffId);
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction.Comp1", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction.Gate1", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(LedOffId);
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction.Comp2", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestFaderFunction.Gate2", AssignerRegularity.View));
            testFocusFaderFunctionsGroup.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.BackstopPfl", AssignerRegularity.View));

            //Focus fader setup test functions
            FunctionGroup focusFaderSetupTestFunctions = new FunctionGroup(captionSet + ".FocusFaderSetupTestFunctions", AssignerRegularity.View);
            // Built from a name and regularity passed straight to the constructor rather than
            // through the specifier; it holds a placeholder, then Lock.
            focusFaderSetupTestFunctions.AddFunction(NoFunctionId);
            focusFaderSetupTestFunctions.AddFunction(new NetworkFunctionId(captionSet + ".Focus.TestPushSwitchFunction.Lock", AssignerRegularity.View));

            // The suffix has no leading dot, so for MasterFaderFunctionPanel the id text is
            // "MasterFaderFunctionPanelFaderSetupTestPerModeFunctions".
            FunctionGroup focusFaderSetupTestPerModeFunctions = new FunctionGroup(specifier.ToFunctionGroupId(captionSet + "FaderSetupTestPerModeFunctions"));
            focusFaderSetupTestFunctions.AddFunctionGroup(focusFaderSetupTestPerModeFunctions);

            // Both Call entries are added by plain name and come after Lock, because the nested
            // group is attached after the two direct entries.
            focusFaderSetupTestPerModeFunctions.AddFunction(captionSet + ".Focus.TestPushSwitchFunction.Call");
            focusFaderSetupTestPerModeFunctions.AddFunction(captionSet + ".Focus.TestPushSwitchFunction.Call");

            //User C key test functions
            FunctionGroup userCKeyTestFunctions = new FunctionGroup(captionSet + ".UserCKeyTestFunctions",
                                                                    AssignerRegularity.View);

            // Two LED1 entries with indices 1 and 5 come first, ahead of the soft key pairs.
            userCKeyTestFunctions.AddFunction(captionSet + ".TestPushSwitchFunction.UserCKeys.LED1", index: 1);
            userCKeyTestFunctions.AddFunction(captionSet + ".TestPushSwitchFunction.UserCKeys.LED1", index: 5);

            // Runs from 1 to the soft key count inclusive, and each pass adds a placeholder and
            // then the indexed key; with a count of 4 the group ends with 2 + 8 = 10 entries.
            for (int softkeyIndex = 1; softkeyIndex <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserCGroupId); softkeyIndex++)
            {
                userCKeyTestFunctions.AddFunction(NoFunctionId);
                userCKeyTestFunctions.AddFunction(captionSet + ".TestPushSwitchFunction.UserCKeys", index: softkeyIndex);
            }

            // FocusFaderFunctionPanel needs nothing more; MasterFaderFunctionPanel also calls
            // UncheckMenu; any other value throws with the parameter name "tiletype".
            switch (captionSet)
            {
                case TileType.FocusFaderFunctionPanel:
                    break;
                case TileType.MasterFaderFunctionPanel:
                    UncheckMenu();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("tiletype", captionSet, null);
            }
        }

        /// <summary>
        /// Builds the shared studio swap group once for each view specifier, with the same entries
        /// every time.
        /// </summary>
        private void IncreaseDirectory()
        {
            // Ids come from each specifier in turn, so every pass makes its own group under the
            // same fixed name text.
            foreach (var specifier in GetFunctionGroupSpecifiers(AssignerRegularity.Views))
            {
                FunctionGroup swapGroup = new FunctionGroup(specifier.ToFunctionGroupId("Ts300MasterTile.SharedFunctions.Studio.SwapGroup"));

                // Entries here are added by plain name with the Monitor location, in order: cut
                // state, a placeholder, route name, then talkback state.
                swapGroup.AddFunction("StudioMonitorCutState", location: AssignerFunctionLocation.Monitor);

                swapGroup.AddFunction(NoFunctionId);
                swapGroup.AddFunction("StudioMonitorRouteName", location: AssignerFunctionLocation.Monitor);

                swapGroup.AddFunction("Momentary.StudioMonitorTalkbackState", location: AssignerFunctionLocation.Monitor);

                // The level group is attached after the swap group's four entries; it holds the
                // monitor level followed by two placeholders.
                FunctionGroup levelGroup = new FunctionGroup(specifier.ToFunctionGroupId("Ts300MasterTile.SharedFunctions.Studio.Encoder.Level"));
                swapGroup.AddFunctionGroup(levelGroup);

                levelGroup.AddFunction("StudioMonitorMonitorLevel", location: AssignerFunctionLocation.Monitor);
                levelGroup.AddFunction(NoFunctionId);
                levelGroup.AddFunction(NoFunctionId);
            }

        }

    }
}
