/*
 * Prints a table with one row per device, showing name, model, manufacturer, versions, IDs, serial
 * and capabilities. Every column except the name is read from the LatestStatus of the device's
 * ManufacturerVersionsHandler. The tabulator is built once as a static field and reused by
 * ExtractDrive.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
    /// <summary>
    /// Prints the manufacturer and version details of devices.
    /// </summary>
    internal static class ManufacturerVersionsPrinter
    {
        #region Static members

        /// <summary>
        /// The first three columns are passed as an array and the rest as separate arguments. Each
        /// Build call takes a selector for the status object and then a selector for the field
        /// within that status.
        /// </summary>
        private static readonly CmdInterp.OutputFormatting.Tabulator<RoutingDevice> deviceTabulator = new CmdInterp.OutputFormatting.Tabulator<RoutingDevice>
            (
            new CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>[]
            {
                new CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>("name", device => device.Names),
                CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("model", device => device.ManufacturerVersionsHandler.LatestStatus, (record) => record.ModelName),
                CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("manf", device => device.ManufacturerVersionsHandler.LatestStatus, status => status.ManufacturerName)
            },
            CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("model ver", device => device.ManufacturerVersionsHandler.LatestStatus, status => status.ModelVersionString),
            CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("manf id", device => device.ManufacturerVersionsHandler.LatestStatus, status => status.ManufacturerId),
            CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("s/w", handler => handler.ManufacturerVersionsHandler.LatestStatus, FormatSoftwareVersion),
            CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("f/w", handler => handler.ManufacturerVersionsHandler.LatestStatus, FormatFirmwareVersion),
            CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("serial id", device => device.ManufacturerVersionsHandler.LatestStatus, status => status.SerialId),
            CmdInterp.OutputFormatting.ColumnDefinition<RoutingDevice>.Build("caps", device => device.ManufacturerVersionsHandler.LatestStatus, status => status.Capabilities)
            );

        #endregion

        private static object FormatSoftwareVersion(DanteFacade.ConMon.DeviceManufacturerVersionsStatus status)
        {
            // If SoftwareVersion is null, the ?. operator yields null, and concatenation treats
            // that as empty. A missing version with build 42 therefore shows as " 42", with a
            // leading space.
            return status.SoftwareVersion?.ToString() + " " + status.SoftwareVersionBuild.ToString();
        }

        private static object FormatFirmwareVersion(DanteFacade.ConMon.DeviceManufacturerVersionsStatus status)
        {
            // This builds the firmware string the same way as the software one. A null
            // FirmwareVersion leaves only a space followed by the build number.
            return status.FirmwareVersion?.ToString() + " " + status.FirmwareVersionBuild.ToString();
        }

        #region Diagnostics methods

        /// <summary>
        /// The resetChangeFlagDiagnostics flag is passed on unchanged as the second argument of
        /// Tabulate.
        /// </summary>
        public static void ExtractDrive(IEnumerable<RoutingDevice> allDevices, bool resetChangeFlagDiagnostics)
        {
            
            Console.WriteLine($"{deviceTabulator.Tabulate(allDevices, resetChangeFlagDiagnostics)}");


        }
        #endregion
    }

}
