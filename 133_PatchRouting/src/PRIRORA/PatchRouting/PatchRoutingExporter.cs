/*
 * Writes the current routes to a CSV file in two sections: an Information section of key=value
 * rows, a blank row, then a PatchData section. CurrentRoutesReader, built around the exporter's
 * PatchRouteTranslator, reads the routes and turns them into PatchLoaders through
 * BuildPatchLoaders. The serializer registered for the current file version then turns these into
 * rows. A status bar message follows a completed write.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.StatusBarLib;
using System.Diagnostics;

namespace PRIRORA.PatchRouting
{
    public class PatchRoutingExporter
    {
        private readonly global::PatchRouting.CurrentRoutesReader
            patchSource;
        private readonly global::PatchRouting.PatchRouteTranslator
            database
                = new global::PatchRouting.PatchRouteTranslator();
        /// <summary>
        /// Looked up for PatchFileOptions.CurrentVersion, the one version the registry holds, so it
        /// matches the DataVersion written into the Information section.
        /// </summary>
        private readonly global::PatchRouting.PatchDataSerializer
            serializer
                = global::PatchRouting.PatchDataSerializerRegistry.GetSerializer(
                                global::PatchRouting.PatchFileOptions.CurrentVersion);

        public PatchRoutingExporter()
        {
            trace.TraceEvent(
                eventType: TraceEventType.Verbose,
                id: 0,
                message: "Initialising");
            // Field initialisers run before this body, so the translator passed here already
            // exists.
            patchSource = new global::PatchRouting.CurrentRoutesReader(
                database);
        }

        //----------------------------------------------------------------------

        private static readonly SeverityTraceSource trace
            = new SeverityTraceSource(
                name: nameof(PatchRoutingExporter));

        /// <summary>
        /// On import, FindSection for Information ends at the row before the PatchData header, so
        /// this blank row falls inside the Information range. ReadKeyValues then skips it because
        /// its cell has no '='.
        /// </summary>
        private static readonly string[] emptyRow = new string[] { string.Empty };

        internal void Export(string fileName)
        {
            trace.TraceEvent(
                eventType: TraceEventType.Verbose,
                id: 0,
                format: "Saving {0}",
                args: fileName);

            using (var csv = new CsvDataWriter(
                filePath: fileName,
                forceOverwrite: true))
            {
                csv.WriteRowData(new string[] { global::PatchRouting.PatchFileInfo
                    .FormatSectionHeader(
                        sectionName: global::PatchRouting.PatchFileOptions
                            .InformationSection
                    ) });
                foreach (var dirItem in global::PatchRouting.PatchFileInfo
                    .GetInformationRows())
                {
                    csv.WriteRowData(dirItem);
                }
                csv.WriteRowData(emptyRow);
                
                csv.WriteRowData(new string[] { global::PatchRouting.PatchFileInfo
                    .FormatSectionHeader(
                        sectionName: global::PatchRouting.PatchFileOptions
                            .PatchDataSection
                        ) });
                var patchList = patchSource.BuildPatchLoaders();
                foreach (var cell in serializer
                    .ToRows(patchList))
                {
                    csv.WriteRowData(cell);
                }
            }

            // Sent only after the using block has disposed the writer; an exception while writing
            // means this message is never sent.
            StatusBar.SendMessage(
                new StatusMsgEventArgs(
                    msg: "Patch File Exported.",
                    MsgAssignerArgs.StatusMessageDuration.Long));
        }
    }
}
