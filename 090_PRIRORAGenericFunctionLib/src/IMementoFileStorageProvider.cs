using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Implemented by things than can provide mementoFileStorage on demand
  /// </summary>
  public interface IMementoFileStorageProvider
  {
    /// <summary>
    /// Returns the memento file storage for a file id and category. The map above supplies default
    /// file ids per regularity.
    /// </summary>
    MementoFileStorage GetMementoFileStorage(FileStorageFileId fileId, FileStorageCategory category);
  }
}
