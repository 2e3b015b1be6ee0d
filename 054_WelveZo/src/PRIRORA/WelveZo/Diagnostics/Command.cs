/*
 * Shared base for diagnostic console commands. It defines the operation and destination argument
 * descriptors that subclasses reuse, and each subclass supplies its command through BuildCmd.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.WelveZo.Diagnostics
{
    public abstract class Command
    {
        public const string OperationNameArgumentName = "operation";
        public const string OperationNameArgumentHelp = "Name of the operation to be performed";
        public static readonly MandatoryArgument MandatoryOperationNameArgument =
            new MandatoryArgument(OperationNameArgumentName, OperationNameArgumentHelp);

        public const string DestinationDeviceNameArgumentName = "destination";
        public const string DestinationDeviceNameArgumentHelp = "Name of the destination device";
        public static MandatoryArgument MandatoryDeviceNameArgument =
            new MandatoryArgument(DestinationDeviceNameArgumentName, DestinationDeviceNameArgumentHelp);

        /// <summary>
        /// Carries the same destination name and help as the mandatory form, but is given through
        /// the 'd' switch so that it can be left out.
        /// </summary>
        public static SwitchValueArgument SwitchedDeviceNameArgument = new SwitchValueArgument('d', DestinationDeviceNameArgumentName, DestinationDeviceNameArgumentHelp);

        public abstract CmdBase BuildCmd { get; }
    }
}
