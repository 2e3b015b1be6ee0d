using PRIRORA.CmdInterp;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.IODevice.Diagnostics
{
    /// <summary>
    /// Commands for manipulating a device
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Add the parameter commands for the specified device I/O to the specified command level
        /// </summary>
        /// <remarks>Note wiring up parameter commands is "none of the below" intentionally - just a top level extension method here</remarks>
        public static void AddCommands(this IHasDeviceIO deviceIOHost, CmdLevel cmdLevel)
        {
            // The objects are not kept; they are expected to register themselves on the command
            // level in their constructors.
            new DeviceParameterCommand(deviceIOHost, cmdLevel);
            new IntegrityCheckCommand(deviceIOHost, cmdLevel);
        }
    }
}
