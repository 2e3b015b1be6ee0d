using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.BulkIO.Diagnostics
{
    /// <summary>
    /// A command under the DEVice level. Port ranges and ports are numbered from 1 as the user
    /// types them; the lookups print why they find nothing.
    /// </summary>
    public abstract class CommandBase
    {
        public static readonly Argument MandatoryHostArgument = new MandatoryArgument("range", "Port range number (from 1).");
        public static readonly Argument MandatoryPortArgument = new MandatoryArgument("port", "Port number within the range (from 1).");
        public static readonly Argument OptionalHostArgument = new OptionalArgument("range", "Port range number (from 1).");
        public static readonly Argument OptionalPortArgument = new OptionalArgument("port", "Port number within the range (from 1).");
        public static readonly Argument SwitchAllArgument = new SwitchArgument('a', "all", "All port ranges.");
        public static readonly Argument SwitchPendingArgument = new SwitchArgument('p', "pending", "Conflicting devices waiting to be resolved.");
        public static readonly Argument SwitchVerboseArgument = new SwitchArgument('v', "verbose", "Verbose output.");
        public static readonly Argument SwitchSupportedArgument = new SwitchArgument('s', "supported", "Supported device types.");

        public abstract Cmd Cmd { get; }

        protected DeviceManager DeviceManager
        {
            get { return DeviceManager.Instance; }
        }

        protected MadiPortRangeDriver GetMadiPortRange(int rangeNumber)
        {
            var range = DeviceManager.MadiPortRangeDrivers.AllRegisteredMadiPortRangeDrivers
                .FirstOrDefault(driver => driver.GlobalIndex == rangeNumber - 1);

            if (range == null)
            {
                Console.WriteLine("No port range {0}.", rangeNumber);
            }

            return range;
        }

        protected MainDspCorePrimaryMadiPortDriver GetMadiPort(int rangeNumber, int portNumber)
        {
            var range = GetMadiPortRange(rangeNumber);

            if (range == null)
            {
                return null;
            }

            var port = range.GetPrimaryMadiPort((uint)(portNumber - 1)) as MainDspCorePrimaryMadiPortDriver;

            if (port == null)
            {
                Console.WriteLine("No port {0} with devices in port range {1}.", portNumber, rangeNumber);
            }

            return port;
        }

        /// <summary>
        /// Settings for a new device of a supported type, named as "supported" lists it (any case).
        /// </summary>
        protected DeviceSettings GetDeviceSettings(string deviceType)
        {
            var classification = DeviceFactoryRegistry.Instance.SupportedClassifications
                .FirstOrDefault(supported => string.Equals(supported.Name, deviceType, StringComparison.OrdinalIgnoreCase));

            if (classification == null)
            {
                Console.WriteLine("Unsupported device type {0}.", deviceType);
                return null;
            }

            return new DeviceSettings { Classification = classification };
        }
    }
}
