using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   The Meter state has changed - downgrade all mementos based on this metere state
  /// </summary>
  public interface ISnapshotStorageGenericStorageDowngrader
  {
    /// <summary>
    /// Downgrade started
    /// </summary>
    void DowngradeStarts(ISnapshot snapshot);

    /// <summary>
    /// Downgrades the memento.
    /// </summary>
    /// <param name="snapshot">The snapshot.</param>
    /// <param name="automationVersion">The automation version.</param>
    /// <param name="memento">The memento.</param>
    void DowngradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

    /// <summary>
    /// Downgrade ended
    /// </summary>
    /// <param name="snapshot"></param>
    /// <param name="automationVersion"></param>
    /// <param name="upgradeDowngradeMetadata"></param>
    void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }
}
