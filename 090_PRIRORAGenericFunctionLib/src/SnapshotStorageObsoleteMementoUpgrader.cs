/*
 * Retires a function name: registering it deprecates the name in the assigner and hooks an
 * upgrader that, during each snapshot upgrade, collects the mementos passed to it and removes them
 * from the snapshot once the upgrade ends.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib;

public static class SnapshotStorageObsoleteMementoUpgrader
{
	/// <summary>
	/// One upgrader serves every registered name, and it gives each snapshot being upgraded its own
	/// remover.
	/// </summary>
	private static readonly SnapshotStorageGenericStorageUpgrader<ObsoleteMementoRemover> upgrader = new();

	public static void RegisterObsoleteMemento(string name, AssignerRegularity? regularity = null)
	{
		SnapshotStorageGenericStorage.RegisterUpgrader(upgrader, name, regularity);
		AssignerLib.Assigner.TheAssigner.DeprecateFunctionName(name);
	}

	private class ObsoleteMementoRemover : ISnapshotStorageGenericStorageUpgraderElement
	{
		private List<SnapshotStorageGenericStorage.SnapshotGenericStorageMemento> obsoleteMementos;

		public void UpgradeMemento(int automationVerion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
		{
			if (obsoleteMementos == null)
				obsoleteMementos = [];
			obsoleteMementos.Add(memento);
		}

		public void UpgradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
		{
			// With no collected mementos the snapshot is left untouched.
			if (obsoleteMementos is null || obsoleteMementos.Count == 0)
				return;

			snapshot.RemoveList(obsoleteMementos);
		}
	}
}
