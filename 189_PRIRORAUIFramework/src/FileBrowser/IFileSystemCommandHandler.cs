using System.Collections.Generic;
using System.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Carries out the file operations that the browser panes request; the browsers never touch
    /// the file system themselves.
    /// </summary>
    public interface IFileSystemCommandHandler
    {
        void DescendDirectory(BrowserPaneType browserPane, string newdirPath);
        void AscendDirectory(BrowserPaneType browserPane);
        void MakeDirectory(BrowserPaneType browserPane, string parentDir, string newDir);
        void CopyOrMove(BrowserPaneType source, BrowserPaneType dest, List<string> sourcePaths, string destPath, bool isMove);
        void Delete(BrowserPaneType browserPane, List<string> paths);
        void Rename(BrowserPaneType browserPane, string parentDirPath, string oldName, string newName);
        void SetAttributes(BrowserPaneType browserPane, List<string> sourcePaths, FileAttributes attrs);
        void SelectDisk(BrowserPaneType browserPane, string diskRoot);
        void SetSystemTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode);
        void SetUserTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode);
    }
}
