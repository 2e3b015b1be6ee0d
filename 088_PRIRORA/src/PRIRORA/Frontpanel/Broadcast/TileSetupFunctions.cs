/*
 * Creates the tile setup functions in a fixed order: screen follow select, channel tile LCD
 * display type, keypad lock, tile calibration state and disable PFL. It then creates fader feel,
 * one path lock function per group clear switch regular, the optional hibernation and tile screen
 * saver functions, and finally show path name. Where a starting value is passed, it is set here,
 * such as the Title LCD view and Medium fader feel.
 */
using System.Linq;
using Frontpanel.Broadcast;
using Options;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.ScreenSaver;

namespace PRIRORA.Frontpanel.Broadcast
{
  public static class TileSetupFunctions
  {
    public static void MakeFunctions()
    {

      //// ScreenFollowSelect function - on this console we use a Legends function which is really a combined ScreenFollow and SelectAssignment /////
      new ScreenFollowSelectStateFunction("ScreenFollowSelectMode", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex);

      // Starts with PathLabelLcd.Title as its value.
      new ChanTileBitmapDisplayShowFunction("ChanTileLcdShowType", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new EnumValueEventArgs<PathLabelLcd>(PathLabelLcd.Title));

      new KeypadLockFunction("KeypadLockMode", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex);

      // TileCalibrationState
      new TileConfigurationStateGenericFunction("TileCalibrationState", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex);

      // Disable PFL
      new DisableTilePflFunction("DisableTilePflSwitch", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex).GenericAssignerFunction.SetBaseColour(LedColourType.Green);

      // Fader Feel
      new FaderFeelEnumGenericFunction("FaderFeelGenericFunction", AssignerRegularity.AllChannels, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex, new EnumValueEventArgs<FaderFeelMode>(FaderFeelMode.Medium));

      // Path/channel lock function
      foreach (var currentRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.GroupClearSwitch))
      {
        // One function is made per regular returned by AllRegulars, all sharing the same name and
        // the minimum index. If that list is empty, no path lock functions are made.
        new PathLockedRegularityRegularFunction("PathLockFunctions.PathLockedFunc", AssignerRegularity.GroupClearSwitch, currentRegular, AssignerRegularityHelper.MinimumIndex);
      }

      // Hibernation
      if (Options.Options.SupportsSurfaceHibernation)
      {
        // Hibernation and tile screen saver functions are built only when their option flags
        // report support.
        HibernationFunctions.MakeFunctions();
      }

      // Tile Screen Saver
      if (Options.Options.SupportsTileScreenSaver)
      {
        TileScreenSaverFunctions.MakeFunctions();
      }

      // Created last; it starts true, as set inside ShowPathNameFunction.
      new ShowPathNameFunction("QuickControlOptions.ShowPathName", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular, AssignerRegularityHelper.MinimumIndex);
    }
  }
}
