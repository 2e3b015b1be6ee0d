/*
 * Registers a "LiSt" console command that prints, for each PrimaryPortController in the supplied
 * hardware, the BlacklightPortMode held in its driver's ConfiguredBlacklightPortMode. The command
 * handler wraps ListConfig so that any exception ends as a single error line. ListConfig gathers
 * index-to-mode pairs, and PrintInfo writes one line per pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
  class ConfiguredPortModesCommand

  {
    /// <summary>
    /// Kept as the caller's enumerable, not copied, so the Where filter in ListConfig runs again on
    /// every invocation.
    /// </summary>
    private readonly IEnumerable<BlacklightPortControllerBase> m_surfaceHardware;

    public ConfiguredPortModesCommand(CmdLevel parentCmdLevel,
      IEnumerable<BlacklightPortControllerBase> surfaceHardware)
    {
      PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
      m_surfaceHardware = surfaceHardware;
      parentCmdLevel.AddCmd(new Cmd("LiSt", "List the Configured BlacklightPortMode for all blacklight ports.",
        OnListConfig));
    }

    private void OnListConfig(UserArgumentValues userArgumentValues)
    {
      try
      {
        ListConfig(userArgumentValues);
      }
      catch (Exception ex)
      {
        Console.WriteLine("Encountered an error listing configuration of blacklight drivers' configured BlacklightPortMode: {0}", ex.Message);
      }
    }

    public void ListConfig(UserArgumentValues userArgumentValues)
    {
      int n = 0;

      var printQueue = new Dictionary<int, BlacklightPortMode>();

      // Only PrimaryPortController entries are listed. The index is their position among those entries, not a
      // port number.
      foreach (var driver in m_surfaceHardware.Where(i => i is PrimaryPortController))
      {
        // Assumes SaveAddin is a PrimaryBlacklightPortDriver. If it is not, the cast throws and
        // OnListConfig reports the error instead of listing anything.
        var portMode = ((PrimaryBlacklightPortDriver)driver.SaveAddin).ConfiguredBlacklightPortMode.BlacklightPortMode;
        printQueue.Add(n++, portMode);
      }
      PrintInfo(printQueue);
    }

    public void PrintInfo(Dictionary<int, BlacklightPortMode> allConfiguredModes)
    {
      foreach (var n in allConfiguredModes.Keys)
      {
        var portMode = allConfiguredModes[n];
        Console.WriteLine(
          $"BlacklightPortController at index {n} has Configured BlacklightPortMode: {portMode}");
      }
    }
  }
}
