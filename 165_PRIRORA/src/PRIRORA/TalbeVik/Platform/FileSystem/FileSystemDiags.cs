#region namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using PRIRORA.CmdInterp;
#endregion

namespace PRIRORA.TalbeVik.Platform.FileSystem {

   /// <summary>
   /// This the class that manages the diagnostics interface for FileSystemFuncs. It
   /// is table driven and available for many applications.
   /// </summary>
   public class FileSystemDiags {
      /// <summary>current browse position</summary>
      protected LimitDirInfo m_browsePath;

      /// <summary>
      /// Initialize the file diagnostics functions for the diagnostics command interpreter.
      /// </summary>
      /// <param name="initDir">directory for initial scanning to be placed</param>
      /// <param name="levelName"></param>
      /// <param name="levelDescription"></param>
      public FileSystemDiags(string initDir, string levelName, string levelDescription) {
         // The limit starts at the drive root of the initial directory, so browsing can move
         // anywhere on that drive until a CD narrows it.
         var top = new DirectoryInfo(initDir).Root.Name;
         m_browsePath = new LimitDirInfo(initDir, top);
         AddCommands(levelName, levelDescription);
      }

      /// <summary>
      /// Add commands for the diagnostic command interpreter.
      /// </summary>
      /// <param name="levelName">name of the containing CmdLevel</param>
      /// <param name="levelDescription">description of the CmdLevel</param>
      protected void AddCommands(string levelName, string levelDescription) {

         // find the CmdInterp and add commands
         CmdLevel level = UtilsLib.Singleton<Interp>.Instance.
             FindOrAddLevel(levelName, levelDescription);

         level.AddCmd(new Cmd("CD", "<path> Change current save/load directory.", ChangeDirCmd));
         level.AddCmd(new Cmd("LS", "List projects in current save/load directory.", ListDirCmd));
         level.AddCmd(new Cmd("DEL", "<path> Delete a project file or empty dir.", DeleteCmd));
         level.AddCmd(new Cmd("MKDIR", "Make new directory.", MkDirCmd));
         level.AddCmd(new Cmd("RENAME", "<orig path> <new name> Rename a file or directory.", RenameCmd));
         level.AddCmd(new Cmd("COPY", "<src path> <dest path> Copy a file to new directory.", CopyCmd));
         level.AddCmd(new Cmd("SHOWDISKS", "Show available disks for diagnostic commands.", ShowDisksCmd));
         level.AddCmd(new Cmd("SETDISK", "<drive letter> Set disk for diagnostic commands.", SetDiskCmd));
         level.AddCmd(new Cmd("SETNOTES", "<file path> <string> Sets the notes for file archive.", SetNotesCmd));
         level.AddCmd(new Cmd("GETNOTES", "<src path> Displays the notes for file archive.", GetNotesCmd));
         // The LZIP and ZLESS handlers carry names unrelated to their commands; the help text here
         // is what says what they do.
         level.AddCmd(new Cmd("LZIP", "<zip path> Show all entries in Zip archive.", ResolveNetwork));
         level.AddCmd(new Cmd("ZLESS", "<zip path> <filePath> type a zip file entry to terminal", ReduceBitmap));
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to list all the directory entries.
      /// </summary>
      protected virtual void ListDirCmd() {

         // get list of file names from API
         System.Collections.Generic.List<NetworkTypes.DirItem> strList =
             FileSystemFuncs.GetDirContents(m_browsePath, null);

         // CurPos is printed as the object itself, unlike CD, which prints FullName.
         Console.WriteLine("dir: {0}", m_browsePath.CurPos);

         // with loop to print each out on the console
         foreach (NetworkTypes.DirItem dirItem in strList) {
            // dir: filename -or- file:filename
            Console.WriteLine("{0}: {1}", dirItem.IsDirectoryType ? "D" : " ", dirItem.ItemName);
         }
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to delete file or empty dir.
      /// </summary>
      protected virtual void DeleteCmd() {

         // resolve path
         string path = GetPathFromInterp();

         // pass to API
         FileSystemFuncs.UserDeleteFiles(new List<string>() { path }, new List<Tuple<string, string> >());
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to change current directory path.
      /// </summary>
      protected virtual void ChangeDirCmd() {
         string path = GetPathFromInterp();

         // Any failure in changing directory is reported on the console and leaves m_browsePath as
         // it was, because the assignment never happens when the call throws.
         try {
            // make exception for ".."
            if (path == "..") {
               m_browsePath = FileSystemFuncs.AscendBrowseDir(m_browsePath);
            } else {
               // ChangeBrowseDir returns a new LimitDirInfo, so the assignment must come before
               // the limit is reset on the new object.
               m_browsePath = FileSystemFuncs.ChangeBrowseDir(m_browsePath, path, false);
               // this is a user interface command so the path must not be changed
               // so change the limit to match the position
               m_browsePath.Limit = m_browsePath.CurPos;
            }

            Console.WriteLine("dir now {0}", m_browsePath.CurPos.FullName);
         } catch (Exception ex) {
            Console.WriteLine("Error: {0}", ex.Message);
         }
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to make a new directory.
      /// </summary>
      protected virtual void MkDirCmd() {

         // pass to API
         string path = FileSystemFuncs.UserCreateNewFolder(m_browsePath.CurPos.FullName).FullName;

         // print result
         Console.WriteLine("made new dir in {0}", path);
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to rename a file or directory.
      /// </summary>
      protected virtual void RenameCmd() {

         // two tokens, this is just like  COPY A to B
         string srcFileName = GetPathFromInterp();
         // The new name is read raw, without resolution against the current position.
         string destFileName = UtilsLib.Singleton<Interp>.Instance.GetToken();

         FileSystemFuncs.UserRenamePath(srcFileName, destFileName, new List<Tuple<string, string>>());
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to copy a file to a new directory.
      /// </summary>
      protected virtual void CopyCmd() {

         string srcFileName = GetPathFromInterp();
         // Both tokens go through GetPathFromInterp, so a relative destination is also resolved
         // against the current position, unlike RENAME, whose second token is taken as a bare
         // name.
         string destFileName = GetPathFromInterp();

         FileSystemFuncs.UserCopyFiles(new List<string> { srcFileName }, destFileName, null);
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to show all available disks.
      /// </summary>
      protected void ShowDisksCmd() {

         List<string> resultList = FileSystemFuncs.DiskMgr.DiagGetAllDriveNames();

         // loop the returned list of names
         Console.WriteLine("All Disks:");
         foreach (string result in resultList) {
            // print them
            Console.WriteLine(result);
         }
      }

      /// <summary>
      /// Diagnostics command interpreter CLEAR function to promote
      /// the user interface to a new disk.
      /// Not all the DiskMgr API is available, but this is adequate for diagnostics.
      /// </summary>
      protected void SetDiskCmd() {

         // get one 'word' of next token
         string chrString = UtilsLib.Singleton<Interp>.Instance.GetToken();

         // should now be a letter for the drive
         if (char.IsLetter(chrString[0]) == false) {

            // warn if there was an error and exit
            Console.WriteLine("bad drive letter");
            return;
         }

         // Readiness is checked before the browse position is replaced, so an unready disk leaves
         // the current position untouched.
         if (FileSystemFuncs.DiskIsReady(chrString) == false) {
            // warn if there was an error and exit
            Console.WriteLine("this disk is not ready.");
            return;
         }

         // The same token serves as both arguments of ChangeBrowseDrive.
         m_browsePath = FileSystemFuncs.ChangeBrowseDrive(chrString, chrString);

         Console.WriteLine(m_browsePath);
      }

      /// <summary>
      /// Display the CLEAR notes in the tag file.
      /// </summary>
      protected void GetNotesCmd() {
         string srcFileName = GetPathFromInterp();


         Console.WriteLine("{0}: comment: {1}", srcFileName, FileSystemFuncs.GetComment(srcFileName));
      }

      /// <summary>
      /// Write notes to the CLEAR notes file.
      /// </summary>
      protected void SetNotesCmd() {
         string srcFileName = GetPathFromInterp();
         // The note is a single token, so it holds only one interpreter word.
         string note = UtilsLib.Singleton<Interp>.Instance.GetToken();

         FileSystemFuncs.SetComment(srcFileName, note);

         // The comment is read back from the file instead of echoing the note, so the output shows
         // what was actually stored.
         Console.WriteLine("set comment was: {0}", FileSystemFuncs.GetComment(srcFileName));
      }

      /// <summary>
      /// List zip archive contents.
      /// </summary>
      private void ResolveNetwork() {
         Platform.FileSystem.FileSystemFuncs.DiagPrintZipEntries(GetPathFromInterp());
      }

      /// <summary>
      /// Of a zip archive, copy the bytes of an entry to memory and type that to the terminal.
      /// </summary>
      private void ReduceBitmap() {
         string networkFile = GetPathFromInterp();
         string zipEntry = UtilsLib.Singleton<Interp>.Instance.GetToken();

         // The entry is read fully into memory before printing, so a large entry is held whole in
         // the MemoryStream.
         var outsream = new MemoryStream();

         // go to API layer 
         FileSystemFuncs.ReadZipEntryToStream(networkFile, zipEntry, outsream);

         Console.WriteLine("File {0}: ", zipEntry);

         // last step to type it
         Console.WriteLine(System.Text.Encoding.UTF8.GetString(outsream.ToArray()));

      }

      /// <summary>
      /// Read a command line token and resolve the relative path problem.
      /// </summary>
      /// <returns>resolved path if necessary</returns>
      protected string GetPathFromInterp() {
         var curToken = UtilsLib.Singleton<Interp>.Instance.GetToken();


         // ".." is passed through unchanged so ChangeDirCmd can spot it and ascend; combining it
         // with the current path would hide that case.
         if (curToken == "..")
            return curToken;

         // resolve relative path manually
         if (curToken.Length < 2 || curToken[1] != ':') {
            // Example: with the current position at "C:\work" and token "a.zip", the result is
            // "C:\work\a.zip".
            curToken = Path.Combine(m_browsePath.CurPos.FullName, curToken);
         }

         return curToken;
      }
   }  // end class FileSystemDiags
}  // end ns
