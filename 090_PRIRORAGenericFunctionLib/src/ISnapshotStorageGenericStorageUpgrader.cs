using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   The Meter state has changed - upgrade all mementos based on this metere state
  /// </summary>
  public interface ISnapshotStorageGenericStorageUpgrader
  {
    /// <summary>
    /// Upgrade started
    /// </summary>
    void UpgradeStarts(ISnapshot snapshot);

    /// <summary>
    /// Upgrade for each memento
    /// </summary>
    void UpgradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

    /// <summary>
    /// Upgrade ended 
    /// </summary>
    /// <param name="snapshot"></param>
    /// <param name="automationVersion"></param>
    /// <param name="upgradeDowngradeMetadata"></param>
    void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }
}
