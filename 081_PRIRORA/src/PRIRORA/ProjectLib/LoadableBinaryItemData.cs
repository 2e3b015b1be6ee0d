using System;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
  /// <summary>
  /// This data class can be saved to a file system using a client provided name and location
  /// </summary>
  [ProtoContract]
  [DataContract]
  public class LoadableBinaryItemData : BinaryProjectItemData, IPerformsFileSystemOperations
  {
    [DataMember]
    [ProtoMember(1)] readonly string m_directoryName;

    /// <summary>
    /// Construct an object that describes where the item data is loaded from
    /// </summary>
    /// <param name="clientName">Unique client name that would make a unique directory</param>
    /// <param name="directoryName">Directory name the item would be save in - would probably be the item name</param>
    /// <param name="itemFullPath">Item file name (full path is fine)</param>
    public LoadableBinaryItemData(string clientName, string directoryName, string itemFullPath)
    {
      ClientTagName = clientName;
      m_directoryName = directoryName;
      // Only the bare name is kept; directory and extension are dropped and FileExtension is added
      // back in LoadData.
      ItemFileName = Path.GetFileNameWithoutExtension(itemFullPath);
    }

    public LoadableBinaryItemData()
    {
    }

    public void SaveToFileSystem(string path)
    {
      throw new NotSupportedException();
    }

    void IPerformsFileSystemOperations.LoadFromFileSystem(string path)
    {
      // The directory name is required because it selects the sub-folder under the load path.
      if (string.IsNullOrWhiteSpace(m_directoryName))
      {
        throw new InvalidOperationException("Invalid load directory name for file " + ItemFileName);
      }

      string folderName = Path.Combine(path, m_directoryName);
      // Rejects directory or file names containing ".." or rooted paths that would resolve outside
      // the given base folder.
      EnsureWithinFolder(path, folderName, "Invalid load directory name for file " + ItemFileName);

      string filePath = Path.Combine(folderName, ItemFileName);
      EnsureWithinFolder(folderName, filePath, "Invalid load file name " + ItemFileName);

      LoadData(filePath);
      // Extract item name from data header for server use
      ItemName = ClientDataHeader.GetItemName(Data);
    }

    private static void EnsureWithinFolder(string basePath, string targetPath, string message)
    {
      // A trailing separator is appended so a sibling such as "base2" does not pass a prefix check
      // against "base"; an empty base means the current directory.
      string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string targetFull = Path.GetFullPath(targetPath);
      // Case-insensitive to match Windows paths.
      if (!targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
      {
        throw new InvalidOperationException(message);
      }
    }

    protected virtual void LoadData(string filePath)
    {
      // FileExtension is appended here, so filePath is passed in without an extension.
      filePath += FileExtension;
      if (File.Exists(filePath))
      {
        Data = File.ReadAllBytes(filePath);
        ProjectItemFileData.s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "LoadData: got {0} bytes from {1}", Data.Length, filePath);
      }
      else
      {
        throw new FileNotFoundException("File for reading data from does not exist.");
      }
    }

    string IPerformsFileSystemOperations.ItemDetails()
    {
      return ClientTagName + ":" + m_directoryName + "/" + ItemFileName;
    }

    public override string ToString()
    {
      return ((IPerformsFileSystemOperations)this).ItemDetails() + ":bytes=" + (Data == null ? "NULL" : Data.Length.ToString());
    }
  }
}
