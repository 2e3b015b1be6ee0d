/*
 * Keeps one element of type T per snapshot while it is upgraded: UpgradeStarts creates it, each
 * memento is handed to it, and UpgradeEnds lets it finish, then drops it.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib;

public class SnapshotStorageGenericStorageUpgrader<T>(): ISnapshotStorageGenericStorageUpgrader where T: ISnapshotStorageGenericStorageUpgraderElement, new()
{
	private readonly Dictionary<ISnapshot, T> elementsBySnapshot = [];

	public void UpgradeStarts(ISnapshot snapshot)
	{
		// Starting the same snapshot twice without an end throws, since Dictionary.Add rejects a
		// duplicate key.
		elementsBySnapshot.Add(snapshot, new T());
	}

	public void UpgradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
	{
		elementsBySnapshot[snapshot].UpgradeMemento(automationVersion, memento);
	}

	public void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
	{
		elementsBySnapshot[snapshot].UpgradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
		elementsBySnapshot.Remove(snapshot);
	}
}
