/*
 * Builds display values for the file browser: collision-free names for new folders and files, and
 * the disk list with the current browse disk marked. Both name helpers filter nodes by kind and
 * then share one suffix loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public static class DisplayConversion
    {
        private const string NewFolderString = "New Folder";

        public static string GetNextUniqueFolderName(IEnumerable<FileSystemNodeViewModel> nodes)
        {
            // Only folders count as clashes and no extension is added, so with "New Folder" and
            // "New Folder 1" present the result is "New Folder 2".
            return GetUniqueNodeName(nodes.Where(sub => sub.IsDir), NewFolderString, "", false);
        }

        public static string GetUniqueFileName(IEnumerable<FileSystemNodeViewModel> nodes, string fileNameRoot, string extension, bool useBrackets = false)
        {
            // A null nodes stays null here, makes ToList throw in the helper, and so yields "".
            return GetUniqueNodeName(nodes?.Where(n => n.IsFile), fileNameRoot, extension, useBrackets);
        }

        private static string GetUniqueNodeName(IEnumerable<FileSystemNodeViewModel> allNodes, string nodeNameRoot, string extension = "", bool useBrackets = false)
        {
            try
            {
                var fileNamelist = allNodes.ToList();
                var iSuffix = 1;
                // The bare root plus extension is tried first; suffixes start at 1 only after a
                // clash.
                var fileExists = fileNamelist.Exists(r => Equals(nodeNameRoot + extension, r.Name));
                var trueName = nodeNameRoot;
                while (fileExists)
                {
                    // Trace: root "Report", ".txt", brackets on, with "Report.txt" and "Report
                    // (1).txt" present, gives "Report (2)".
                    var testName = useBrackets ? $"({iSuffix})" : $"{iSuffix}";
                    trueName = nodeNameRoot + " " + testName;
                    fileExists = fileNamelist.Exists(r => Equals(trueName + extension, r.Name));
                    iSuffix++;
                }
                // The extension is used only for comparison and is not part of the returned name.
                return trueName;
            }
            catch (Exception)
            {
                return "";
            }
        }

		public static List<SelectableDiskInfoViewModel> GetSelectableDisks(IEnumerable<DriveItem> drives, DirItem browseDir)
        {
            var list = new List<SelectableDiskInfoViewModel>();
            // A disk is Selected when its system name equals the browse directory's root.
            drives.ToList().ForEach(d => list.Add(new SelectableDiskInfoViewModel(d.SystemName) { Selected = d.SystemName == browseDir.ItemRoot, DisplayName = d.UserName }));
            return list;
        }
    }
}
