/*
 * Constructs a fixed set of special assigner functions in one pass. These are the follow-channel
 * and query-follow-channel switches with their detail counterparts, a showfile-stored external
 * screen selection group, soft key functions, rotary encoder scroll and select functions, and
 * press-hold and AND switches for saving. Apart from the screen selection group, no created object
 * is held in a variable. The caller decides where setup-menu items live through
 * setupMenuFuncLocation.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.Functions;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.Frontpanel.Broadcast
{
  public static class SpecialFunctionBuilder
  {
    public static void Build(AssignerFunctionLocation setupMenuFuncLocation)
    {
      #region Follow the channel - quick control 

      // The stored switch and the InvertSwitch built over it both pass true. The InvertSwitch
      // refers to FollowChannel by name and appears at Centre as FollowDetail with its own
      // legends.
      new StoredSwitchFunction("FollowChannel", AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "FC", "Follow Channel" }, true);
      new InvertSwitch("FollowChannel", AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, "FollowDetail", new[] { "FD", "Follow Detail" }, true, AssignerFunctionLocation.Centre);
      
      // Same pattern for the query pair, QueryFollowChannel and QueryFollowDetail.
      new StoredSwitchFunction("QueryFollowChannel", AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "QFC", "Query Follow Channel" }, true);
      new InvertSwitch("QueryFollowChannel", AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, "QueryFollowDetail", new[] { "QFD", "Query Follow Detail" }, true, AssignerFunctionLocation.Centre);

      #endregion

      #region External Screen Selector

      var selectScreenFuncs = new NamedSwitchSelectionGroup(NamedSwitchSelectionGroup.FunctionStorageType.Showfile, true);

      // Overview is the only entry added with the flag set to true; the other three pass false,
      // and all four use the Off base colour.
      selectScreenFuncs.AddSelectionFunction("SelectOverviewScreen", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "OV", "External Screen: Overview" }, true, LedColourType.Off);
      selectScreenFuncs.AddSelectionFunction("SelectAutomationScreen", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "AT", "External Screen: Automation" }, false, LedColourType.Off);
      selectScreenFuncs.AddSelectionFunction("SelectEffectsScreen", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "FX", "External Screen: Effects" }, false, LedColourType.Off);
      selectScreenFuncs.AddSelectionFunction("SelectSetupScreen", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "SU", "External Screen: Setup" }, false, LedColourType.Off);
      #endregion

      #region SoftKeys
      // These soft key functions are identified only by a FunctionId, with no regularity or
      // location arguments.
      new SoftKeyReplacementsTallyFunction(new FunctionId("CurrentSoftKeyFunctionReplacements"));
      new SoftKeySwapperAssignerFunction(new FunctionId("SoftKeySwapper"));

      new SoftKeyRenameAssignerFunction(new FunctionId("SoftKeyRenamer"));
      #endregion

      #region Rotary encoder paged control functions
      
      // The scroll and select functions pair up by suffix (Name, Eyeconix and Color). All of them
      // pass 0 as their second argument and use the soft key 5 regularity.
      new UpDownScrollFunction("ScrollName", 0, AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular);
      new UpDownScrollFunction("ScrollEyeconix", 0, AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular);
      new UpDownScrollFunction("ScrollColor", 0, AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular);

      // One legends array is shared by all three select functions.
      string[] selectLegends = { "Sel", "Select" };
      new LedOnOffFunction("SelectName", 0, AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular, selectLegends);
      new LedOnOffFunction("SelectEyeconix", 0, AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular, selectLegends);
      new LedOnOffFunction("SelectColor", 0, AssignerRegularity.OnSoftKey5, AssignerRegularityHelper.MinimumRegular, selectLegends);

      #endregion

      #region Shift functions 

      // SurfaceLock and ShowfileSave go to the caller's setup menu location, while StoreMix is
      // fixed to Channels.
      new PressHoldSwitch("SurfaceLock", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, setupMenuFuncLocation, "SurfaceLockSwitch", false, false);
      new PressHoldSwitch("ShowfileSave", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, setupMenuFuncLocation, "ShowfileSaveSwitch", false, false);
      new PressHoldSwitch("StoreMix", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, AssignerFunctionLocation.Channels, "StoreMixSwitch", false, false);

      // Each AND switch lists two network function ids: a full setup screen page item at Centre
      // and a function of the same name at the setup menu location. Here those are
      // ScreenPageFullSetupItem.Showfiles and ShowfileSaveAs.
      new AndSwitchFunction("ShowfileSaveAs", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "SvAs", "Showfile Save As" }, new[] { new NetworkFunctionId("ScreenPageFullSetupItem.Showfiles", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, AssignerFunctionLocation.Centre), new NetworkFunctionId("ShowfileSaveAs", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, setupMenuFuncLocation), }, false, false, LedColourType.Off, false);
      // Mirrors the save-as switch for mix passes, using ScreenPageFullSetupItem.MixPass and
      // MixPassStoreAs.
      new AndSwitchFunction("MixPassStoreAs", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new[] { "StAs", "Mix Pass Store As" }, new[] { new NetworkFunctionId("ScreenPageFullSetupItem.MixPass", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, AssignerFunctionLocation.Centre), new NetworkFunctionId("MixPassStoreAs", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, setupMenuFuncLocation) }, false, false, LedColourType.Off, false);
      #endregion
    }
  }
}
