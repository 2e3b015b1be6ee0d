using PRIRORA.CmdInterp;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    /// <summary>
    /// Holds common diagnostic code to be accessed by other exe's in this project.
    /// </summary>
    public class CommonDiagnostics
    {
        /// <summary>
        /// The key used to look up the device name among parsed user arguments; must match the
        /// argument name below.
        /// </summary>
        public const string DeviceNameArgName = "device name";

        public static readonly MandatoryArgument MandatoryDeviceNameArg = new MandatoryArgument(DeviceNameArgName, "Name of the device");
    }
}
