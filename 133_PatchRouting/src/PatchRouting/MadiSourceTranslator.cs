using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;

namespace PatchRouting
{
	/// <summary>
	/// Defines a patch source and destination translator for MADI devices.
	/// </summary>
	internal class MadiSourceTranslator : IPatchSourceTranslator
	{
		#region Fields and Properties

		/// <summary>
		/// Device type handled by this translator.
		/// </summary>
		private const string madiDeviceType = "MADI";

		/// <summary>
		/// Trace source for this class.
		/// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MadiSourceTranslator");

		/// <summary>
		/// Device types that can be deployed with translator.
		/// </summary>
		public string[] DeviceTypes => new[] { madiDeviceType };

		#endregion

		#region Methods

		/// <summary>
		/// Retrieves the device driver with the given name.
		/// </summary>
		/// <param name="name">Device name.</param>
		/// <returns>Device driver with the given name; null on failure.</returns>
		private BulkIODeviceDriver FindDriverByName(string name) {
			// Names are compared with ordinal, case-sensitive string equality, so a CSV name
			// differing only in case finds no driver. When several drivers share a name, the first
			// one listed wins.
			return DeviceManager.Instance.AllDeviceDrivers.OfType<BulkIODeviceDriver>().Where(d => d.Name.Equals(name)) .FirstOrDefault();
		}

		/// <summary>
		/// Retrieves the top level device driver with the given address.
		/// </summary>
		/// <param name="address">Device address.</param>
		/// <returns>Top level device driver with the given address; null on failure.</returns>
		private BulkIODeviceDriver FindDriverByAddress(Address address) {
			// The address is mapped back to its original domain first, so a redirected address
			// still resolves to the driver that owns it.
			var domain = NetManager.Instance.Domains.Redirector.GetOriginalDomain(address);
			// The first driver whose host domain address nests the channel's domain is taken,
			// which picks the top-level device rather than the channel itself.
			return DeviceManager.Instance.AllDeviceDrivers.OfType<BulkIODeviceDriver>() .FirstOrDefault(d => ((Domain)d.NetHost).Address.Nests(domain.Address));
		}

		/// <summary>
		/// Channel IDs in patch files count from 1, so index 0 becomes "1" and index 63 becomes
		/// "64".
		/// </summary>
		private string ChannelIndexToId(int channelIndex) {
			// Requires 1 based indexing
			return (channelIndex + 1).ToString();
		}

		/// <summary>
		/// Translates the channel name into an tracking index.
		/// </summary>
		/// <param name="channelId">Channel name.</param>
		/// <param name="channelIndex">Channel tracking index; -1 on failure.</param>
		/// <returns>True on success; false on failure.</returns>
		private bool TryParseChannelId(string channelId, out int channelIndex) {
			channelIndex = -1;
			int parsed;
			// Input that is not a whole number, such as an empty or null string, fails here rather
			// than throwing.
			if (!int.TryParse(channelId, out parsed)) {
                trace.TraceEvent(TraceEventType.Error, 0, "Cannot parse channel index (ID: \"{0}\")", channelId);
				return false;
			}
			// This reverses ChannelIndexToId, so "1" gives index 0. An ID of "0" or a negative ID
			// gives a negative index, which later finds no channel.
			channelIndex = parsed - 1; // Requires 0 based indexing
			return true;
		}

		#endregion

		#region Patch Resolver members

		/// <summary>
		/// Retrieves the patch translation for the given address.
		/// </summary>
		/// <param name="address">Address to be translated.</param>
		/// <param name="error">Error string on failure; null on success.</param>
		/// <returns>Model source instance on success; null on failure.</returns>
		public PatchSource GetSource(Address address, out string error) {
			error = null;

            var driver = FindDriverByAddress(address);
			if (driver == null) {
                trace.TraceEvent(TraceEventType.Information, 0, "No Device Driver found (Address: \"{0}\")", address);
				return null;
			}

            var host = driver.Host as BulkIODevicesHost;
			if (host == null) {
                trace.TraceEvent(TraceEventType.Error, 0, "Device Driver incompatible with translator (Address: \"{0}\", Type: \"{1}\")", address, driver.Classification.UserFriendlyName);
				return null;
			}

            // The channel number is the address's position among the host's input domains, so the
            // ID depends on the order in which the host lists them.
            var channelIndex = host.InputDomains.ToList().FindIndex(d => d.Address.Equals(address));
            if (channelIndex < 0) {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve channel from \"{0}\" (Address: \"{1}\")", driver.Classification.UserFriendlyName, address);
				return null;
			}

            // The device type is always reported as MADI, whatever the driver's own
            // classification.
            return new PatchSource(ChannelIndexToId(channelIndex), driver.Name, madiDeviceType);
		}

		/// <summary>
		/// Retrieves the patch translation for the given model source.
		/// </summary>
		/// <param name="source">Model source to be translated.</param>
		/// <param name="error">Error string on failure; null on success.</param>
		/// <returns>The translated address on success; null on failure.</returns>
        public Address? GetSourceAddress(PatchSource source, out string error) {
			error = null;

            // The type match is case-sensitive, so only the exact string "MADI" is accepted.
            if (!DeviceTypes.Contains(source.Type)) {
				trace.TraceEvent(TraceEventType.Information, 0, "Device Type not supported (Type: \"{0}\")", source.Type);
				return null;
			}

            var driver = FindDriverByName(source.Name);
			if (driver == null) {
                trace.TraceEvent(TraceEventType.Information, 0, "No Device Driver found (Name: \"{0}\")", source.Name);
                // Only a missing device sets the error text. Every other failure returns null with
                // error still null.
                error = source.Name + " not found";
                return null;
			}

            var host = driver.Host as BulkIODevicesHost;
			if (host == null) {
                trace.TraceEvent(TraceEventType.Error, 0, "Device Driver incompatible with translator (Name: \"{0}\", Type: \"{1}\")", source.Name, driver.Classification.UserFriendlyName);
				return null;
			}

            int channelIndex;
            if (!TryParseChannelId(source.Id, out channelIndex)) {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to parse ChannelID \"{0}\"", source.Id);
				return null;
			}

            // Out-of-range indices, including the negative ones from IDs of zero or less, give
            // null here instead of throwing.
            var channel = host.InputDomains.ElementAtOrDefault(channelIndex);
            if (channel == null) {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve channel {0} from \"{1}\" (Name: \"{2}\")", source.Id, driver.Classification.UserFriendlyName, source.Name);
				return null;
			}
            return channel.Address;
		}

		#endregion
    }
}
