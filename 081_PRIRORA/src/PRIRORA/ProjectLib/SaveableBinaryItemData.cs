/*
 * Wraps a binary blob that begins with a ClientDataHeader block so it can be written to disk under
 * a per-client folder. The constructor reads the item name and file name from that header, so the
 * blob must start with a valid header. Saving goes only through the explicit interface method, and
 * loading is not supported.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
  /// <summary>
  /// This data class can be saved to a file system using a self-contained client defined directory
  /// </summary>
  [ProtoContract]
  [DataContract]
  public class SaveableBinaryItemData : BinaryProjectItemData, IPerformsFileSystemOperations
  {
    public SaveableBinaryItemData(string clientName, byte[] data)
    {
      Data = data;
      ClientTagName = clientName;
      // Both header reads check the signature first and throw InvalidDataException if the blob
      // does not begin with the expected header.
      ItemName = ClientDataHeader.GetItemName(Data);
      ItemFileName = ClientDataHeader.GetItemFileName(Data);
    }

    /// <summary>
    /// Construct an empty object so that FSL can deserialize it
    /// </summary>
    SaveableBinaryItemData()
    {
    }

    void IPerformsFileSystemOperations.SaveToFileSystem(string path)
    {
      if (Data.Length == 0)
      {
        throw new InvalidOperationException("Invalid save data for file " + ItemFileName);
      }

      if (string.IsNullOrWhiteSpace(ClientTagName))
      {
        throw new InvalidOperationException("Invalid save directory name for file " + ItemFileName);
      }

      string folderName = Path.Combine(path, ClientTagName);
      // This rejects a client name that would resolve outside path, such as one containing "..".
      // The second check does the same for the file name inside the client folder.
      EnsureWithinFolder(path, folderName, "Invalid save directory name for file " + ItemFileName);

      // The file name comes from the header, with the inherited FileExtension appended.
      string filePath = Path.Combine(folderName, ItemFileName + FileExtension);
      EnsureWithinFolder(folderName, filePath, "Invalid save file name " + ItemFileName);

      Directory.CreateDirectory(folderName);

      // FileMode.Create replaces any existing file, and FileShare.None keeps other openers out
      // while the blob is written.
      using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096 * 16))
      {
        stream.Write(Data, 0, Data.Length);
      }
    }

    private static void EnsureWithinFolder(string basePath, string targetPath, string message)
    {
      // The base path's trailing separators are trimmed and exactly one is appended. So "C:\data\"
      // and "C:\data" both become "C:\data\", and a sibling such as "C:\database" does not pass
      // the prefix test. An empty base means the current directory.
      string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string targetFull = Path.GetFullPath(targetPath);
      if (!targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
      {
        throw new InvalidOperationException(message);
      }
    }

    public void LoadFromFileSystem(string path)
    {
      throw new NotSupportedException();
    }

    string IPerformsFileSystemOperations.ItemDetails()
    {
      return ClientTagName + ":" + ItemFileName;
    }

    public override string ToString()
    {
      return ((IPerformsFileSystemOperations)this).ItemDetails() + ":bytes=" + (Data == null ? "NULL" : Data.Length.ToString());
    }
  }
}
