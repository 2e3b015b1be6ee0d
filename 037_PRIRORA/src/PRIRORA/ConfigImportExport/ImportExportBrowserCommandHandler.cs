/*
 * Drives the config import/export file browser. Both panes are kept to the user config
 * import/export directory on the user data drive, only .csv files are shown, and their metadata
 * gives CSV row counts. Export requests from the display are intercepted here and written as CSV,
 * and then the browser is refreshed. All other display input goes to the base
 * FileBrowserCommandHandler, and the base class's command progress is mirrored in a blocking
 * message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Platform.FileSystem;
using System.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;


namespace PRIRORA.ConfigImportExport
{
    public class ImportExportBrowserCommandHandler : FileBrowserCommandHandler
    {
        private readonly FileCommandBlockingDialogLauncher _blockingMessage = new FileCommandBlockingDialogLauncher();

        public ImportExportBrowserCommandHandler(IFileBrowserDisplayHandler handler,
                                    DisplayNameCreator dnc,
                                    bool sendBothLeftAndRight)
            : base(handler, dnc, sendBothLeftAndRight)
        {
            UserTopLevelDir = SystemFilePaths.UserConfigImportExportDir;
            // The user and system top-level directories are the same folder, so both roots point
            // at the import/export area.
            SystemTopLevelDir = UserTopLevelDir;

            MdReader = new global::ConfigImportExport.CsvMetadataReader();

            m_guiData = new FileNavigatorAssignerArgs { BrowserIsEnabled = m_browserUiEnabled };

            CommandInProgressChanged += HandleCommandInProgress;

            // Both the main pane and the shadow pane start on the user data drive.
            ChangeDisk(BrowserPaneType.Main,   FileSystemFuncs.DiskMgr.UserDataDriveName);
            ChangeDisk(BrowserPaneType.Shadow, FileSystemFuncs.DiskMgr.UserDataDriveName);
        }

        public void InitPaths()
        {
            // Create the directory if not exists
            try
            {
                // CreateDirectory does nothing when the folder already exists. A failure is traced
                // rather than thrown, so building the browser function carries on.
                Directory.CreateDirectory(SystemFilePaths.UserConfigImportExportDir);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Unable to create user config import export directory with {0}", ex);
            }
        }

        /// <summary>
        /// Handles requests to do something with the browser.
        /// </summary>
        public override void InputFromDisplay(ValueEventArgs args)
        {
            var exportArgs = args as ConfigExportValueEventArgs;
            if (exportArgs != null)
            {
                DoExport(exportArgs);
                return;
            }
            
            base.InputFromDisplay(args);
        }

        protected override List<String> GetExtensionFilterList()
        {
            return new List<String> { ".csv" };
        }

        private void DoExport(ConfigExportValueEventArgs args)
        {
            try
            {
                if (args.FormatType == ConfigExportValueEventArgs.ExportFormatType.Csv)
                {

                    DoCsvFileExport(args.FilePath, args.ExportData);
                }

                if (args.FormatType == ConfigExportValueEventArgs.ExportFormatType.Html)
                {
                    // This exception lands in the catch below, so an HTML request is only traced
                    // and never reaches the caller.
                    throw new NotImplementedException("HTML export is not available at present");
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "DoExport Exception when trying to export {0}", e);
            }
            finally
            {
                // The browser is refreshed whether or not the export succeeded, so a newly written
                // file appears.
                UpdateBrowser();
            }
            
        }

        private void DoCsvFileExport(string filePath, List<PathExportData> data)
        {
            var exporter = new PathExportCsvFormatter(filePath, data);
            
            // Passing false means an existing file is never overwritten. WriteToCsv also returns
            // false when there is no data.
            if (!exporter.WriteToCsv(false))
            {
               s_trace.TraceEvent(TraceEventType.Error, 0, "DoCsvFileExport failed to export!");
               return;
            }
            // Only a successful write records the new file as the highlighted path, before the
            // refresh in DoExport's finally block.
            m_highlightedPath = filePath;
        }

        private void HandleCommandInProgress (object sender, CommandProgressEventArgs args)
        {
            _blockingMessage.SetCommandInProgress(args.Command);
        }
    }  

}
