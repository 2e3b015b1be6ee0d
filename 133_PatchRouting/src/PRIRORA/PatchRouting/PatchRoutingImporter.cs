/*
 * Loads a patch CSV and applies its routes, in a fixed order: read the file, find the Information
 * section, collect its key=value pairs, parse DataVersion, find the PatchData section, copy its
 * rows, and require the parsed version to equal PatchFileOptions.CurrentVersion. Only then does
 * the serializer turn the rows into PatchLoaders, the translator turn those into address pairs,
 * and the router receive them. Each failed step posts an error to the status bar, traces it and
 * returns, so a file that fails any check routes nothing.
 */
using PatchRouting;
using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.StatusBarLib;
using System;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.PatchRouting
{
    public class PatchRoutingImporter
    {
        private readonly global::PatchRouting.PatchRouteTranslator
            database
                = new global::PatchRouting.PatchRouteTranslator();
        private readonly global::PatchRouting.PatchRouter
            router
                = new global::PatchRouting.PatchRouter();
        /// <summary>
        /// Created directly rather than fetched from PatchDataSerializerRegistry; both give the
        /// same PatchDataSerializer column layout.
        /// </summary>
        private readonly global::PatchRouting.PatchDataSerializer
            serializer
                = new global::PatchRouting.PatchDataSerializer();

        public PatchRoutingImporter()
        {
            trace.TraceEvent(
                eventType: TraceEventType.Verbose,
                id: 0,
                format: "Initialising {0}",
                args: nameof(PatchRoutingImporter));
        }

        //======================================================================

        private static readonly SeverityTraceSource trace
            = new SeverityTraceSource(name: nameof(PatchRoutingImporter));

        internal void Import(string fileName)
        {
            trace.TraceEvent(
                eventType: TraceEventType.Verbose,
                id: 0,
                format: "Loading {0}",
                args: fileName);

            var csv
                = new CsvDataReader(
                    filePath: fileName,
                    delimiterStr: ",")
                        .ReadDataFromFile();
            // Fails when no row's first cell is a header naming the Information section.
            if (!csv.FindSection(
                    global::PatchRouting.PatchFileOptions
                        .InformationSection,
                    out ushort firstInfoRow,
                    out ushort lastInfoRow))
            {
                StatusBar.SendMessage(
                    new ErrorMsgEventArgs(
                        "Unable to retrieve Patch File Information block.",
                        MsgAssignerArgs.StatusMessageDuration.Long));

                trace.TraceEvent(
                    eventType: TraceEventType.Error,
                    id: 0,
                    message: "Unable to retrieve Patch File Information block.");
                return;
            }
            // Rows in the range whose first cell holds no '=' are skipped, including the blank row
            // the exporter writes before the PatchData header.
            var kvs
                = csv.ReadKeyValues(firstInfoRow, lastInfoRow);
            // If no DataVersion key exists, FirstOrDefault yields a default pair whose Value is
            // null, which TryParseVersion rejects.
            var version
                = kvs
                    .FirstOrDefault(
                        kv => kv.Key
                            .Equals(global::PatchRouting.PatchFileInfo.DataVersionKey))
                            .Value;
            // For example the exporter's text "V1.0" parses to Version 1.0.0.0.
            if (!global::PatchRouting.PatchFileInfo
                    .TryParseVersion(
                        text: version,
                        version: out Version fileVersion))
            {
                StatusBar.SendMessage(
                    new ErrorMsgEventArgs(
                        "Unable to retrieve Patch File Version.",
                        MsgAssignerArgs.StatusMessageDuration.Long));

                trace.TraceEvent(
                    eventType: TraceEventType.Error,
                    id: 0,
                    message: "Unable to retrieve Patch File Version.");
                return;
            }
            // This branch is reached when the file has no PatchData header.
            if (!csv.FindSection(
                    global::PatchRouting.PatchFileOptions
                        .PatchDataSection,
                    out ushort firstDataRow,
                    out ushort lastDataRow))
            {
                StatusBar.SendMessage(
                    new ErrorMsgEventArgs(
                        "Unable to retrieve Patch Data File Version.",
                        MsgAssignerArgs.StatusMessageDuration.Long));

                trace.TraceEvent(
                    eventType: TraceEventType.Error,
                    id: 0,
                    message: "Unable to retrieve Patch Data File Version.");
                return;
            }

            // Fails when the section start lies past the last row or a row cannot be copied.
            if (!csv.TryExtractRows(
                    firstDataRow, lastDataRow,
                    out string[][] columns))
            {
                StatusBar.SendMessage(
                    new ErrorMsgEventArgs(
                        "Unable to retrieve CSV Patch Data.",
                        MsgAssignerArgs.StatusMessageDuration.Long));

                trace.TraceEvent(
                    eventType: TraceEventType.Error,
                    id: 0,
                    message: "Unable to retrieve CSV Patch Data.");
                return;
            }

            // check file version here and fail if unsupported
            if (!fileVersion.Equals(global::PatchRouting.PatchFileOptions.CurrentVersion))
            {
                StatusBar.SendMessage(
                    new ErrorMsgEventArgs(
                        "Patch File Version Unsupported.",
                        MsgAssignerArgs.StatusMessageDuration.Long));

                trace.TraceEvent(
                    eventType: TraceEventType.Error,
                    id: 0,
                    message: "Patch File Version Unsupported.");
                return;
            }

            // Rows equal to the header are skipped, and rows without six cells are traced and left
            // out, so a partly malformed file still applies its valid rows.
            var cells
                = serializer.FromRows(columns);
            var destList
                = database.ToAddressPairs(cells);

            router.ApplyPatches(destList);
            StatusBar.SendMessage(
                new StatusMsgEventArgs(
                    msg: "Patch File Imported.",
                    MsgAssignerArgs.StatusMessageDuration.Long));
        }
    }
}
