/*
 * Builds the "SerialConnection" command level for a device that has a serial connection.
 * DirectoryStreamPaneEditor creates the level and constructs five small editors. Each editor adds
 * one command to that level in its constructor and keeps the device, through the shared base
 * class, for its Execute handler. The commands show status, send get and set messages, connect and
 * disconnect. Connect and Disconnect both go through the device's RemoveBuilderAndSplitFunction
 * object.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using System.ComponentModel.Composition;
using System.Linq;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Base for the command editors; it holds the device their handlers act on.
    /// </summary>
    internal abstract class DirectoryDictionaryPaneEditor
    {
        protected readonly NodeTreePaneEditor device;

        protected DirectoryDictionaryPaneEditor(NodeTreePaneEditor device)
        {
            this.device = device;
        }
    }

    internal class DirectoryStreamPaneEditor
    {
        private readonly CmdLevel cmdLevel;

        internal DirectoryStreamPaneEditor(NodeTreePaneEditor device)
        {
            this.cmdLevel = new CmdLevel("SerialConnection", "Diagnostics for the SerialConnection on the device.");

            // The editor objects are not stored; each stays reachable through the Execute delegate
            // its command holds. This order sets the order in which the commands are added:
            // STatus, GetCmd, SetCmd, Connect, Disconnect.
            new ActionPaneEditor(device, CmdLevel);
            new ClientDictionaryPaneEditor(device, CmdLevel);
            new AssistantAttributePaneEditor(device, CmdLevel);
            new DriveSitePaneEditor(device, CmdLevel);
            new ConfigProviderPaneEditor(device, CmdLevel);
        }

        public CmdLevel CmdLevel
        {
            get { return cmdLevel; }
        }
    }

    internal sealed class DriveSitePaneEditor : DirectoryDictionaryPaneEditor
    {

        /// <summary>
        /// Switches -a and -p; the constants below must equal their long names, because values are
        /// looked up by name.
        /// </summary>
        private static readonly SwitchValueArgument serverAddressArgument = new SwitchValueArgument('a', "serverAddress", "Address of the Server", System.Array.Empty<object>());
        private static readonly SwitchValueArgument serverPortArgument = new SwitchValueArgument('p', "serverPort", "Port of the Server", System.Array.Empty<object>());

        public const string currentPath = "serverAddress";
        public const string parentNames = "serverPort";
        public DriveSitePaneEditor(NodeTreePaneEditor device, CmdLevel cmdLevel)
            : base(device)
        {
            cmdLevel.AddCmd(new Cmd("Connect", "Attempt to make a serial connection.", Execute, serverAddressArgument, serverPortArgument));
        }

        private void Execute(UserArgumentValues args)
        {
            string userValueAsString;

            // With no address given, the device's current address is reused.
            if (!args.GetValueForArgument(currentPath, out userValueAsString))
            {
                userValueAsString = this.device.ConnectionAddress;
            }

            // A port that is missing or not numeric falls back to the current port, so "-p abc"
            // reconnects on the existing port.
            if (!args.GetValueForArgument(parentNames, out string strPort) ||
                !int.TryParse(strPort, out int port))
            {
                port = this.device.ConnectionPort;
            }

            // An existing connection is closed with ClearReference(false) before the new one is
            // opened, and the old endpoint is printed.
            if (this.device.IsConnected)
            {
                System.Console.WriteLine("Disconnecting from {0}:{1}", this.device.ConnectionAddress, this.device.ConnectionPort);
                this.device.RemoveBuilderAndSplitFunction.ClearReference(false);
            }

            System.Console.WriteLine("Connecting to {0}:{1}.", userValueAsString, port);
            // The new address and port are stored on the device before the open is requested.
            this.device.ConnectionAddress = userValueAsString;
            this.device.ConnectionPort = port;
            this.device.RemoveBuilderAndSplitFunction.OpenAction(userValueAsString, port);
        }

    }

    internal sealed class ConfigProviderPaneEditor : DirectoryDictionaryPaneEditor
    {
        public ConfigProviderPaneEditor(NodeTreePaneEditor device, CmdLevel cmdLevel)
            : base(device)
        {
            cmdLevel.AddCmd(new Cmd("Disconnect", "Attempt to destroy a serial connection.", Execute));
        }

        /// <summary>
        /// Does nothing, and prints nothing, when the device is not connected.
        /// </summary>
        private void Execute()
        {
            if (device.IsConnected)
            {
                System.Console.WriteLine("Disconnecting from {0}:{1}", device.ConnectionAddress, device.ConnectionPort);
                device.RemoveBuilderAndSplitFunction.ClearReference(false);
            }
        }
    }

    internal sealed class ClientDictionaryPaneEditor : DirectoryDictionaryPaneEditor
    {

        private static readonly MandatoryArgument parameterArgument = new MandatoryArgument("parameter", "Parameter to query", System.Array.Empty<object>());

        public const string wrapperToken = "parameter";

        public ClientDictionaryPaneEditor(NodeTreePaneEditor device, CmdLevel cmdLevel)
            : base(device)
        {

            cmdLevel.AddCmd(new Cmd("GetCmd", "Send a Get Command to the serial connection. (Response data should be on SerialConnection Verbose trace)",
                 Execute, parameterArgument));
        }

        private void Execute(UserArgumentValues args)
        {
            // A missing parameter ends the command quietly without sending.
            if (!args.GetValueForArgument(wrapperToken, out string strValue))
            {
                return;
            }

            // The response is not printed here; the command help points to the SerialConnection
            // verbose trace for it.
            device.SendGetMessage(strValue);
        }

    }

    internal sealed class AssistantAttributePaneEditor : DirectoryDictionaryPaneEditor
    {

        private static readonly MandatoryArgument parameterArgument = new MandatoryArgument("parameter", "Parameter to modify", System.Array.Empty<object>());
        private static readonly MandatoryArgument valueArgument = new MandatoryArgument("value", "Value to apply", System.Array.Empty<object>());

        public const string wrapperToken = "parameter";
        public const string outputToken = "value";

        public AssistantAttributePaneEditor(NodeTreePaneEditor device, CmdLevel cmdLevel)
            : base(device)
        {
            cmdLevel.AddCmd(new Cmd("SetCmd", "Send a Set Command to the serial connection.",
                Execute, parameterArgument, valueArgument));
        }

        private void Execute(UserArgumentValues args)
        {
            // Both the parameter and the value are needed; if either is missing, nothing is sent
            // and nothing is printed.
            if (!args.GetValueForArgument(wrapperToken, out string strParam))
            {
                return;
            }

            if (!args.GetValueForArgument(outputToken, out string strValue))
            {
                return;
            }

            device.SendSetMessage(strParam, strValue);
        }
    }

    internal sealed class ActionPaneEditor : DirectoryDictionaryPaneEditor
    {
        public ActionPaneEditor(NodeTreePaneEditor device, CmdLevel cmdLevel)
            : base(device)
        {
            cmdLevel.AddCmd(new Cmd("STatus", "Show serial connection state.", Execute));
        }

        private void Execute()
        {
            System.Console.WriteLine("Serial Connection Allowed = {0} ", device.ConnectionAllowedDebugString);
            System.Console.WriteLine("Serial Connection Status = {0} ({1}:{2})", device.IsConnected ? "Connected" : "Not Connected", device.ConnectionAddress, device.ConnectionPort);
            // The retry line is printed only when the connection object exists and
            // UncheckDeployment reports true.
            if (device.RemoveBuilderAndSplitFunction != null)
            {
                if (device.RemoveBuilderAndSplitFunction.UncheckDeployment())
                {
                    System.Console.WriteLine("Serial Connection Retry is In Progress");
                }
            }
        }

    }
}
