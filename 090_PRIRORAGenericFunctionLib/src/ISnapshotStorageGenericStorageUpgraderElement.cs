using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   An element of SnapshotStorageGenericStorage that wants to manage its mementoes state vis-a-vis
  ///   meter states (globally or connected to mixer strips, for instance).
  /// </summary>
  public interface ISnapshotStorageGenericStorageUpgraderElement
  {
    /// <summary>
    /// Called for each memento while an upgrade runs, with the automation version it is moving to.
    /// </summary>
    void UpgradeMemento(int automationVerion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

    /// <summary>
    /// Called once after every memento has been upgraded, with the snapshot and the shared metadata
    /// list.
    /// </summary>
    void UpgradeComplete(int automationVerion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }
}
