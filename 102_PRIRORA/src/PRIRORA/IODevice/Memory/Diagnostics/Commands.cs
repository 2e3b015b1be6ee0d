/*
 * Builds a "MEMory" command level for the command interpreter, whose Write, Read and HANDLE
 * commands are bound to the private handlers below. Each handler parses named integer arguments
 * from the user's input and returns without acting if any of them fails to parse. It then fetches
 * the memory controller for the given connector from the injected IHasMemoryControllers. The
 * constructor must run before CmdLevel is registered, since it builds the whole command tree.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;


namespace PRIRORA.IODevice.Memory.Diagnostics
{
  public class Commands
  {
    public const string ConnectorArgumentName = "connector index";
    public const string ConnectorArgumentHelp = "Zero-based index of the connector)";

    public const string DaisyChainArgumentName = "daisy chain index";
    public const string DaisyChainArgumentHelp = "Zero-based index of any daisy chained device";

    const string AddressArgumentName = "address";
    const string WriteValueArgumentName = "write value";

    readonly IHasMemoryControllers memoryControllers;
    readonly CmdLevel cmdLevel;

    public Commands(IHasMemoryControllers memoryControllers)
    {
      this.memoryControllers = memoryControllers;
      // The connector and daisy-chain argument objects are created once and shared: both go to
      // Write and Read, and the connector argument also goes to HANDLE.
      var connectorArgument = new MandatoryArgument(ConnectorArgumentName, ConnectorArgumentHelp);
      var daisyArgument = new MandatoryArgument(DaisyChainArgumentName, DaisyChainArgumentHelp);
      cmdLevel =
        new CmdLevel("MEMory", "I/O device memory commands")
          .AddCmd(new Cmd("Write",
            "Write a value to I/O device control memory",
            WriteMemory,
            connectorArgument,
            daisyArgument,
            new MandatoryArgument(AddressArgumentName, "Zero-based address in memory"),
            new MandatoryArgument(WriteValueArgumentName, "Value to write to memory")))
          .AddCmd(new Cmd("Read",
            "Read value(s) from I/O device control memory",
            ReadMemory,
            connectorArgument,
            daisyArgument,
            new OptionalArgument(AddressArgumentName, "Zero-based address in memory")))
          .AddCmd(new Cmd("HANDLE",
            "Call I/O device control memory change handler of a particular connector",
            HandleMemoryChange,
            connectorArgument));
    }

    public CmdLevel CmdLevel => cmdLevel;

    void WriteMemory(UserArgumentValues args)
    {
      int connectorIndex, chainIndex, address, value;
      // The || chain stops at the first argument that fails to parse, so nothing is written unless
      // all four values are present.
      if (!args.GetInt32ValueForArgument(ConnectorArgumentName, out connectorIndex) ||
          !args.GetInt32ValueForArgument(DaisyChainArgumentName, out chainIndex) ||
          !args.GetInt32ValueForArgument(AddressArgumentName, out address) ||
          !args.GetInt32ValueForArgument(WriteValueArgumentName, out value))
        return;
      // The int value is cast to ushort, which in the default unchecked context keeps only the low
      // 16 bits; for example, 70000 is written as 4464.
      memoryControllers.GetIOMemoryController(connectorIndex).SetMemory(chainIndex, address, new[] { (ushort)value });
    }

    void ReadMemory(UserArgumentValues args)
    {
      int connectorIndex, chainIndex;
      if (!args.GetInt32ValueForArgument(ConnectorArgumentName, out connectorIndex) ||
          !args.GetInt32ValueForArgument(DaisyChainArgumentName, out chainIndex))
        return;
      Console.WriteLine("Reading connector {0} (daisy chain {1})", connectorIndex, chainIndex);
      MemoryController controller = memoryControllers.GetIOMemoryController(connectorIndex);
      string output;
      // The address is optional. With it, exactly one entry is read; without it, the first 1024
      // entries starting at address 0 are dumped.
      if (args.GetInt32ValueForArgument(AddressArgumentName, out var address))
      {
        uint number = controller.GetMemory(chainIndex, address, 1)[0];
        // Prints the address, then the header id and the word, each as four lowercase hex digits
        // separated by a colon.
        output = "@" + address + "  " + number.GetHeaderId().ToString("x4") + ":" + number.GetWord().ToString("x4");
      }
      else output = controller.GetMemory(chainIndex, 0, 1024).ToMemoryFormattedString();
      Console.WriteLine(output);
    }

    void HandleMemoryChange(UserArgumentValues args)
    {
      int connectorIndex;
      if (!args.GetInt32ValueForArgument(ConnectorArgumentName, out connectorIndex))
        return;
      // HANDLE takes no daisy-chain index; it acts on the whole connector's controller.
      memoryControllers.GetIOMemoryController(connectorIndex).RefreshListener();
    }
  }
}
