/*
 * Prints a table with one row per routing device, showing manufacturer, model and version data
 * taken from the device's ManufacturerVersionsHandler.LatestStatus. The columns are split into two
 * groups: the first holds name, model and manufacturer, and the second holds version strings, ids,
 * serial and capabilities. Print passes the device list and the verbose flag to the shared
 * Tabulator and writes the result.
 */
using System;
using System.Collections.Generic;

using DanteFacade.ConMon;

using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;


namespace DanteDotNet.Diagnostics {

    internal static class ManufacturerVersionsPrinter {

        /// <summary>
        /// Built once and shared by all calls. Each Build call takes a selector for the status
        /// object, a selector applied to that status, and null as its last argument.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> tabulator =
            new Tabulator<RoutingDevice>(
                new ColumnDefinition<RoutingDevice>[] {
                    new ColumnDefinition<RoutingDevice>(
                        name: "name",
                        selectValue: d => d.Names),
                    ColumnDefinition<RoutingDevice>.Build(
                        "model",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        s => s.ModelName,
                        null),
                    ColumnDefinition<RoutingDevice>.Build(
                        "manf",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        s => s.ManufacturerName,
                        null)
                },
                new ColumnDefinition<RoutingDevice>[] {
                    ColumnDefinition<RoutingDevice>.Build(
                        "model ver",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        s => s.ModelVersionString,
                        null),
                    ColumnDefinition<RoutingDevice>.Build(
                        "manf id",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        s => s.ManufacturerId,
                        null),
                    ColumnDefinition<RoutingDevice>.Build(
                        "s/w",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        FormatSoftwareVersion,
                        null),
                    ColumnDefinition<RoutingDevice>.Build(
                        "f/w",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        FormatFirmwareVersion,
                        null),
                    ColumnDefinition<RoutingDevice>.Build(
                        "serial id",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        s => s.SerialId,
                        null),
                    ColumnDefinition<RoutingDevice>.Build(
                        "caps",
                        d => d.ManufacturerVersionsHandler.LatestStatus,
                        s => s.Capabilities,
                        null)
                });


        /// <summary>
        /// Joins the software version and its build number with a space. If SoftwareVersion is
        /// null, ?. yields null, and string concatenation treats that as empty, so the result
        /// starts with a space and then the build text.
        /// </summary>
        private static object FormatSoftwareVersion(
            DeviceManufacturerVersionsStatus status) {

            return status.SoftwareVersion?.ToString() + " " + status.SoftwareVersionBuild.ToString();
        }


        /// <summary>
        /// Same joining as FormatSoftwareVersion, applied to the firmware version and build; a null
        /// FirmwareVersion leaves only a leading space and the build text.
        /// </summary>
        private static object FormatFirmwareVersion(
            DeviceManufacturerVersionsStatus status) {

            return status.FirmwareVersion?.ToString() + " " + status.FirmwareVersionBuild.ToString();
        }


        /// <summary>
        /// Writes the whole tabulated output with one WriteLine, in the order the devices are
        /// enumerated.
        /// </summary>
        public static void Print(
            IEnumerable<RoutingDevice> devices,
            bool verbose) {

            Console.WriteLine(ManufacturerVersionsPrinter.tabulator.Tabulate(devices, verbose));
        }
    }
}
