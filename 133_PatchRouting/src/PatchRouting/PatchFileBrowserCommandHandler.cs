using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.PatchRoutingArgs;
using PRIRORA.PatchRouting;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;

namespace PatchRouting
{
	/// <summary>
	/// Underlying class for Patch Routing Model.
	/// </summary>
    internal class PatchFileBrowserCommandHandler : FileBrowserCommandHandler
    {
		#region Fields and Properties

		/// <summary>
        /// Text shown when no patch is current.
		/// </summary>
        private const string noPatchText = "Showfile patch";

        /// <summary>
        /// Full path of the current patch file.
        /// </summary>
        private string currentPatchPath = string.Empty;

        /// <summary>
        /// Display name of the current patch.
        /// </summary>
        private string currentPatchName = "Showfile patch";

        #endregion

		#region Controller message functions

		/// <summary>
		/// Handles information from files.
		/// </summary>
		/// <param name="valEvArg">Information to be stored.</param>
        public override void InputFromDisplay(ValueEventArgs valEvArg) {
            if (valEvArg is FileCmdAssignerArgs) {
                base.InputFromDisplay(valEvArg);
            } else {
                var args = valEvArg as PatchRoutingValueEventArgs;
                if (args != null) {
                    var command = args.PatchRoutingCmd;
                    switch (command) {
                        case PatchRoutingCommand.OpenFile:
                            // The import file is taken relative to the directory currently open in
                            // the left pane.
                            string csvFilePath = m_leftBrowseDirInfo.CurPos.FullName + @"\" + args.PathArgument;
                            var importer = new PatchRoutingImporter();
                            importer.Import(csvFilePath);

                            currentPatchPath = csvFilePath;
                            currentPatchName = GetDisplayPath(csvFilePath);
                            break;
                        case PatchRoutingCommand.Save:
                            var exporter = new PatchRoutingExporter();
                            // Unlike SaveAs, the path is used as given and is not joined to the
                            // browsed directory, and the current patch stays the same.
                            exporter.Export(EnsureCsvExtension(args.PathArgument));
                            break;
                        case PatchRoutingCommand.SaveAs:
                            var file =
                                EnsureCsvExtension(m_leftBrowseDirInfo.CurPos.FullName + @"\" + args.PathArgument);

                            var exporter2 = new PatchRoutingExporter();
                            exporter2.Export(file);

                            currentPatchPath = file;
                            currentPatchName = GetDisplayPath(file);
                            break;
                        // SaveAll does nothing here except refresh the browser below.
                        case PatchRoutingCommand.SaveAll:
                            break;
                    }
                    UpdateBrowser();
                }
            }
        }

        private string GetDisplayPath(string phase)
        {
            // Only the file name after the last backslash is kept, and it is then shown under the
            // browse limit's UI path. For example, "D:\p\x.csv" shows as the UI path plus "x.csv".
            var lastSlashIndex = phase.LastIndexOf(@"\", StringComparison.Ordinal);
            var requiredStartIndex = lastSlashIndex + 1;
            string filePath;
            // A path with no backslash is used whole as the file name.
            if (lastSlashIndex == -1)
                filePath = phase;
            else if (requiredStartIndex < phase.Length)
                filePath = phase.Substring(lastSlashIndex + 1);
            else
                throw new IndexOutOfRangeException("startIndex is >= the path length.");

            DirItem di = FileSystemFuncs.GetDirItem(m_leftBrowseDirInfo.Limit);
            di.UpdateBrowseLimit(GetBrowseLimit(di));
            return di.UIPath.EndsWith(@"\") ? di.UIPath + filePath : di.UIPath + @"\" + filePath;
        }

        public override void UpdateBrowser()
        {
            // Assumes m_guiData was created as PatchRoutingFileNavigatorAssignerArgs, as the
            // constructor does. Any other type gives null here.
            PatchRoutingFileNavigatorAssignerArgs guiData = m_guiData as PatchRoutingFileNavigatorAssignerArgs;

            // Set Current File
            guiData.CurrentPatch = currentPatchName;

            // An empty path means no file has been imported or exported yet, so no directory item
            // is set.
            if (!string.IsNullOrEmpty(currentPatchPath))
            {
                try
                {
                    FileInfo fi = new FileInfo(currentPatchPath);
                    guiData.CurrentPatchDirItem = FileSystemFuncs.GetDirItem(fi);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        0,
                        "{0} threw {1}, path: {2}",
                        "UpdateBrowser",
                        e.Message,
                        currentPatchPath);
                    // The failure is logged with the offending path and then rethrown, so the
                    // caller still sees it.
                    throw;
                }
            }

            // Update Save Inhibited
            guiData.SaveInhibited = currentPatchName.Equals(noPatchText);

            // Call Base class implementation
            base.UpdateBrowser();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="displayHandler">Display message handler.</param>
        /// <param name="displayNameCreator">Responsible for creating correct name to display from file paths.</param>
        /// <param name="browserIsEnabled">True if all methods are enable, false if all methods are suppressed.</param>
        public PatchFileBrowserCommandHandler(IFileBrowserDisplayHandler displayHandler, DisplayNameCreator displayNameCreator,
            bool browserIsEnabled)
            : base(displayHandler, displayNameCreator, browserIsEnabled)
        {
            // Use the patching import/export directory
            UserTopLevelDir = SystemFilePaths.PatchingImportExportDir;
            // Users and the system share the same top-level directory, so both panes are confined
            // to the patching folder.
            SystemTopLevelDir = UserTopLevelDir;

            ChangeDisk(BrowserPaneType.Right, FileSystemFuncs.DiskMgr.UserDataDriveName);
            ChangeDisk(BrowserPaneType.Left, FileSystemFuncs.DiskMgr.UserDataDriveName);

            // Must exist before any UpdateBrowser call, because UpdateBrowser casts and writes to
            // it.
            m_guiData = new PatchRoutingFileNavigatorAssignerArgs() {BrowserIsEnabled = m_browserUiEnabled};

            MdReader = new PatchFileMetadataReader();

            // Creating the directory may fail. The failure is only traced, so construction always
            // completes.
            CreateImportExportDirectory();
        }

        /// <summary>
        /// Hide the current patch name in the browser. Useful when the user is done saving a patch and you do not want them to see the name.
        /// </summary>
        internal void HidePatchName()
        {
            // Save stays inhibited until an import or ExportAs sets a real name, because the name
            // now equals noPatchText.
            currentPatchName = noPatchText;
            UpdateBrowser();
        }

        #endregion

        /// <summary>
        /// Gets the extension filter list.
        /// </summary>
        /// <returns>A list of file extension types.</returns>
        protected override List<string> GetExtensionFilterList()
        {
            return new List<string>() { @".csv" };
        }

        private void CreateImportExportDirectory()
        {
            try
            {
                Directory.CreateDirectory(SystemFilePaths.PatchingImportExportDir);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Unable to create patching import export directory with {0}", e);
            }
        }

        private string EnsureCsvExtension(string path)
        {
            // The check is case-sensitive, so "x.CSV" becomes "x.CSV.csv".
            if (path.EndsWith(".csv"))
                return path;
            return path + ".csv";
        }
    }
}
