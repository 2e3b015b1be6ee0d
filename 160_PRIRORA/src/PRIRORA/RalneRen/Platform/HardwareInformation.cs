/*
 * Collects a snapshot of console hardware details into static properties. The console serial
 * number comes from the first line of a text file, and disk, CPU, memory, network, video,
 * motherboard and BIOS data come from WMI queries. BuildData clears everything and then runs each
 * Init step in a fixed order. Each step creates labelled HardwareInformationItem objects, stores
 * them in its own property or per-device list, and appends them to HardwareInformationItems, so
 * that list follows the order of the steps. Values that can't be read become "N/A". Four steps
 * skip their reading unless the process is on a console or pretending to be one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.RalneRen.Platform
{
	public static class HardwareInformation
	{
		#region Public methods

        /// <summary>
        /// Rebuilds all data from scratch. ResetVariables has to run first; without it a second
        /// call would append a second set of entries to every list. While the call is running,
        /// single-value properties may still be null and lists may be partly filled.
        /// </summary>
        public static void BuildData()
		{
			ResetVariables();

			InitConsoleSerialNumber();

			InitHardDriveData();

			InitProcessorData();

			InitPhysicalMemoryData();

			InitNetworkAdapterData();

			InitVideoControllerData();

			InitMotherboardData();

			InitCBiosData();
		}

		#endregion

		#region Properties
        /// <summary>
        /// Placeholder for any value that is skipped, missing or fails to read. The disk sort also
        /// relies on it: a MediaType read as "N/A" doesn't contain "Fixed", so that drive ranks as
        /// non-fixed.
        /// </summary>
        private const string NotAvailable = "N/A";
        /// <summary>
        /// Read only on a console or when pretending to be one, and only its first line is used.
        /// </summary>
        private const string SerialNumberFilePath = @"D:\SerialNumber.txt";
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("HardwareInformation", SourceLevels.Information);
		/// <summary>
		/// Each single-value item gets a fresh object from its Init step on every BuildData call,
		/// and is null only between ResetVariables and that step.
		/// </summary>
		public static HardwareInformationItem ConsoleSerialNumber { get; private set; }
		public static HardwareInformationItem SsdSerialNumber { get; private set; }
		public static HardwareInformationItem SsdModel { get; private set; }
		public static HardwareInformationItem ProcessorName { get; private set; }
		public static HardwareInformationItem ProcessorDescription { get; private set; }
        /// <summary>
        /// The per-device lists are filled in step, so entry i of the manufacturer, serial number
        /// and capacity lists all describe the same memory module; the network and video lists pair
        /// up the same way.
        /// </summary>
        private static readonly List<HardwareInformationItem> physicalMemoryManufacturer = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> PhysicalMemoryManufacturer => physicalMemoryManufacturer;
        private static readonly List<HardwareInformationItem> physicalMemorySerialNumber = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> PhysicalMemorySerialNumber => physicalMemorySerialNumber;
        private static readonly List<HardwareInformationItem> physicalMemoryCapacity = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> PhysicalMemoryCapacity => physicalMemoryCapacity;
        private static readonly List<HardwareInformationItem> networkAdapterManufacturer = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> NetworkAdapterManufacturer => networkAdapterManufacturer;
        private static readonly List<HardwareInformationItem> networkAdapterName = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> NetworkAdapterName => networkAdapterName;
        private static readonly List<HardwareInformationItem> networkAdapterMacAddress = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> NetworkAdapterMacAddress => networkAdapterMacAddress;
        private static readonly List<HardwareInformationItem> videoControllerName = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> VideoControllerName => videoControllerName;
        private static readonly List<HardwareInformationItem> videoControllerDriverDate = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> VideoControllerDriverDate => videoControllerDriverDate;
        private static readonly List<HardwareInformationItem> videoControllerDriverVersion = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> VideoControllerDriverVersion => videoControllerDriverVersion;
		public static HardwareInformationItem MotherboardManufacturer { get; private set; }
		public static HardwareInformationItem MotherboardProduct { get; private set; }
		public static HardwareInformationItem BiosManufacturer { get; private set; }
		public static HardwareInformationItem BiosVersion { get; private set; }
		public static HardwareInformationItem BiosReleaseDate { get; private set; }
        /// <summary>
        /// Holds every item in creation order, e.g. Console Serial Number, SSD Serial Number, SSD
        /// Model, Processor Name and so on. Per-device items are interleaved by device: Memory 1
        /// Manufacturer, Memory 1 Serial Number, Memory 1 Capacity, Memory 2 Manufacturer.
        /// </summary>
        private static readonly List<HardwareInformationItem> hardwareInformationItems = new List<HardwareInformationItem>();
        public static List<HardwareInformationItem> HardwareInformationItems => hardwareInformationItems;
        #endregion

		#region Private methods

        /// <summary>
        /// The lists are cleared in place rather than replaced, because they are readonly and the
        /// public properties hand out these same instances.
        /// </summary>
        private static void ResetVariables()
		{
			ConsoleSerialNumber = null;
			SsdSerialNumber = null;
			SsdModel = null;
			ProcessorName = null;
			ProcessorDescription = null;
			PhysicalMemoryManufacturer.Clear();
			PhysicalMemorySerialNumber.Clear();
			PhysicalMemoryCapacity.Clear();
			NetworkAdapterManufacturer.Clear();
			NetworkAdapterName.Clear();
			NetworkAdapterMacAddress.Clear();
			VideoControllerName.Clear();
			VideoControllerDriverDate.Clear();
			VideoControllerDriverVersion.Clear();
			MotherboardManufacturer = null;
			MotherboardProduct = null;
			BiosManufacturer = null;
			BiosVersion = null;
			BiosReleaseDate = null;
			HardwareInformationItems.Clear();
		}

        /// <summary>
        /// The item is added to the master list before any check, so it is listed even when its
        /// value ends up as N/A.
        /// </summary>
        private static void InitConsoleSerialNumber()
		{
			ConsoleSerialNumber = new HardwareInformationItem("Console Serial Number");
			HardwareInformationItems.Add(ConsoleSerialNumber);

            // Off a console, and without the pretend flag, the file is never touched.
            if (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)
			{
				ConsoleSerialNumber.Value = NotAvailable;
				return;
			}

			try
			{
                if (!File.Exists(SerialNumberFilePath))
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "Console Serial Number file not found");
					ConsoleSerialNumber.Value = NotAvailable;
					return;
				}

				// Get list of strings
                string[] con = File.ReadAllLines(SerialNumberFilePath);
				// An empty file gives a zero-length array, which is reported as N/A rather than
				// indexed.
				if (con.Length == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "Console Serial Number file empty");
					ConsoleSerialNumber.Value = NotAvailable;
					return;
				}

				// The serial number is the first line
				string tfNumber = con[0];
				if (tfNumber == null)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "Console Serial Number read is null");
					ConsoleSerialNumber.Value = NotAvailable;
					return;
				}
				ConsoleSerialNumber.Value = tfNumber;
			}
			catch (Exception ex)
			{
				// Any read error, such as denied access or an I/O failure, is logged and reported
				// as N/A, so the remaining BuildData steps still run.
				traceSource.TraceEvent(TraceEventType.Error, 0, ex.Message);
				ConsoleSerialNumber.Value = NotAvailable;
			}
		}

        /// <summary>
        /// Reports a single drive. The query returns every disk, and the sort below ranks them so
        /// that index 0 holds the drive to report.
        /// </summary>
        private static void InitHardDriveData()
		{
			SsdSerialNumber = new HardwareInformationItem("SSD Serial Number");
			HardwareInformationItems.Add(SsdSerialNumber);

			SsdModel = new HardwareInformationItem("SSD Model");
			HardwareInformationItems.Add(SsdModel);

			using (WmiQuery wmiHardDrivesQuery = new WmiQuery("SELECT * FROM Win32_DiskDrive", traceSource))
			{
				wmiHardDrivesQuery.Run();
				// With no drives, both items are set to N/A, because the results[0] lookup below
				// would otherwise fail.
				if (wmiHardDrivesQuery.NumResults == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "No hard-drives attached");
					SsdSerialNumber.Value = NotAvailable;
					SsdModel.Value = NotAvailable;
					return;
				}

				// Sort results so that 'Fixed' media types come first, and by their index value
				List<ManagementObject> results = new List<ManagementObject>(wmiHardDrivesQuery.ResultsList);
				// Fixed media sorts before all other media types, and ties are broken by ascending
				// WMI Index, with an unparsable Index counted as 0. Example: A (removable, Index
				// 0), B (fixed, Index 2) and C (fixed, Index 1) sort to C, B, A, so C's serial
				// number and model are reported.
				results.Sort(delegate(ManagementObject object1, ManagementObject object2)
				{
					bool object1IsFixedMedia = GetPropertyValue(object1, "MediaType").Contains("Fixed");
					bool object2IsFixedMedia = GetPropertyValue(object2, "MediaType").Contains("Fixed");
					if (object1IsFixedMedia && !object2IsFixedMedia)
					{
						return -1; // Yes, this should be return -1 rather than returning 1
					}
					
					if (object2IsFixedMedia && !object1IsFixedMedia)
					{
						return 1; // Yes, this should be return 1 rather than returning -1
					}

					int object1Index;
					if (!int.TryParse(GetPropertyValue(object1, "Index"), out object1Index))
					{
						object1Index = 0;
					}

					int object2Index;
					if (!int.TryParse(GetPropertyValue(object2, "Index"), out object2Index))
					{
						object2Index = 0;
					}

					// The difference of the two indexes gives the sign the sort needs; e.g. 1 - 2
					// = -1 puts Index 1 before Index 2.
					return object1Index - object2Index;
				});

				ManagementObject item = results[0];
                SsdSerialNumber.Value = GetPropertyValue(item, "SerialNumber");
                SsdModel.Value = GetPropertyValue(item, "Model");
			}
		}

		/// <summary>
		/// Only the CPU0 device is queried. If more than one row comes back, a warning is logged
		/// and the first row is used.
		/// </summary>
		private static void InitProcessorData()
		{
			ProcessorName = new HardwareInformationItem("Processor Name");
			HardwareInformationItems.Add(ProcessorName);

			ProcessorDescription = new HardwareInformationItem("Processor Description");
			HardwareInformationItems.Add(ProcessorDescription);

            using (WmiQuery wmiProcessorQuery = new WmiQuery("SELECT * FROM Win32_Processor WHERE DeviceID=\"CPU0\"", traceSource))
			{
				wmiProcessorQuery.Run();

				if (wmiProcessorQuery.NumResults == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "InitProcessorData: Unexpected WMI query result: No results found");
                    ProcessorName.Value = NotAvailable;
                    ProcessorDescription.Value = NotAvailable;
					return;
				}

				if (wmiProcessorQuery.NumResults > 1)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "InitProcessorData: Unexpected WMI query result: {0} results found", wmiProcessorQuery.NumResults);
				}
				ManagementObject item = wmiProcessorQuery.ResultsList[0];

                ProcessorName.Value = GetPropertyValue(item, "Name");
                ProcessorDescription.Value = GetPropertyValue(item, "Description");
			}
		}

        /// <summary>
        /// Unlike the single-value steps, this adds nothing when the query finds no modules, so the
        /// memory lists stay empty instead of holding N/A. Labels count from 1: the module at
        /// ResultsList index 0 is named "Memory 1".
        /// </summary>
        private static void InitPhysicalMemoryData()
		{
            using (WmiQuery wmiMemoryQuery = new WmiQuery("SELECT * FROM Win32_PhysicalMemory", traceSource))
			{
				wmiMemoryQuery.Run();

				if (wmiMemoryQuery.NumResults == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "InitPhysicalMemoryData: Unexpected WMI query result: no results found");
					return;
				}

				for (int memoryIndex = 0; memoryIndex < wmiMemoryQuery.NumResults; memoryIndex++)
				{
					ManagementObject item = wmiMemoryQuery.ResultsList[memoryIndex];
					int memoryNumber = memoryIndex + 1;
					HardwareInformationItem infoItem;

					infoItem = new HardwareInformationItem(string.Format("Memory {0} Manufacturer", memoryNumber)) { Value = GetPropertyValue(item, "Manufacturer") };
					PhysicalMemoryManufacturer.Add(infoItem);
					HardwareInformationItems.Add(infoItem);

					infoItem = new HardwareInformationItem(string.Format("Memory {0} Serial Number", memoryNumber)) { Value = GetPropertyValue(item, "SerialNumber") };
					PhysicalMemorySerialNumber.Add(infoItem);
					HardwareInformationItems.Add(infoItem);

					infoItem = new HardwareInformationItem(string.Format("Memory {0} Capacity", memoryNumber)){ Value = GetPropertyValue(item, "Capacity") };
					PhysicalMemoryCapacity.Add(infoItem);
					HardwareInformationItems.Add(infoItem);
				}
			}
		}

        /// <summary>
        /// Off a console this step adds no entries at all, not even N/A ones. The WMI filter keeps
        /// only physical adapters that report a MAC address, and labels count from 1 as for memory.
        /// </summary>
        private static void InitNetworkAdapterData()
			// Only physical NICs that have a MAC address
		{
            if (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)
			{
				return;
			}

            using (WmiQuery wmiNicQuery = new WmiQuery("SELECT Manufacturer, Name, MACAddress FROM Win32_NetworkAdapter WHERE PhysicalAdapter = TRUE AND NOT MACAddress = NULL", traceSource))
			{
				wmiNicQuery.Run();

				if (wmiNicQuery.NumResults == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "InitNetworkAdapterData: Unexpected WMI query result: no results found");
					return;
				}

				for (int nicIndex = 0; nicIndex < wmiNicQuery.NumResults; nicIndex++)
				{
					ManagementObject item = wmiNicQuery.ResultsList[nicIndex];
					int nicNumber = nicIndex + 1;
					HardwareInformationItem infoItem;

					infoItem = new HardwareInformationItem(string.Format("N/w Adapter {0} Manufacturer", nicNumber)){ Value = GetPropertyValue(item, "Manufacturer") };
					NetworkAdapterManufacturer.Add(infoItem);
					HardwareInformationItems.Add(infoItem);

					infoItem = new HardwareInformationItem(string.Format("N/w Adapter {0} Name", nicNumber)){ Value = GetPropertyValue(item, "Name") };
					NetworkAdapterName.Add(infoItem);
					HardwareInformationItems.Add(infoItem);

					infoItem = new HardwareInformationItem(string.Format("N/w Adapter {0} MAC Address", nicNumber)){ Value = GetPropertyValue(item, "MACAddress") };
					NetworkAdapterMacAddress.Add(infoItem);
					HardwareInformationItems.Add(infoItem);
				}
			}
		}

        /// <summary>
        /// Runs on every machine, with no console check. Controllers are labelled from 1, and three
        /// items are added per controller.
        /// </summary>
        private static void InitVideoControllerData()
		{
            using (WmiQuery wmiVideoControllerQuery = new WmiQuery("SELECT Name, DriverDate, DriverVersion FROM Win32_VideoController", traceSource))
			{
				wmiVideoControllerQuery.Run();

				if (wmiVideoControllerQuery.NumResults == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "InitVideoControllerData: Unexpected WMI query result: no results found");
					return;
				}

				for (int videoIndex = 0; videoIndex < wmiVideoControllerQuery.NumResults; videoIndex++)
				{
					ManagementObject item = wmiVideoControllerQuery.ResultsList[videoIndex];
					int videoNumber = videoIndex + 1;
					HardwareInformationItem infoItem;

					infoItem = new HardwareInformationItem(string.Format("Video Controller {0} Name", videoNumber)){ Value = GetPropertyValue(item, "Name") };
					VideoControllerName.Add(infoItem);
					HardwareInformationItems.Add(infoItem);
					
					infoItem = new HardwareInformationItem(string.Format("Video Controller {0} Driver Date", videoNumber)){ Value = GetPropertyValue(item, "DriverDate") };
					VideoControllerDriverDate.Add(infoItem);
					HardwareInformationItems.Add(infoItem);
					
					infoItem = new HardwareInformationItem(string.Format("Video Controller {0} Driver Version", videoNumber)){ Value = GetPropertyValue(item, "DriverVersion") };
					VideoControllerDriverVersion.Add(infoItem);
					HardwareInformationItems.Add(infoItem);
				}
			}
		}

        /// <summary>
        /// Both items are listed first and set to N/A off a console. If the query returns no rows,
        /// they stay in the list with no value assigned; if it returns several rows, a warning is
        /// logged and the first row is used.
        /// </summary>
        private static void InitMotherboardData()
		{
			MotherboardManufacturer = new HardwareInformationItem("Motherboard Manufacturer");
			HardwareInformationItems.Add(MotherboardManufacturer);

			MotherboardProduct = new HardwareInformationItem("Motherboard Product");
			HardwareInformationItems.Add(MotherboardProduct);

            if (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)
			{
				MotherboardManufacturer.Value = NotAvailable;
				MotherboardProduct.Value = NotAvailable;
				return;
			}

			using (WmiQuery wmiMotherboardQuery = new WmiQuery("SELECT Manufacturer, Product FROM Win32_BaseBoard", traceSource))
			{
				wmiMotherboardQuery.Run();

				if (wmiMotherboardQuery.NumResults == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "InitMotherboardData: Unexpected WMI query result: no results found");
					return;
				}
				else if (wmiMotherboardQuery.NumResults > 1)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "More than one motherboard WMI query result found");
				}

				ManagementObject item = wmiMotherboardQuery.ResultsList[0];

				MotherboardManufacturer.Value = GetPropertyValue(item, "Manufacturer");
				MotherboardProduct.Value = GetPropertyValue(item, "Product");
			}
		}

        /// <summary>
        /// Follows the same pattern as the motherboard step for the three BIOS items: N/A off a
        /// console, no value assigned on zero rows, and the first row used with a warning when
        /// there are several.
        /// </summary>
        private static void InitCBiosData()
		{
			BiosManufacturer = new HardwareInformationItem("BIOS Manufacturer");
			HardwareInformationItems.Add(BiosManufacturer);
			
			BiosVersion = new HardwareInformationItem("BIOS Version");
			HardwareInformationItems.Add(BiosVersion);

			BiosReleaseDate = new HardwareInformationItem("BIOS Release Date");
			HardwareInformationItems.Add(BiosReleaseDate);

            if (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)
			{
				BiosManufacturer.Value = NotAvailable;
				BiosVersion.Value = NotAvailable;
				BiosReleaseDate.Value = NotAvailable;
				return;
			}

            using (WmiQuery wmiBiosQuery = new WmiQuery("SELECT Manufacturer, BIOSVersion, ReleaseDate FROM Win32_BIOS", traceSource))
			{
				wmiBiosQuery.Run();

				if (wmiBiosQuery.NumResults == 0)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "InitBiosData: Unexpected WMI query result: no results found");
					return;
				}
				else if (wmiBiosQuery.NumResults > 1)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "More than one BIOS WMI query result found");
				}

				ManagementObject item = wmiBiosQuery.ResultsList[0];
				BiosManufacturer.Value = GetPropertyValue(item, "Manufacturer");
				BiosVersion.Value = GetPropertyValue(item, "BIOSVersion");
				BiosReleaseDate.Value = GetPropertyValue(item, "ReleaseDate");
			}
		}

        #endregion

		#region Private static methods

        /// <summary>
        /// Turns a WMI property into display text. A string array is joined with ", " and trimmed,
        /// e.g. {"A", "B"} gives "A, B". Other values go through ToString and Trim. A null object
        /// or null value gives N/A. Any exception, such as an unknown property name or Aggregate
        /// throwing on an empty array, also gives N/A.
        /// </summary>
        private static string GetPropertyValue(ManagementBaseObject obj, string propertyName)
		{
			try
			{
				object propertyValueObject = obj?.GetPropertyValue(propertyName);
				if (propertyValueObject is string[] propertyValueArray)
				{
                    return propertyValueArray.Aggregate((first, second) => first + ", " + second).Trim();
				}
				else
				{
					return propertyValueObject?.ToString().Trim() ?? NotAvailable;
				}
			}
			catch (Exception)
			{
				return NotAvailable;
			}
		}
		#endregion
	}
}
