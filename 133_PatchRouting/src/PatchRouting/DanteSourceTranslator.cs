namespace PatchRouting
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;

	using PRIRORA.ConsoleIO;
	using PRIRORA.IODevice;
	using PRIRORA.IONet;
	using PRIRORA.NetworkTypes;
	using PRIRORA.Severity;
	using PRIRORA.DraneNo.IODevice;
	using PRIRORA.UtilsLib;

	#endregion Using

	/// <summary>
	/// Sixteen Channel translator for Dante devices
	/// </summary>
	internal class DanteSourceTranslator : IPatchSourceTranslator
	{
		private const string DeviceType = "Dante";
		private const string CompensatedSuffix = " (Comp)";

		/// <summary>
		/// The subhost of the first channel on the device
		/// </summary>
		private readonly SubHostId[] firstChannelSubHosts = new SubHostId[] { SubHostId.A, SubHostId.C };

		// Device name(s) supported
		private readonly string[] compensatedDeviceNames = new[] { "8 I/O Dante Stage Box (Compensated)", "16 In Dante Stage Box (Compensated)" };

		/// <summary>
		/// TempestPatchRouting
		/// </summary>
		public DanteSourceTranslator()
		{
		}

		private static readonly SeverityTraceSource trace =
			new SeverityTraceSource("DanteSourceTranslator");

		/// <summary>
		/// PatchSource.Type contents recognised as this translator
		/// </summary>
		/// <returns>Set of compatible device names</returns>
		public string[] DeviceTypes
		{
			// A new array is built on every read, so callers cannot change the recognised types.
			get { return new[] { DeviceType }; }
		}

		private IEnumerable<DanteDeviceDriver> GetDeviceDrivers(string deviceName)
		{
			// Assumed that all known Dante devices can be parsed to DeviceDriver IO
			return DeviceDriverLookup.Instance.GetDeviceDrivers(deviceName, false);
		}

		/// <summary>
		/// Find set containing Sixteen Channel IO
		/// </summary>
		/// <param name="device">Found device to interrogate</param>
		/// <returns>SubHostId to access Sixteen Channel IO</returns>
		private SubHostId? GetChannelSubHost(DanteDeviceDriver device)
		{
			PriroraAssert.Assert(device != null);

			// The subhosts are checked in array order and the first with any inputs wins, so A is
			// preferred over C when both have inputs.
			SubHostId? subHost = (from channel in firstChannelSubHosts
					let collection = device.GetDeviceIOCollection(channel)
					where collection?.Inputs?.Any() == true
					select (SubHostId?)channel).FirstOrDefault();

			if (!subHost.HasValue)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Device Driver has no channels of supported types (Type: \"{0}\"; Name: \"{1}\")", device.DanteDeviceClassification.UserFriendlyName, device.Name);
			}

			return subHost;
		}

		/// <summary>
		/// Find Dante Device Drivers containing this node at the Root level
		/// </summary>
		/// <param name="host">Node to search for</param>
		/// <returns>Device at indicated address</returns>
		private IEnumerable<DanteDeviceDriver> GetDevicesAtHost(ushort host)
		{
			return DeviceDriverLookup.Instance.AllDevices.Where(device => device.NetHost.Address.Host == host);
		}

		/// <summary>
		/// Compile ChannelID string for channel
		/// </summary>
		/// <param name="number">Index within Direction</param>
		/// <param name="subHost">SubHostId of device</param>
		/// <param name="translatorSubHost">SubHostId of Translator</param>
		/// <returns>Lyve Console format ChannelID string</returns>
		private string BuildChannelId(int number, SubHostId subHost, SubHostId translatorSubHost)
		{
			// The subhost prefix is left out when the channel sits on the translator's own
			// subhost, so an ID such as "4" resolves back to that subhost through the default in
			// TryParseChannelId.
			string xformId = translatorSubHost == subHost ? string.Empty : subHost.ToDescription();

			StringBuilder sb = new StringBuilder();

			if (!string.IsNullOrEmpty(xformId))
			{
				sb.Append(xformId).Append(' ');
			}

			sb.Append(number);
			return sb.ToString();
		}


		/// <summary>
		/// Parse Channel 
		/// </summary>
		/// <param name="id">Channel ID to parse</param>
		/// <param name="defaultSubHost">SubHost device is at</param>
		/// <param name="number">Channel number</param>
		/// <param name="subHost">Device subHostID indicated by ID</param>
		/// <returns>Parse success</returns>
		private bool TryParseChannelId(string id, SubHostId defaultSubHost, out int number, out SubHostId subHost)
		{
			// Set before any early return so the out value is defined even when parsing fails;
			// callers then fall back to the device's own subhost.
			subHost = defaultSubHost; // Default value to break circular calls during GetConsoleNodeFromIO()

			string[] parts = id.Split(' ');

			// Workaround for names containing multiple SubHost identifiers (e.g. "CompA 4")
			string subHostText = parts.Length == 1 ? null : parts.First();
			string numberText = parts.Last();

			if (!int.TryParse(numberText, out number))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Cannot parse channel number from \"{0}\" (ID: \"{1}\")", numberText, id);
				return false;
			}

			// An empty or absent subhost token is accepted and leaves the default in place; only a
			// present but unrecognised token fails.
			if (!string.IsNullOrEmpty(subHostText) && !subHostText.TryGetEnumValue(out subHost))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Cannot parse channel SubHost from \"{0}\" (ID: \"{1}\")", subHostText, id);
				return false;
			}

			return true;
		}


		/// <summary>
		/// Generate Channel properties from hardware address
		/// </summary>
		/// <param name="address">Addres to query</param>
		/// <param name="errorMessage">Error message</param>
		/// <returns>Channel properties at indicated address</returns>
		public PatchSource GetSource(Address address, out string errorMessage)
		{
			errorMessage = null;

			// When several drivers report the same host, only the first is used.
			DanteDeviceDriver patchDevice = GetDevicesAtHost(address.Host).FirstOrDefault();
			if (patchDevice == null)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "No Device Driver found (Address: \"{0}\")", address);
				return null;
			}

			// Compensated models are told apart only by classification name; the suffix added
			// below keeps them distinct from plain devices that share a driver name.
			bool isCompensated = compensatedDeviceNames.Contains<string>(patchDevice.DanteDeviceClassification.Name);

			string deviceName = patchDevice.Name + (isCompensated ? CompensatedSuffix : string.Empty);

			SubHostId? translatorSubHost = GetChannelSubHost(patchDevice);
			if (!translatorSubHost.HasValue)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Device Driver incompatible with translator (Address: \"{0}\", Type: \"{1}\")", address, patchDevice.DanteDeviceClassification.UserFriendlyName);
				return null;
			}

			// The address subhost may differ from the translator subhost; BuildChannelId then
			// prefixes it, so the round trip reaches the same collection.
			SubHostId subHost = (SubHostId)address.SubHost;

			var inputs = patchDevice.GetDeviceIOCollection(subHost)?.Inputs?.ToList();
			var index = inputs?.FindIndex(io => io.ParameterisedNetDomain.Address.Equals(address)) ?? -1;

			// FindIndex returns -1 when no input has this address, so the index is checked before
			// the lookup.
			var channel = index >= 0 ? inputs.ElementAtOrDefault(index) : null;
			if (channel == null)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve {0} channel {1} from \"{2}\" (Address: \"{3}\")", subHost, index, patchDevice.DanteDeviceClassification.UserFriendlyName, address);
				return null;
			}

			// The stored ID uses the channel's own Number, not its list position, and
			// GetSourceAddress matches on Number to resolve it.
			int channelNumber = channel.Number;

			return new PatchSource(BuildChannelId(channelNumber, subHost, translatorSubHost.Value), deviceName, DeviceType);
		}

		/// <summary>
		/// Generate hardware address from Channel Properties
		/// </summary>
		/// <param name="channel">Channel properties to map to hardware</param>
		/// <param name="errorMessage">Error message</param>
		/// <returns>Channel address</returns>
		public Address? GetSourceAddress(PatchSource channel, out string errorMessage)
		{
			errorMessage = null;

			if (!DeviceTypes.Contains(channel.Type))
			{
				trace.TraceEvent(TraceEventType.Information, 0, "Device Type not supported (Type: \"{0}\")", channel.Type);
				return null;
			}

			// The suffix must be stripped before the driver lookup, because drivers are registered
			// under the bare name.
			bool isCompensated = channel.Name.EndsWith(CompensatedSuffix);

			string deviceName = isCompensated ? channel.Name.Remove(channel.Name.LastIndexOf(CompensatedSuffix, StringComparison.Ordinal)) : channel.Name;

			// The match on compensated status picks the right driver when a plain and a
			// compensated device share one name.
			DanteDeviceDriver device = GetDeviceDrivers(deviceName).FirstOrDefault(driver => isCompensated == compensatedDeviceNames.Contains<string>(driver.DanteDeviceClassification.Name));
			if (device == null)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "No Device Driver found (Name: \"{0}\")", channel.Name);
				errorMessage = $"{channel.Name} not found";
				return null;
			}

			SubHostId? translatorSubHost = GetChannelSubHost(device);
			if (!translatorSubHost.HasValue)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Device Driver incompatible with translator (Name: \"{0}\", Type: \"{1}\")", channel.Name, device.DanteDeviceClassification.UserFriendlyName);
				return null;
			}

			SubHostId subHost;

			if (!TryParseChannelId(channel.Id, translatorSubHost.Value, out int channelNumber, out subHost))
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to parse ChannelID \"{0}\"", channel.Id);
				return null;
			}

			var deviceIO = device.GetDeviceIOCollection(subHost).Inputs.ToList().FirstOrDefault(io => io.Number == channelNumber);
			if (deviceIO == null)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve {0} channel {1} from \"{2}\" (Name: \"{3}\")", subHost, channelNumber, device.DanteDeviceClassification.UserFriendlyName, channel.Name);
				return null;
			}

			return deviceIO.ParameterisedNetDomain.Address;
		}
	}
}
