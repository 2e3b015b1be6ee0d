using System;
using System.Collections.Generic;
using System.Linq;
using NetTypes = PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Diagnostics
{
    /// <summary>
    /// Prints information about Dante IO Devices to the console.
    /// </summary>
    public static class DanteDeviceDriversPrinter
    {
        /// <summary>
        /// The first column set is always shown; the second is appended only when verbose is
        /// requested. The SSLCM column shows a cross for any device that is not a
        /// PriroraConMonDeviceHost. In "audio ready", a cross means no routing device, "!" means a
        /// routing device that is not yet ready, and a check means ready.
        /// </summary>
        private static readonly Tabulator<DanteDeviceDriver> deviceTable =
        new Tabulator<DanteDeviceDriver>(
            new ColumnDefinition<DanteDeviceDriver>[]
            {
        new ColumnDefinition<DanteDeviceDriver>("idx", (d) => d.IndexOnHost)
            ,
        new ColumnDefinition<DanteDeviceDriver>("name", (d) => d.Name)
            ,
        new ColumnDefinition<DanteDeviceDriver>(
            "classification", (d) => d.Classification)
           ,
            new ColumnDefinition<DanteDeviceDriver>(
            "status", (d) => d.NodeNetworkStatus)
                    },
                    new ColumnDefinition<DanteDeviceDriver>[]
                    {
           new ColumnDefinition<DanteDeviceDriver>(
           "browsed name", (d) => d.BrowsedName)
           ,
           new ColumnDefinition<DanteDeviceDriver>(
           "id", (d) => d.DeviceId)
           ,
            ColumnDefinition<DanteDeviceDriver>.Build(
            "SSLCM",
            (d) => d.ConMonDeviceHost,
            (d) => d is PriroraConMonDeviceHost
            ? ((PriroraConMonDeviceHost)d).DeviceImplementsConMonProtocol
            .ToCheckMarkString() : false.ToCheckMarkString(), null)
           ,
            ColumnDefinition<DanteDeviceDriver>.Build(
            "audio ready",
            (d) => d.DanteRoutingDeviceHost,
            (d) => d.RoutingDevice == null ? false.ToCheckMarkString()
            : (!d.IsReadyForAudioRouting ? "!" : true.ToCheckMarkString())
            , null)
           , new ColumnDefinition<DanteDeviceDriver>(
            "io", (c) => c.DeviceIOCollections
                .Select(getCollectionName).AsString(false, false, ","))
                    }
                    );
            /// <summary>
            /// Projects each IO collection onto its name, so the "io" column becomes a
            /// comma-separated list such as "A,B".
            /// </summary>
            private static string getCollectionName(DeviceIOCollection dioc)
            {
                return dioc.Name;
            }
        
            /// <summary>
            /// Prints any number of DanteDeviceDriver objects to the Console.
            /// </summary>
            /// <param name="devices">The list of Dante Device Drivers
            /// to print.</param>
            /// <param name="verbose">If true, the additional columns are
            /// displayed.</param>
            public static void Print(IEnumerable<DanteDeviceDriver> devices, bool verbose)
            {
                // The table is built once and shared, so every call uses the same columns.
                Console.WriteLine(deviceTable.Tabulate(devices, verbose));
            }
        }
    }
