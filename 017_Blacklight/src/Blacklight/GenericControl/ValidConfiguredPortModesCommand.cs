/*
 * Registers a "LiStModes" console command that prints the valid BlacklightPortMode entries on one
 * line, using the text from BlacklightPortModeHelper.DisplayValidConfiguredBlacklightPortModes.
 * The handler forwards to ListBlacklightPortModes, which ignores its arguments and calls
 * ListValidValues. Any exception is printed rather than propagated.
 */
using System;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
  class ValidConfiguredPortModesCommand
  {
    public ValidConfiguredPortModesCommand(CmdLevel parentCmdLevel)
    {
      PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
      // This uses the same command name as ValidPhysicalPortModesCommand; the outcome depends on how CmdLevel
      // treats duplicate names.
      parentCmdLevel.AddCmd(new Cmd("LiStModes", "List all entries of enum BlacklightPortMode.",
        OnListBlacklightPortModes));
    }

    private static void OnListBlacklightPortModes(UserArgumentValues userArgumentValues)
    {
      try
      {
        ListBlacklightPortModes(userArgumentValues);
      }
      catch (Exception ex)
      {
        Console.WriteLine("Encountered an error listing all entries of enum BlacklightPortMode: {0}", ex.Message);
      }
    }


    public static void ListBlacklightPortModes(UserArgumentValues userArgumentValues)
    {

      ListValidValues();
    }
    
    /// <summary>
    /// Needs no command arguments, so it can also be called directly outside the command
    /// interpreter.
    /// </summary>
    public static void ListValidValues()
    {
      Console.WriteLine("BlacklightPortMode enum entries: " + BlacklightPortModeHelper.DisplayValidConfiguredBlacklightPortModes());
    }
    
  }

}
