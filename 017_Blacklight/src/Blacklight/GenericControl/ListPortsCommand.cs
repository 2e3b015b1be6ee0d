/*
 * Registers a "LiStPorts" console command that prints a table with one row per blacklight port
 * controller. The rows show the SaveAddin's system name, fitted flag, lock status and active flag.
 * The constructor copies the controllers once, the static tabulator defines the columns, and
 * ListPorts renders them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
  class ListPortsCommand
  {
    private readonly IReadOnlyList<BlacklightPortControllerBase> m_blacklightPortDrivers;

    public ListPortsCommand(CmdLevel parentCmdLevel,
      IEnumerable<BlacklightPortControllerBase> surfaceHardware)
    {
      PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
      // ToArray takes a snapshot here, so controllers added to the source collection later are not
      // listed.
      m_blacklightPortDrivers = surfaceHardware.ToArray();
      parentCmdLevel.AddCmd(new Cmd("LiStPorts", "List information about all blacklight ports.",
        ListPorts));
    }
    /// <summary>
    /// Static and shared by all instances; each column reads one value off the controller's
    /// SaveAddin.
    /// </summary>
    static readonly Tabulator<BlacklightPortControllerBase> tabulator = new Tabulator<BlacklightPortControllerBase>(
      new ColumnDefinition<BlacklightPortControllerBase>(
        "Name",
        driver => driver.SaveAddin.SystemName
      ),
      new ColumnDefinition<BlacklightPortControllerBase>(
        "Is Fitted",
        driver => ((HardwareObject)driver.SaveAddin).IsFitted
      ),
      new ColumnDefinition<BlacklightPortControllerBase>(
        "Lock Status",
        driver => driver.SaveAddin.LockStatus
      ),
      new ColumnDefinition<BlacklightPortControllerBase>(
        "Is Active",
        driver => ((Card)driver.SaveAddin).IsActive
      )
    );

    void ListPorts(UserArgumentValues userArgumentValues)
    {
      Console.WriteLine(tabulator.Tabulate(m_blacklightPortDrivers));
    }
  }
}
