/*
 * Turns file-browser actions into FileCmdAssignerArgs commands and passes each to the abstract
 * SendAssignerCommand, which a subclass implements to deliver it. No state is kept: each method
 * builds one argument object and sends it once. Only directory navigation, drive selection and the
 * template-mode methods set PaneType; the remaining methods ignore their pane parameters.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.FileBrowser;

namespace PRIRORA.UIFramework.Assigner
{
   public abstract class FileBrowserAssignerViewModel : AssignerControlViewModel, IFileSystemCommandHandler
   {
      #region Construction and destruction

      protected FileBrowserAssignerViewModel() { }

      #endregion

      #region Public methods

      #region IFileSystemCommandHandler

      /// <summary>
      /// The new path is sent as given and is not combined with any current directory.
      /// </summary>
      public void DescendDirectory(BrowserPaneType browserPane, string newdirPath)
      {
         SendAssignerCommand(
            new FileCmdAssignerArgs(FileCommand.SetCurrentDirectoryPath, newdirPath)
            {
               PaneType = browserPane
            });
      }


      public void AscendDirectory(BrowserPaneType browserPane)
      {
         // Ascending has no command of its own: it sends SetCurrentDirectoryPath with an empty
         // path.
         SendAssignerCommand(
            new FileCmdAssignerArgs(FileCommand.SetCurrentDirectoryPath, "")
            {
               PaneType = browserPane
            });
      }


      public void MakeDirectory(BrowserPaneType browserPane, string parentDir, string newDir)
      {
         // Path.Combine joins the parts with the platform separator, but if newDir is itself
         // rooted it returns newDir alone.
         var newPathname = Path.Combine(parentDir, newDir);
         SendAssignerCommand(
            new FileCmdAssignerArgs(FileCommand.MakeDirectory, new List<string>{newPathname}));
      }


      public void CopyOrMove(BrowserPaneType source, BrowserPaneType dest, List<string> sourcePaths, string destPath, bool isMove)
      {
         // The source and dest pane arguments are not sent; isMove alone chooses between Move and
         // Copy.
         SendAssignerCommand(
            new FileCmdAssignerArgs(isMove ? FileCommand.Move : FileCommand.Copy, sourcePaths, destPath));
      }


      public void Delete(BrowserPaneType browserPane, List<string> paths)
      {
         SendAssignerCommand(
            new FileCmdAssignerArgs(FileCommand.Delete, paths));
      }


      public void Rename(BrowserPaneType browserPane, string parentDirPath, string oldName, string newName)
      {
         // Only the old name is made into a full path; newName is sent bare.
         string oldPath = System.IO.Path.Combine(parentDirPath, oldName);
         SendAssignerCommand(
            new FileCmdAssignerArgs(FileCommand.Rename, new List<string>{oldPath}, newName));
      }


      public void SetAttributes(BrowserPaneType browserPane, List<string> sourcePaths, FileAttributes attrs)
      {
         SendAssignerCommand(
            new FileCmdAssignerArgs(FileCommand.SetAttributes, sourcePaths, attrs));
      }

      #endregion

      #region Disk drive selection

      public void SelectDisk(BrowserPaneType browserPane, string diskRoot)
      {
         SendAssignerCommand(
            new FileCmdAssignerArgs(FileCommand.SelectDrive, diskRoot)
            {
               PaneType = browserPane
            });
      }

      #endregion Disk drive selection

      #region Template selection

      public void SetSystemTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode)
      {
         // Passing false sends SetNormalMode, the same command sent when user templates mode is
         // turned off.
         var fileCmdAssignerArgs = isTemplatesMode
            ? new FileCmdAssignerArgs(FileCommand.SetSystemTemplatesMode)
            : new FileCmdAssignerArgs(FileCommand.SetNormalMode);
         fileCmdAssignerArgs.PaneType = browserPane;
         SendAssignerCommand(fileCmdAssignerArgs);
      }

      public void SetUserTemplatesMode(BrowserPaneType browserPane, bool isTemplatesMode)
      {
         var fileCmdAssignerArgs = isTemplatesMode
            ? new FileCmdAssignerArgs(FileCommand.SetUserTemplatesMode)
            : new FileCmdAssignerArgs(FileCommand.SetNormalMode);
         fileCmdAssignerArgs.PaneType = browserPane;
         SendAssignerCommand(fileCmdAssignerArgs);
      }
      #endregion Template selection

      #endregion Public methods


      #region Internal methods

      /// <summary>
      /// Implemented by subclasses to deliver the built command.
      /// </summary>
      protected abstract void SendAssignerCommand(ValueEventArgs arg);

      #endregion Internal methods
   }
}
