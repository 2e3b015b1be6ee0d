/*
 * Connects the FTDI driver wrapper to the device-detection interface. It reports whether the
 * driver library is present, formats the library version, and turns the driver's device list into
 * communication objects. The static constructor sets up the shared trace source and registers an
 * FTDI diagnostics command with the shared interpreter, once for the type. The interface's version
 * method and that console command both use the same private version lookup.
 */
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace PRIRORA.Communication.Ftdi
{
    public class FtdiDeviceDetector : IDetectsDevices
    {
        static readonly SeverityTraceSource traceSource;

        static FtdiDeviceDetector()
        {
            // The trace source is set before commands are registered, so a diagnostics command
            // never runs against an unset trace source.
            traceSource = new SeverityTraceSource("FtdiDeviceDetector");
            RegisterCommands();
        }

        public FtdiDeviceDetector()
        {
        }

        /// <summary>
        /// DetectionType names the kind of driver used for detection
        /// </summary>
        public string DetectionType
        {
            get
            {
                return "Ftdi";
            }
        }

        /// <summary>
        /// Driver presence, as reported by the driver library.
        /// </summary>
        /// <returns></returns>
        public bool LibraryIsPresent()
        {
            return FtdiDriver.LibraryIsPresent();
        }

        static private bool TryGetLibraryVersion(out string libraryVersion)
        {
            // Callers still get a readable value when the driver call fails.
            libraryVersion = "unknown";
            uint Version = 0;
            FtdiDriver.FT_STATUS status = FtdiDriver.GetLibraryVersion(ref Version);

            if (status != FtdiDriver.FT_STATUS.FT_OK)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Ftdi failed to get Library version: {status}");
                return false;
            }

            // The low three bytes are printed as unpadded hex fields and the top byte is dropped:
            // 0x00021214 becomes "2.12.14", and 0x00030105 becomes "3.1.5".
            libraryVersion = $"{(Version >> 16) & 0xff:x}.{(Version >> 8) & 0xff:x}.{Version & 0xff:x}";

            return true;
        }

        /// <summary>
        /// LibraryVersion identifies the library version
        /// </summary>
        /// <param name="libraryVersion"></param>
        /// <returns></returns>
        bool IDetectsDevices.GetLibraryVersion(out string libraryVersion)
        {
            return TryGetLibraryVersion( out libraryVersion);
        }

        /// <summary>
        /// Search for devices that can be supported by this driver
        /// Return false and null to devices if fatal driver error
        /// </summary>
        public bool DetectDevices(out List<PriroraDeviceCommunication> devices)
        {
            List<FtdiDriver.FT_DEVICE_LIST_INFO_NODE> ftdiFoundDevices = new List<FtdiDriver.FT_DEVICE_LIST_INFO_NODE>();
            FtdiDriver.FT_STATUS status = FtdiDriver.GetDeviceList(ftdiFoundDevices);

            if (status != FtdiDriver.FT_STATUS.FT_OK)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Ftdi detection error: {status}");
                // A driver failure yields null rather than an empty list, so callers can tell an
                // error apart from finding no devices.
                devices = null;
                return false;
            }

            // When no devices are found, the method returns an empty list and true.
            devices = new List<PriroraDeviceCommunication>();

            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Found {ftdiFoundDevices.Count} devices");

            foreach ( var ftdiDevice in ftdiFoundDevices)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"{ftdiDevice}");
                // Results keep the driver's list order, and each node is wrapped by the
                // communication class's factory.
                devices.Add(FtdiDeviceCommunication.GetInstanceForDeviceNodeAndUpdate(ftdiDevice));
            }
            return true;
        }

        static void RegisterCommands()
        {
            Singleton<Interp>.Instance.FindOrAddLevel("FTDI", "FTDI Library Diagnostics").AddCmd(new Cmd
                  ("LibraryVersion", "Show the library version", ShowLibraryVersion));
        }

        static void ShowLibraryVersion()
        {
            string libraryVersion;
            // A failure has already been traced as a warning inside the lookup, so this only
            // reports it on the console.
            if (TryGetLibraryVersion(out libraryVersion))
                System.Console.WriteLine("Library version: " + libraryVersion);
            else
                System.Console.WriteLine("Failed to get library version.");
        }
    }
}
