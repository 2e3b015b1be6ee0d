/*
 * Registers a "LiStModes" console command that prints the valid PhysicalPortMode entries on one
 * line, taking the text from BlacklightPortModeHelper.DisplayValidPhysicalPortModes. The handler
 * catches and prints any exception, and the argument values are passed along but never read.
 */
using System;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
  class ValidPhysicalPortModesCommand
  {
    public ValidPhysicalPortModesCommand(CmdLevel parentCmdLevel)
    {
      PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
      // This uses the same name as ValidConfiguredPortModesCommand's command; which one runs depends on CmdLevel.
      parentCmdLevel.AddCmd(new Cmd("LiStModes", "List all entries of enum PhysicalPortMode.",
        OnListPhysicalPortModes));
    }

    private static void OnListPhysicalPortModes(UserArgumentValues userArgumentValues)
    {
      try
      {
        ListPhysicalPortModes(userArgumentValues);
      }
      catch (Exception ex)
      {
        Console.WriteLine("Encountered an error listing all entries of enum PhysicalPortModes: {0}", ex.Message);
      }
    }
    
    
    public static void ListPhysicalPortModes(UserArgumentValues userArgumentValues)
    {
      
      ListValidValues();
    }
    
    /// <summary>
    /// Static and argument-free, so callers can print the valid list without going through the
    /// command.
    /// </summary>
    public static void ListValidValues()
    {
      Console.WriteLine("Valid PhysicalPortMode enum entries: " +  BlacklightPortModeHelper.DisplayValidPhysicalPortModes());
    }
  }

}
