/*
 * Keeps one element of type T per snapshot while it is downgraded: DowngradeStarts creates it,
 * each memento is handed to it, and DowngradeEnds lets it finish, then drops it.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib;

public class SnapshotStorageGenericStorageDowngrader<T>(): ISnapshotStorageGenericStorageDowngrader where T: ISnapshotStorageGenericStorageDowngraderElement, new()
{
	private readonly Dictionary<ISnapshot, T> elementsBySnapshot = [];

	public void DowngradeStarts(ISnapshot snapshot)
	{
		// Starting the same snapshot twice without an end throws, since Dictionary.Add rejects a
		// duplicate key.
		elementsBySnapshot.Add(snapshot, new T());
	}

	public void DowngradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
	{
		elementsBySnapshot[snapshot].DowngradeMemento(automationVersion, memento);
	}

	public void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
	{
		elementsBySnapshot[snapshot].DowngradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
		elementsBySnapshot.Remove(snapshot);
	}
}
