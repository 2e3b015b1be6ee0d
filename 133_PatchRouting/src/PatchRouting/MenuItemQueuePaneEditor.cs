namespace PatchRouting;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.NetworkTypes.MsgAssignerArgs.Types;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

/// <summary>
/// Handles rendering Dante Mappings.
/// </summary>
internal class MenuItemQueuePaneEditor : ToolboxLoaderPaneEditor
{
   /// <summary>
   /// The sole Valid console option Dante Device Mappings will recognise.
   /// </summary>
   private const string DanteOption = "Dante";

   /// <summary>
   /// Dante Device ID that uses the "Compensated Dante I/O Card" Description must be appended with to
   /// create an accurate device name.
   /// </summary>
   private const string CompensatedSuffix = " (Comp)";

   /// <summary>
   /// The sub-hosts (Device Types) that Dante Devices Programmed may meaningfully point to.
   /// </summary>
   private readonly SubHostId[] inputSubHosts =
   {
      SubHostId.MadioInput, // 8 I/O Dante Stage Box (Compensated), 16 I/O Dante Studio Interface (Compensated), 8 I/O Dante SD Card
      SubHostId.MadiiInput  // 16 In Dante Stage Box (Compensated)
   };

   /// <summary>
   /// The set of Device Versions our Console Device Programmes are mapped onto.
   /// </summary>
   private readonly string[] compensatedVersions =
   {
      "8 I/O Dante Stage Box (Compensated)",
      "16 In Dante Stage Box (Compensated)"
   };

   private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteSourceTranslator");


   public string[] ExitOptions { get { return new[] { DanteOption }; } }

   /// Retrieves all <see cref="DanteDeviceDriver">Dante Device Drivers</see> matching the specified user-friendly description
   private IEnumerable<DanteDeviceDriver> GetDriversByDescription(string description)
   {
      return DeviceDriverLookup.Instance.GetDeviceDrivers(description, false);
   }

   /// Retrieves the correct <see cref="Classification">Device Type</see> of the specified
   /// <see cref="DanteDeviceDriver">Dante Device Driver</see>. E.g. the type containing the valid IO Collection that
   /// can be used to Create Rendezvous.
   private SubHostId? FindInputSubHost(DanteDeviceDriver driver)
   {
      // Callers pass only non-null drivers; this asserts that precondition.
      PriroraAssert.Assert(driver != null);
      // The first sub-host in inputSubHosts that has at least one input wins, so their order
      // decides the default sub-host.
      foreach (SubHostId id in inputSubHosts)
      {
         DeviceIOCollection? collection = driver.GetDeviceIOCollection(id);
         if (collection?.Inputs?.Any() == true)
         {
            // Found a valid Sub Host
            return id;
         }
      }

      trace.TraceEvent(TraceEventType.Error, 0, "Device Driver has no channels of supported types (Type: \"{0}\"; Name: \"{1}\")", driver.DanteDeviceClassification.UserFriendlyName, driver.Name);
      return null;
   }

   private IEnumerable<DanteDeviceDriver> GetDriversOnHost(ushort host)
   {
      return DeviceDriverLookup.Instance.AllDevices
         .Where(device => device.NetHost.Address.Host == host);
   }

   /// Constructs a database-acceptable string to identify the given ChannelID and Sub-Host.
   private string FormatChannelId(int channelNumber, SubHostId subHost, SubHostId defaultSubHost)
   {
      // The default sub-host is left out, so channel 5 on it gives "5", while another sub-host
      // gives its description, a space, then the number.
      string subHostString = defaultSubHost == subHost ? string.Empty : subHost.ToDescription();
      StringBuilder idString = new();
      if (!string.IsNullOrEmpty(subHostString))
      {
         idString.Append(subHostString).Append(' ');
      }

      idString.Append(channelNumber);

      return idString.ToString();
   }

   /// Reads an ID provided in the format "[SubHost ]ChannelNumber" and extracts the
   /// <see cref="SubHostId">SubHost</see> (if specified) and <see cref="int">ChannelNumber</see>.
   private bool TryParseChannelId(string id, SubHostId defaultSubHost, out int channelNumber, out SubHostId subHost)
   {
      subHost = defaultSubHost;
      // Only the first and last space-separated parts are read; "X 5" gives sub-host X and channel
      // 5, and a single part keeps the default sub-host.
      string[] idParts = id.Split(' ');
      string? endOfString = idParts.Length == 1 ? null : idParts.First();
      string numeral = idParts.Last();

      if (!int.TryParse(numeral, out channelNumber))
      {
         trace.TraceEvent(TraceEventType.Error, 0, "Cannot parse channel number from \"{0}\" (ID: \"{1}\")", numeral, id);
         return false;
      }

      // An empty sub-host part is ignored and the default is kept.
      if (!string.IsNullOrEmpty(endOfString) && !endOfString.TryGetEnumValue(out subHost))
      {
         trace.TraceEvent(TraceEventType.Error, 0, "Cannot parse channel SubHost from \"{0}\" (ID: \"{1}\")", endOfString, id);
         return false;
      }

      return true;
   }

   public ProjectProviderPaneEditor? ResolveDevice(Address address, out string? error)
   {
      error = null;
      // Instance handles Dante Devices on ANY Hosts that are being Monitored
      DanteDeviceDriver? driver = GetDriversOnHost(address.Host).FirstOrDefault();

      if (driver is null)
      {
         trace.TraceEvent(TraceEventType.Information, 0, "No Device Driver found (Address: \"{0}\")", address);
         return null;
      }
      // Determine if it can report "v3 Accurately" by checking the name against our approved list of descriptions
      bool isVersion3 = compensatedVersions.Contains(driver.DanteDeviceClassification.Name);
      // Create the name the Database expects
      string driverName = driver.Name + (isVersion3 ? CompensatedSuffix : string.Empty);

      // Locate the necessary host
      SubHostId? subHost = FindInputSubHost(driver);
      if (subHost is null)
      {
         trace.TraceEvent(TraceEventType.Warning, 0, "Device Driver incompatible with translator (Address: \"{0}\", Type: \"{1}\")", address, driver.DanteDeviceClassification.UserFriendlyName);
         return null;
      }

      // Find the DeviceIO
      SubHostId typeRequired = (SubHostId)address.SubHost;
      // Determine which channel we are looking at
      List<DeviceIO> channels = driver.GetDeviceIOCollection(typeRequired)?.Inputs?.ToList() ?? new List<DeviceIO>();
      // A missing address gives index -1, which ElementAtOrDefault turns into null and the check
      // below reports.
      int channelIndex = channels.FindIndex(channel => channel.ParameterisedNetDomain.Address.Equals(address));

      // Resolve the DeviceIO at the index
      DeviceIO? deviceChannel = channels.ElementAtOrDefault(channelIndex);
      if (deviceChannel is null)
      {
         trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve {0} channel {1} from \"{2}\" (Address: \"{3}\")", typeRequired, channelIndex, driver.DanteDeviceClassification.UserFriendlyName, address);
         return null;
      }

      // The sub-host found above is only the default used to shorten the Id; the channel's own
      // sub-host is written whenever it differs.
      return new ProjectProviderPaneEditor(FormatChannelId(deviceChannel.Number, typeRequired, subHost.Value), driverName, DanteOption);
   }

   public Address? RegisterAddin(ProjectProviderPaneEditor record, out string? error)
   {
      error = null;
      if (!ExitOptions.Contains(record.Type))
      {
         // Invalid device type
         trace.TraceEvent(TraceEventType.Information, 0, "Device Type not supported (Type: \"{0}\")", record.Type);
         return null;
      }

      // The Database Entry can be called either "Description" or "Description (Comp)" to indicate V3 Compatibility.
      // Determine Which Version the database is trying to Resolve and Process the name as necessary.
      bool isV3Required = record.Name.EndsWith(CompensatedSuffix);
      // Ordinal LastIndexOf matches the ordinal EndsWith test, so only the trailing suffix is
      // removed.
      string driverDescription = isV3Required
         ? record.Name.Remove(record.Name.LastIndexOf(CompensatedSuffix, StringComparison.Ordinal))
         : record.Name;


      // Database has given us a user-friendly name, so translate that into a meaningful description
      DanteDeviceDriver? driver = GetDriversByDescription(driverDescription)
         .FirstOrDefault(x => isV3Required == compensatedVersions.Contains(x.DanteDeviceClassification.Name));

      if (driver is null)
      {
         trace.TraceEvent(TraceEventType.Information, 0, "No Device Driver found (Name: \"{0}\")", record.Name);
         // Only this failure sets an error, so only an unknown device name reaches the operator's
         // status bar; other failures are traced only.
         error = record.Name + " not found";
         return null;                                // User may have requested the wrong Version
      }

      // Locate the necessary host
      SubHostId? foundType = FindInputSubHost(driver);
      if (foundType is null)
      {
         trace.TraceEvent(TraceEventType.Warning, 0, "Device Driver incompatible with translator (Name: \"{0}\", Type: \"{1}\")", record.Name, driver.DanteDeviceClassification.UserFriendlyName);
         return null;
      }
      // Determine necessary ChannelID or Index
      if (!TryParseChannelId(record.Id, foundType.Value, out int channel, out SubHostId subHost))
      {
         trace.TraceEvent(TraceEventType.Error, 0, "Failed to parse ChannelID \"{0}\"", record.Id);
         return null;
      }

      // Resolve the DeviceIO at the index
      DeviceIO? deviceChannel = driver.GetDeviceIOCollection(subHost).Inputs.ToList()
         .FirstOrDefault(x => x.Number == channel);

      if (deviceChannel is null)
      {
         trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve {0} channel {1} from \"{2}\" (Name: \"{3}\")", subHost, channel, driver.DanteDeviceClassification.UserFriendlyName, record.Name);
         return null;
      }

      return deviceChannel.ParameterisedNetDomain.Address;
   }
}
