using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
  /// <summary>
  /// Adds a command that prints a table of fitted, lock and active state for each port driver.
  /// </summary>
  class RegistryContext
  {
    private readonly IReadOnlyList<ReferenceStream> m_blacklightPortDrivers;

    public RegistryContext(CmdLevel parentCmdLevel,
      IEnumerable<ReferenceStream> surfaceHardware)
    {
      PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
      // The drivers are copied once here, so drivers added to the source later are not listed.
      m_blacklightPortDrivers = surfaceHardware.ToArray();
      parentCmdLevel.AddCmd(new Cmd("LiStPorts", "List information about all blacklight ports.",
        ListPorts));
    }
    /// <summary>
    /// The columns cast SaveAddin to HardwareObject and Card. A driver whose addin is not of those
    /// types throws while the table is built, and ListPorts has no catch.
    /// </summary>
    static readonly Tabulator<ReferenceStream> tabulator = new Tabulator<ReferenceStream>(
      new ColumnDefinition<ReferenceStream>(
        "Name",
        driver => driver.SaveAddin.SystemName
      ),
      new ColumnDefinition<ReferenceStream>(
        "Is Fitted",
        driver => ((HardwareObject)driver.SaveAddin).IsFitted
      ),
      new ColumnDefinition<ReferenceStream>(
        "Lock Status",
        driver => driver.SaveAddin.LockStatus
      ),
      new ColumnDefinition<ReferenceStream>(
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
