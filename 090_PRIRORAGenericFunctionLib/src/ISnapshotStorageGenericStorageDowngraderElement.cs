using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   An element of SnapshotStorageGenericStorage that wants to manage its mementoes state vis-a-vis meter states
  ///   (globally or connected to mixer strips, for instance).
  /// </summary>
  public interface ISnapshotStorageGenericStorageDowngraderElement
  {
    /// <summary>
    /// Called for each memento while a downgrade runs, with the automation version it is moving to.
    /// </summary>
    void DowngradeMemento(int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

    /// <summary>
    /// Called once after every memento has been downgraded. Metadata for the whole snapshot can be
    /// added to the list here.
    /// </summary>
    void DowngradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }
}
