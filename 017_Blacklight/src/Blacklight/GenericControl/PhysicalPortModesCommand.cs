/*
 * Registers a console command that prints, for each PrimaryPortController in the supplied
 * hardware, the PhysicalPortMode value read from its driver. It mirrors
 * ConfiguredPortModesCommand: the handler catches exceptions and prints one error line, ListConfig
 * builds an index-to-mode map, and PrintInfo writes one line per entry labelled "Configured
 * PhysicalPortMode".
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
  class PhysicalPortModesCommand
  {
    /// <summary>
    /// Stored without copying, so each run of the command filters the current contents of the
    /// source enumerable.
    /// </summary>
    private readonly IEnumerable<BlacklightPortControllerBase> m_surfaceHardware;

    public PhysicalPortModesCommand(CmdLevel parentCmdLevel,
      IEnumerable<BlacklightPortControllerBase> surfaceHardware)
    {
      PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
      m_surfaceHardware = surfaceHardware;
      // This uses the same command name as ConfiguredPortModesCommand's command.
      parentCmdLevel.AddCmd(new Cmd("LiSt", "List the Configured PhysicalPortMode for all blacklight ports.",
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
        Console.WriteLine("Encountered an error listing configuration of blacklight drivers' configured PhysicalPortMode: {0}", ex.Message);
      }
    }

    public void ListConfig(UserArgumentValues userArgumentValues)
    {
      int n = 0;

      var printQueue = new Dictionary<int, PhysicalPortMode>();

      // As in ConfiguredPortModesCommand, only PrimaryPortController entries are counted, indexed from 0 in enumeration
      // order.
      foreach (var driver in m_surfaceHardware.Where(i => i is PrimaryPortController))
      {
        // Reads the PhysicalPortMode value from the driver's PhysicalPortMode member. A SaveAddin
        // that is not a PrimaryBlacklightPortDriver makes the cast throw, and OnListConfig turns
        // that into an error line.
        var portMode = ((PrimaryBlacklightPortDriver)driver.SaveAddin).PhysicalPortMode.PhysicalPortMode;
        printQueue.Add(n++, portMode);
      }
      PrintInfo(printQueue);
    }

    public void PrintInfo(Dictionary<int, PhysicalPortMode> allConfiguredModes)
    {
      foreach (var n in allConfiguredModes.Keys)
      {
        var portMode = allConfiguredModes[n];
        Console.WriteLine(
          $"BlacklightPortController at index {n} has Configured PhysicalPortMode: {portMode}");
      }
    }
  }
}
