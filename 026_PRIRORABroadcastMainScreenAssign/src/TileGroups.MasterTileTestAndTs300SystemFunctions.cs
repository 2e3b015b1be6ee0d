/*
 * Builds trees of assigner function groups. One method nests the master-tile test functions:
 * studio tiles, user keys, monitor, automation, cue navigation, focus and master faders, mute
 * groups and user-key encoders. The other sets up the TS300 control tile's system functions and
 * two soft-key groups. Each tree is built by creating a FunctionGroup, linking it under a parent
 * with AddFunctionGroup and appending entries with AddFunction in a fixed sequence. The methods
 * share no state: the first reads sessionHeader and a soft-key count, and the second hands its
 * soft-key groups to the SoftKeyFunctionGroupManager instance.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.DisplayUtils;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
  public partial class TileGroups : GroupBuilder
  {
    /// <summary>
    /// Builds the master-tile test hierarchy top-down: each child group is linked to its parent
    /// right after it is created and is then filled. Loops repeat one layout per studio tile, per
    /// fader mode, per mute group and per user key.
    /// </summary>
    private void ReplaceComponent()
    {
      // Shared specifier, built with Complete regularity and 0, 0, from which ToFunctionGroupId
      // derives the group ids below. Groups built with the string constructor pass Complete, 0 and
      // an index themselves instead.
      var master = new FunctionGroupSpecifier(AssignerRegularity.Complete, 0, 0);

      // Root of the main test tree. The studio tiles, Monitor, CueNav and the first-loop fader
      // groups hang off it, alongside the arrow, automation and Go LED functions added straight
      // onto it.
      var masterTestFunctions = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions"));

      // Four studio tiles with indices 0 to 3. The index goes into ToFunctionGroupId, so each tile
      // and its encoder subgroup get their own id; for example, i = 2 gives the Studio and
      // Monitor.Encoder ids with index 2.
      for (var i = 0; i < 4; i++)
      {
        var studioTile = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions.Studio", i));
        masterTestFunctions.AddFunctionGroup(studioTile);

        // Each tile holds Cut, the encoder LED1, an empty NoFunctionId entry and Talk, in that
        // sequence. These ids are plain strings rather than NetworkFunctionId values with an
        // explicit regularity.
        studioTile.AddFunction("MasterTile.Studio.TestPushSwitchFunction.Cut");
        studioTile.AddFunction("MasterTile.Studio.TestEncoderFunction.Encoder.LED1");
        studioTile.AddFunction(NoFunctionId);
        studioTile.AddFunction("MasterTile.Studio.TestPushSwitchFunction.Talk");

        // Nested under the studio tile and holding that tile's encoder value, switch and touch
        // entries.
        var monitorEncoders = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions.Monitor.Encoder", i));
        studioTile.AddFunctionGroup(monitorEncoders);

        monitorEncoders.AddFunction("MasterTile.Studio.TestEncoderFunction.Encoder");
        monitorEncoders.AddFunction("MasterTile.Studio.TestEncoderFunction.Encoder.Switch");
        monitorEncoders.AddFunction("MasterTile.Studio.TestEncoderFunction.Encoder.Touch");
      }

      // User-key arrows attached directly to the root: the left and right switches, plus two LED
      // entries for the right arrow.
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestPushSwitchFunction.ArrowLeft", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestPushSwitchFunction.ArrowRight", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestPushSwitchFunction.ArrowRight.LED1", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestPushSwitchFunction.ArrowRight.LED2", AssignerRegularity.Complete));
      

      var monitor = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions.Monitor"));
      masterTestFunctions.AddFunctionGroup(monitor);

      // SwapGroup sits one level below Monitor. It holds ten monitor push switches, then the main
      // encoder LED, an empty entry, and the main encoder value, switch and touch.
      var swapGroup = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions.Monitor.SwapGroup"));
      monitor.AddFunctionGroup(swapGroup);

      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Rev", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Phase", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Pfl", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Ex1", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.St", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.M", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Alt", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Ex2", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Dim", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestPushSwitchFunction.Cut", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Main.Encoder.LED1", AssignerRegularity.Complete));
      // Empty entry kept between the main encoder LED and the main encoder value.
      swapGroup.AddFunction(NoFunctionId);
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Main.Encoder", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Main.Encoder.Switch", AssignerRegularity.Complete));
      swapGroup.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Main.Encoder.Touch", AssignerRegularity.Complete));

      // Misc encoder group nested inside SwapGroup, giving the path root, Monitor, SwapGroup,
      // Misc.
      var monitorOtherEncoders = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions.Monitor.Misc"));
      swapGroup.AddFunctionGroup(monitorOtherEncoders);

      monitorOtherEncoders.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Misc.Encoder.LED1", AssignerRegularity.Complete));
      monitorOtherEncoders.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Misc.Encoder", AssignerRegularity.Complete));
      monitorOtherEncoders.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Misc.Encoder.Switch", AssignerRegularity.Complete));
      monitorOtherEncoders.AddFunction(new NetworkFunctionId("MasterTile.Monitor.TestEncoderFunction.Misc.Encoder.Touch", AssignerRegularity.Complete));
     
      
      // Automation switches go straight onto the root. Group is added twice, so two consecutive
      // entries carry the same id.
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Group", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Group", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Abs", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Rel", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Preview", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.New", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Auto", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Home", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Store", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Undo", AssignerRegularity.Complete));

      // Up, Down and Go get their own CueNav subgroup, while the two Go LEDs that follow are added
      // to the root.
      var cueNav = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions.CueNav"));
      masterTestFunctions.AddFunctionGroup(cueNav);

      cueNav.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Up", AssignerRegularity.Complete));
      cueNav.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Down", AssignerRegularity.Complete));
      cueNav.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Go", AssignerRegularity.Complete));

      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Go.LED1", AssignerRegularity.Complete));
      masterTestFunctions.AddFunction(new NetworkFunctionId("MasterTile.Automation.TestPushSwitchFunction.Go.LED2", AssignerRegularity.Complete));


      // Two passes build the same layout for two fader modes: op 0 selects MasterTile.Focus and op
      // 1 selects MasterTile.Master. For op 0 the group name becomes
      // MasterTile.TestFunctions.MasterTile.FocusFader and the first function becomes
      // MasterTile.Focus.TestFaderFunction.
      for (var op = 0; op < 2; op++)
      {
        var mode = op == 0 ? "MasterTile.Focus" : "MasterTile.Master";
        var faderTiles = new FunctionGroup(master.ToFunctionGroupId("MasterTile.TestFunctions." + mode + "Fader"));
        masterTestFunctions.AddFunctionGroup(faderTiles);

        // The fader function is added twice, then BackstopPfl, Pfl and an empty entry, making five
        // entries per mode.
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction", AssignerRegularity.Complete));
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction", AssignerRegularity.Complete));
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.BackstopPfl", AssignerRegularity.Complete));
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.Pfl", AssignerRegularity.Complete));
        faderTiles.AddFunction(NoFunctionId);
      }
      // Separate mute tree: the top group holds a parent group, which holds
      // MuteSwitchesTestFunctions; the loop below adds one group per mute group into it.
      var fakeMuteSwitchFunctionGroup1 = new FunctionGroup(master.ToFunctionGroupId("MasterTile.MuteTestFunctions"));
      var muteSwitchesParent = new FunctionGroup(master.ToFunctionGroupId("MasterTile.MuteSwitchesTestFunctionsParent"));
      fakeMuteSwitchFunctionGroup1.AddFunctionGroup(muteSwitchesParent);
      var muteSwitches = new FunctionGroup(master.ToFunctionGroupId("MasterTile.MuteSwitchesTestFunctions"));
      muteSwitchesParent.AddFunctionGroup(muteSwitches);

      // Runs from 1 to sessionHeader inclusive, so it adds nothing when sessionHeader is below 1.
      // With sessionHeader = 3 it adds indices 1, 2 and 3.
      for (var i = 1; i <= sessionHeader; i++)
      {
        // Built from a name string plus Complete, 0 and the 1-based index i rather than through
        // master, so each mute group's ids differ only by i.
        var muteSwitchTestFunctionGroup = new FunctionGroup("MasterTile.MuteSwitchTestFunctions", AssignerRegularity.Complete, 0, i);
        muteSwitches.AddFunctionGroup(muteSwitchTestFunctionGroup);
        var muteSwitch = new FunctionGroup("MuteGroupMasterTestFunction", AssignerRegularity.Complete, 0, i);
        muteSwitchTestFunctionGroup.AddFunctionGroup(muteSwitch);

        // Each mute group gets the Group switch twice, both with the same index i.
        muteSwitch.AddFunction(new NetworkFunctionId("MasterTile.Groups.TestPushSwitchFunction.Group", AssignerRegularity.Complete, 0, i));
        muteSwitch.AddFunction(new NetworkFunctionId("MasterTile.Groups.TestPushSwitchFunction.Group", AssignerRegularity.Complete, 0, i));

      }

      for (var op = 0; op < 2; op++)
      {
        var mode = op == 0 ? "MasterTile.Focus" : "MasterTile.Master";
        // Second pass over the two modes builds a fuller fader group per mode, for example
        // MasterTile.FocusFaderTestFunctions when op is 0.
        var faderTiles = new FunctionGroup(master.ToFunctionGroupId(mode + "FaderTestFunctions"));

        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.Afl", AssignerRegularity.Complete));
        faderTiles.AddFunction(NoFunctionId);

        // Query holds Content, which holds the Q switch twice. Both sit inside the mode's fader
        // group.
        var query = new FunctionGroup(master.ToFunctionGroupId(mode + "FaderTestFunctions.Query"));
        faderTiles.AddFunctionGroup(query);
        var content = new FunctionGroup(master.ToFunctionGroupId(mode + "FaderTestFunctions.Query.Content"));
        query.AddFunctionGroup(content);
        content.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.Q", AssignerRegularity.Complete));
        content.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.Q", AssignerRegularity.Complete));

        // led
        BuildStowedPrimaryPageCellFunctions(faderTiles, new NetworkFunctionId(mode + ".TestPushSwitchFunction.Q.LED1", AssignerRegularity.Complete));
        
        
        // Appended after the call that receives the Q LED1 id: two empties, Mute, two more
        // empties, then AutoMix and AutoMixGate.
        faderTiles.AddFunction(NoFunctionId);
        faderTiles.AddFunction(NoFunctionId);

        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.Mute", AssignerRegularity.Complete));
        faderTiles.AddFunction(NoFunctionId);
        faderTiles.AddFunction(NoFunctionId);
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction.AutoMix", AssignerRegularity.Complete));
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction.AutoMixGate", AssignerRegularity.Complete));

        // Two rows of dynamics entries. The first is Signal, LedOffId, Comp1, Gate1; the second is
        // LedOffId, Comp2, Gate2; BackstopPfl then closes the group.
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction.Signal", AssignerRegularity.Complete));
        faderTiles.AddFunction(LedOffId);
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction.Comp1", AssignerRegularity.Complete));
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction.Gate1", AssignerRegularity.Complete));


        faderTiles.AddFunction(LedOffId);
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction.Comp2", AssignerRegularity.Complete));
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestFaderFunction.Gate2", AssignerRegularity.Complete));
        faderTiles.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.BackstopPfl", AssignerRegularity.Complete));

        // Setup group for the mode, built from a name string with Complete, 0, 0. It holds an
        // empty entry, Lock, and a per-mode subgroup that holds Call twice as plain string ids.
        var setupTestFunctions = new FunctionGroup(mode + "FaderSetupTestFunctions", AssignerRegularity.Complete, 0, 0);
        setupTestFunctions.AddFunction(NoFunctionId);
        setupTestFunctions.AddFunction(new NetworkFunctionId(mode + ".TestPushSwitchFunction.Lock", AssignerRegularity.Complete));
        var perModeSetupTestFunctions = new FunctionGroup(master.ToFunctionGroupId(mode + "FaderSetupTestPerModeFunctions"));
        setupTestFunctions.AddFunctionGroup(perModeSetupTestFunctions);
        perModeSetupTestFunctions.AddFunction(mode + ".TestPushSwitchFunction.Call");
        perModeSetupTestFunctions.AddFunction(mode + ".TestPushSwitchFunction.Call");
      }

      // One group for all user keys. Each key adds six entries: the encoder LED, two empties, then
      // the encoder value, switch and touch, each tagged with the key's 1-based index i.
      var userKeyFunctionGroup = new FunctionGroup("MasterTile.UserKeyTestFunctions", AssignerRegularity.Complete, 0, 0);
      // The bound is the soft-key count for Ts300UserAGroupId. With four keys the group gets 24
      // entries, using indices 1 to 4.
      for (int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserAGroupId); i++)
      {
        userKeyFunctionGroup.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestEncoderFunction.Encoder.LED1", AssignerRegularity.Complete, 0, i));
        userKeyFunctionGroup.AddFunction(NoFunctionId);
        userKeyFunctionGroup.AddFunction(NoFunctionId);
        userKeyFunctionGroup.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestEncoderFunction.Encoder", AssignerRegularity.Complete, 0, i));
        userKeyFunctionGroup.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestEncoderFunction.Encoder.Switch", AssignerRegularity.Complete, 0, i));
        userKeyFunctionGroup.AddFunction(new NetworkFunctionId("MasterTile.UserKeys.TestEncoderFunction.Encoder.Touch", AssignerRegularity.Complete, 0, i));
      }
    }

    /// <summary>
    /// Builds the TS300 control tile's system functions, then two soft-key groups. Each soft-key
    /// group is handed to the shared SoftKeyFunctionGroupManager instance under a soft-key group id
    /// once it is filled.
    /// </summary>
    private void NavigateDevice()
    {
      var baseFunctionGroup = new FunctionGroup("ControlTileTs300.SystemFunctions", AssignerRegularity.Complete, 0, 0);
      // The press-and-hold DSP toggle uses Event regularity and an explicit
      // AssignerFunctionLocation, unlike the Complete entries around it. A constant LED-on entry
      // follows it.
      baseFunctionGroup.AddFunction("PressHold.ToggleActiveDsp", AssignerRegularity.Event, 0, 0, AssignerFunctionLocation.Digico);
      baseFunctionGroup.AddFunction(LedOnId);
      // Two power-supply status entries with the same name, told apart only by the last index
      // argument, 0 and 1.
      baseFunctionGroup.AddFunction("PsuPowerStatus", AssignerRegularity.Complete, 0, 0);
      baseFunctionGroup.AddFunction("PsuPowerStatus", AssignerRegularity.Complete, 0, 1);

      // Specifier with Complete, 0, 0 from which both soft-key group ids below are derived.
      var navigate = new FunctionGroupSpecifier(AssignerRegularity.Complete, 0, 0);

      var aKeyFunctionGroup = new SoftKeyFunctionGroup(navigate.ToFunctionGroupId("ControlTileTs300.UserAKeyFunctions"));

      // Each soft key contributes a label and then a placeholder, both tagged with the 1-based key
      // number, so n keys give n label/placeholder pairs in that order.
      for (int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserBGroupId); i++)
      {
        aKeyFunctionGroup.AddSoftKeyLabelFunction(i);
        aKeyFunctionGroup.AddPlaceholderFunction(i);
      }

      // Registered under Ts300UserBGroupId, the same id whose key count bounded the loop above.
      SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(SoftKeyGroupId.Ts300UserBGroupId, aKeyFunctionGroup);

      // Starts with two empty entries ahead of the key pairs. Its loop bound and its registration
      // both use Ts300UserCGroupId.
      var bKeyFunctionGroup = new SoftKeyFunctionGroup(navigate.ToFunctionGroupId("ControlTileTs300.UserBKeyFunctions"));
      bKeyFunctionGroup.AddFunction(NoFunctionId);
      bKeyFunctionGroup.AddFunction(NoFunctionId);


      for (int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserCGroupId); i++)
      {
        bKeyFunctionGroup.AddSoftKeyLabelFunction(i);
        bKeyFunctionGroup.AddPlaceholderFunction(i);
      }

      // Registered once both leading empties and every label/placeholder pair are in place; with
      // three keys that is two empties followed by three pairs.
      SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(SoftKeyGroupId.Ts300UserCGroupId, bKeyFunctionGroup);
    }
  }
}
