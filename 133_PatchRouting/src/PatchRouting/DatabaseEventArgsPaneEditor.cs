/*
 * Maps between the network address of a MADI input channel and a channel descriptor made of a
 * channel ID, a driver name and a type. ResolveDevice goes from the address to the bulk IO driver
 * whose net host matches the address's original domain, then to the address's position among the
 * host's input domains, and reports that position as a 1-based ID. RegisterAddin goes the other
 * way: it checks the type, finds the driver by name and turns the 1-based ID back into an index
 * into the same input domains. Every failure is logged and returns null. Only a missing driver in
 * RegisterAddin sets errorMessage.
 */
namespace PatchRouting
{
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.BulkIO;

    using PRIRORA.IODevice;

    using PRIRORA.IONet;
    using PRIRORA.IONet.Domains;

    using PRIRORA.Severity;

    /// <summary>
    /// Translates MADI device channels to and from network addresses.
    /// </summary>
    internal class DatabaseEventArgsPaneEditor : ToolboxLoaderPaneEditor
    {
        /// <summary>
        /// The same constant is the only supported type in ExitOptions and the type that
        /// ResolveDevice reports, so a descriptor it produces passes RegisterAddin's type check.
        /// </summary>
        private const string DriverName = "MADI";

        /// <summary>
        /// Logging support
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("MadiSourceTranslator");

        /// <summary>
        /// Gets supported device types
        /// </summary>
        public string[] ExitOptions => new[] { DriverName };

        /// <summary>
        /// Matching uses string.Equals, which is exact and case-sensitive; if several drivers share
        /// the name, the first in AllDeviceDrivers is used.
        /// </summary>
        private BulkIODeviceDriver FindDriverByName(
            string driverName)
        {
            DriverNameFilter filter = new DriverNameFilter();
            filter.Name = driverName;

            return DeviceManager.Instance.AllDeviceDrivers.OfType<BulkIODeviceDriver>().Where(filter.Matches).FirstOrDefault();
        }

        private BulkIODeviceDriver FindDriverForAddress(
            Address address)
        {
            DriverHostFilter filter = new DriverHostFilter();
            // The address is first mapped through the domain redirector, so a redirected address
            // still finds the driver that hosts its original domain.
            filter.Domain = NetManager.Instance.Domains.Redirector.GetOriginalDomain(
                address);

            // If more than one driver's host matches, the result depends on the order of
            // AllDeviceDrivers.
            return DeviceManager.Instance.AllDeviceDrivers.OfType<BulkIODeviceDriver>().FirstOrDefault(filter.Matches);
        }

        /// <summary>
        /// Channel IDs are 1-based for display; index 0 becomes "1".
        /// </summary>
        private string FormatChannelId(
            int channelIndex) => (channelIndex + 1).ToString();

        private bool TryParseChannelIndex(
            string channelId,
            out int channelIndex)
        {
            // Set to -1 so that a failed parse leaves an index that selects no channel.
            channelIndex = -1;

            if (!int.TryParse(
                channelId,
                out var val))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Cannot parse channel index (ID: \"{0}\")",
                    channelId);

                return false;
            }

            // Converts back to 0-based: "3" gives 2. "0" gives -1, which ElementAtOrDefault later
            // turns into null, so that case fails at the lookup.
            channelIndex = val - 1;

            return true;
        }

        /// <summary>
        /// Resolve device.
        /// </summary>
        /// <param name="address">
        /// Network address of the device input channel.
        /// </param>
        /// <param name="errorMessage">
        /// Output parameter: error message.
        /// </param>
        /// <returns>
        /// Channel identifier, device driver instance name and device type.
        /// </returns>
        public ProjectProviderPaneEditor ResolveDevice(
            Address address,
            out string errorMessage)
        {
            ChannelAddressFilter filter = new ChannelAddressFilter();
            filter.Address = address;
            // errorMessage is left null on every path of this method, including failures.
            errorMessage = null;

            var destinationDriver = this.FindDriverForAddress(
                filter.Address);

            if (destinationDriver == null)
            {
                Log.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "No Device Driver found (Address: \"{0}\")",
                    filter.Address);

                return null;
            }

            // A driver can be found while its host is not a BulkIODevicesHost, and such a driver
            // has no input domains to search.
            if (!(destinationDriver.Host is BulkIODevicesHost inputHost))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Device Driver incompatible with translator (Address: \"{0}\", Type: \"{1}\")",
                    filter.Address,
                    destinationDriver.Classification.UserFriendlyName);

                return null;
            }

            // The channel index is the position of the domain whose address equals the given one
            // exactly, so an address of anything other than the channel domain itself is not
            // found.
            var inputDomainIndex = inputHost.InputDomains.ToList().FindIndex(filter.Matches);

            if (inputDomainIndex < 0)
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to retrieve channel from \"{0}\" (Address: \"{1}\")",
                    destinationDriver.Classification.UserFriendlyName,
                    filter.Address);

                return null;
            }

            // For example, an address equal to the third input domain gives ID "3" together with
            // the driver's name and type "MADI".
            return new ProjectProviderPaneEditor(
                this.FormatChannelId(inputDomainIndex),
                destinationDriver.Name,
                DriverName);
        }

        /// <summary>
        /// Gets the network address of a device channel.
        /// </summary>
        /// <param name="channel">
        /// ChannelId, DriverInstance name and Type as strings
        /// </param>
        /// <param name="errorMessage">
        /// Output parameter: error message.
        /// </param>
        /// <returns>
        /// NetworkedAddress
        /// </returns>
        public Address? RegisterAddin(
            ProjectProviderPaneEditor channel,
            out string errorMessage)
        {
            errorMessage = null;

            // The type must exactly match an entry in ExitOptions, so any casing other than "MADI"
            // is rejected.
            if (!this.ExitOptions.Contains(channel.Type))
            {
                Log.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Device Type not supported (Type: \"{0}\")",
                    channel.Type);

                return null;
            }

            var destinationDriver = this.FindDriverByName(
                channel.Name);

            if (destinationDriver == null)
            {
                Log.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "No Device Driver found (Name: \"{0}\")",
                    channel.Name);
                // This is the only failure in the document that gives the caller an error message.
                errorMessage = channel.Name + " not found";

                return null;
            }

            if (!(destinationDriver.Host is BulkIODevicesHost inputHost))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Device Driver incompatible with translator (Name: \"{0}\", Type: \"{1}\")",
                    channel.Name,
                    destinationDriver.Classification.UserFriendlyName);

                return null;
            }

            if (!this.TryParseChannelIndex(
                    channel.Id,
                    out var channelIndex))
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to parse ChannelID \"{0}\"",
                    channel.Id);

                return null;
            }

            // Returns null for an index that is negative or past the last input domain, such as ID
            // "0" or a channel number above the channel count.
            var channelDomain = inputHost.InputDomains.ElementAtOrDefault(channelIndex);

            if (channelDomain == null)
            {
                Log.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to retrieve channel {0} from \"{1}\" (Name: \"{2}\")",
                    channel.Id,
                    destinationDriver.Classification.UserFriendlyName,
                    channel.Name);

                return null;
            }

            // This reverses ResolveDevice for the same driver: ID "3" gives index 2, which gives
            // the third input domain's address.
            return channelDomain.Address;
        }

        private sealed class DriverNameFilter
        {
            public string Name;
            internal bool Matches(BulkIODeviceDriver driver) => driver.Name.Equals(this.Name);
        }

        private sealed class DriverHostFilter
        {
            public Domain Domain;
            /// <summary>
            /// A driver matches when its net host address Nests the domain's address.
            /// </summary>
            internal bool Matches(BulkIODeviceDriver driver) => driver.NetHost.Address.Nests(
            this.Domain.Address);
        }

        private sealed class ChannelAddressFilter
        {
            public Address Address;

            internal bool Matches(Domain domain) => domain.Address.Equals(this.Address);
        }
    }
}
