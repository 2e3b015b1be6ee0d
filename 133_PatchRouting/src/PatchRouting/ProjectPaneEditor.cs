/*
 * Handles patch-routing commands from a file browser pane. File commands go to the base handler,
 * while import, export and save commands build a path, pass it to an importer or exporter, and
 * record the resulting path and display name. UpdateBrowser copies that recorded state into the
 * shared GUI args before the base refresh, so each patch-routing command ends by calling it. Save
 * stays inhibited while the current patch name equals the default, which RebuildStream restores.
 * Integer constants and two interfaces follow the class.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.PatchRoutingArgs;
using PRIRORA.PatchRouting;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;

namespace PatchRouting
{
    class ProjectPaneEditor : FileBrowserCommandHandler
    {
        /// <summary>
        /// Empty means no file is loaded yet, so UpdateBrowser skips the directory item lookup.
        /// </summary>
        private string currentPath = string.Empty;
        private string defaultPatchName = "Showfile patch";
        /// <summary>
        /// Starts equal to defaultPatchName, which keeps saving inhibited until an import or save
        /// sets a real name.
        /// </summary>
        private string currentPatch = "Showfile patch";

        public ProjectPaneEditor(IFileBrowserDisplayHandler displayHandler, DisplayNameCreator displayNameCreator,
            bool browserOption)
            : base(displayHandler, displayNameCreator, browserOption)
        {
            UserTopLevelDir = SystemFilePaths.PatchingImportExportDir;
              SystemTopLevelDir = UserTopLevelDir;

            // Set the local disks
            ChangeDisk(BrowserPaneType.Left, FileSystemFuncs.DiskMgr.UserDataDriveName);
            ChangeDisk(BrowserPaneType.Right, FileSystemFuncs.DiskMgr.UserDataDriveName);

            // UpdateBrowser casts m_guiData back to this type and dereferences it, so it must stay
            // this type.
            m_guiData = new PatchRoutingFileNavigatorAssignerArgs { BrowserIsEnabled = m_browserUiEnabled };
            // Create the MdReader
            MdReader = new SymbolTreePaneEditor();

            // Failures here are only logged, so construction still completes.
            CreateImportExportDir();
        }

        public override void InputFromDisplay(ValueEventArgs valEvArg)
        {
            // Check if there is FileCmdAssignerArgs object, for example in browser
            if (valEvArg is FileCmdAssignerArgs)
            {
                // Returning here keeps browser file commands out of the patch-routing switch
                // below.
                base.InputFromDisplay(valEvArg);
                return;
            }

            var args = valEvArg as PatchRoutingValueEventArgs;
            if (args != null)
            {
                switch (args.PatchRoutingCmd)
                {
                    case PatchRoutingCommand.IMPORT_SOLUTION:
                        // Joins the left pane's current directory and the argument, e.g.
                        // "D:\Patches" and "show1.csv" give "D:\Patches\show1.csv"; no .csv is
                        // added here.
                        var importPath = m_leftBrowseDirInfo.CurPos.FullName + @"\" + args.PathArgument;
                        var importer = new PatchRoutingImporter();
                        importer.DeployDeployment(importPath);
                        currentPath = importPath;
                        currentPatch = GetDisplayPath(importPath);
                        break;
                    case PatchRoutingCommand.EXPORT_SOLUTION:
                        // Export uses the argument alone, not joined to the current directory, and
                        // leaves currentPath and currentPatch unchanged.
                        var exporter = new PatchRoutingExporter();
                        exporter.OpenSolution(EnsureCsvExtension(args.PathArgument));
                        break;
                    case PatchRoutingCommand.SAVE_SOLUTION:
                        // For example "show1" in "D:\Patches" becomes "D:\Patches\show1.csv".
                        var savePath = EnsureCsvExtension(m_leftBrowseDirInfo.CurPos.FullName + @"\" + args.PathArgument);
                        var exporter2 = new PatchRoutingExporter();
                        exporter2.OpenSolution(savePath);
                        currentPath = savePath;
                        currentPatch = GetDisplayPath(savePath);
                        break;
                }

                // Runs for every PatchRoutingValueEventArgs, including commands the switch does
                // not handle.
                UpdateBrowser();
            }
        }

        private string GetDisplayPath(string path)
        {
            // Returns the file name prefixed with the UI path of the browse limit.
            var lastSeparator = path.LastIndexOf(@"\", System.StringComparison.Ordinal);
            var startIndex = lastSeparator + 1;
            string fileName;
            if (lastSeparator == -1)
            {
                fileName = path;
            }
            else
            {
                if (startIndex < path.Length)
                {
                    fileName = path.Substring(lastSeparator + 1);
                }
                else
                {
                    throw new System.IndexOutOfRangeException("startIndex is >= the path length.");
                }
            }

            // The prefix comes from the left pane's browse limit; a separator is added only when
            // UIPath lacks a trailing one.
            var limitItem = FileSystemFuncs.GetDirItem(m_leftBrowseDirInfo.Limit);
            limitItem.UpdateBrowseLimit(GetBrowseLimit(limitItem));

            if (limitItem.UIPath.EndsWith(@"\"))
                return limitItem.UIPath + fileName;
            return limitItem.UIPath + @"\" + fileName;
        }

        public override void UpdateBrowser()
        {
            var args = m_guiData as PatchRoutingFileNavigatorAssignerArgs;
            args.CurrentPatch = currentPatch;
            if (!string.IsNullOrEmpty(currentPath))
            {
                try
                {
                    // Any exception from building the FileInfo or the directory item is logged
                    // with the path and rethrown.
                    var fileInfo = new FileInfo(currentPath);
                    args.CurrentPatchDirItem = FileSystemFuncs.GetDirItem(fileInfo);
                }
                catch (System.Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "{0} threw {1}, path: {2}", "UpdateBrowser", ex.Message, currentPath);
                    throw;
                }
            }

            // Ordinal comparison, so saving is inhibited exactly while the name is the default.
            args.SaveInhibited = currentPatch.Equals(defaultPatchName);

            base.UpdateBrowser();
        }


        internal void RebuildStream()
        {
            // Only the name is reset; currentPath is kept, so UpdateBrowser still resolves the
            // directory item of the last file.
            currentPatch = defaultPatchName;
            UpdateBrowser();
        }

        protected override List<string> GetExtensionFilterList()
        {
            // The browser lists only .csv files.
            return new List<string> {".csv"};
        }

        private void CreateImportExportDir()
        {
            try
            {
                Directory.CreateDirectory(SystemFilePaths.PatchingImportExportDir);
            }
            catch (System.Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "Unable to create patching import export directory with {0}",
                    ex);
            }
        }

        private string EnsureCsvExtension(string path)
        {
            // The check is case-sensitive, so "show1.CSV" becomes "show1.CSV.csv".
            if (path.EndsWith(".csv"))
            {
                return path;
            }

            return path + ".csv";
        }
    }

    /// <summary>
    /// Six integer constants numbered 0 through 5 in declaration order.
    /// </summary>
    internal static class DeviceEditorPaneEditor
    {
        public const int ParamSection = 0;
        public const int DeviceRouteParam = 1;
        public const int PatchRouteParam = 2;
        public const int PresetProperty = 3;
        public const int RoutingEnableParam = 4;
        public const int ParamEnable = 5;
    }

    /// <summary>
    /// Each method converts in one direction between an Address and an item, reporting text through
    /// the out message; the reverse direction returns a nullable Address.
    /// </summary>
    internal interface ServerFactoryPaneEditor
    {
        ComponentEventArgsPaneEditor ExtractDrive(Address address, out string message);
        Address? DeployDeployment(ComponentEventArgsPaneEditor item, out string message);
    }

    internal interface ToolboxLoaderPaneEditor
    {
        /// <summary>
        /// Pairs the same Address-to-item and item-to-Address conversions with a list of option
        /// strings.
        /// </summary>
        string[] ExitOptions { get; }
        ProjectProviderPaneEditor ResolveDevice(Address address, out string message);
        Address? RegisterAddin(ProjectProviderPaneEditor item, out string message);
    }
}
