/*
 * Builds an enum-valued generic function in which each enum value selects a set of function group
 * swaps, and queues new instances so their first hardware state can be applied in one pass. The
 * constructor pairs each swap value with a swapper holding parent-to-contained group id pairs,
 * chooses a storage backend, wires the assigner function and then registers itself.
 * UpdateHardware, an override of the base hook, looks up the current value's swapper and swaps.
 * MakeInitialSelections refreshes everything registered so far and empties the queue, so instances
 * created afterwards wait for a later call.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.AssignerGroups.GenericFunction
{
	public static class GroupSelectionEnumGenericFunctionCollection
	{
		/// <summary>
		/// Instances sit here from construction until MakeInitialSelections, and every access goes
		/// through syncRoot.
		/// </summary>
		private static readonly List<PRIRORA.GenericFunctionLib.GenericFunction> pendingFunctions = new List<PRIRORA.GenericFunctionLib.GenericFunction>();
		private static readonly object syncRoot = new object();
		public static void Register<TEnum>(GroupSelectionEnumGenericFunction<TEnum> function) where TEnum : struct
		{
			lock (syncRoot)
			{
				pendingFunctions.Add(function);
			}
		}

		public static void MakeInitialSelections()
		{
			lock (syncRoot)
			{
				foreach (var function in pendingFunctions)
				{
					function.RefreshHardware();
				}
				// Clearing after the loop gives each queued function one refresh from here, and a
				// repeated call with nothing newly registered does nothing.
				pendingFunctions.Clear();
			}
		}
	}

	public enum GroupSelectionEnumGenericFunctionStorageType
	{
		None,
		Snapshot,
		Showfile
	}
	public class GroupSelectionEnumGenericFunction<TEnum> : EnumGenericFunction<TEnum> where TEnum : struct
	{
		private readonly Dictionary<TEnum, FunctionGroupSwapper> swappers =
			new Dictionary<TEnum, FunctionGroupSwapper>();

		public GroupSelectionEnumGenericFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
			TEnum initValue, string parentGroupName, string swapPoint,
			FunctionGroupSpecifier[] parentGroupSpecifiers,
			TEnum[] swapValues, string[] containedGroupNames,
			FunctionGroupSpecifier[] containedGroupSpecifiers, GroupSelectionEnumGenericFunctionStorageType storageType = GroupSelectionEnumGenericFunctionStorageType.None, AutoSection snapshotAutoSection = AutoSection.None)
			: base(new EnumValueEventArgs<TEnum>(initValue), null)
		{
			// Link each enum value to a group link:

			int numGroupSpecifiers = swapValues.Length;
			// containedGroupSpecifiers and containedGroupNames are read at the same index as
			// swapValues, so both must be at least as long as swapValues.
			for (int i=0; i< numGroupSpecifiers; ++i)
			{
				var containedGroupSpecifier = containedGroupSpecifiers[i];
				var containedGroupName = containedGroupNames[i];
				var swapGroupIds = new List<FunctionGroupSwapper.SwapFunctionGroupIdPair>();
				foreach (var parGrSpec in parentGroupSpecifiers)
				{
					// A null contained specifier falls back to the parent specifier, so that
					// contained id is built from the parent specifier with containedGroupName.
					swapGroupIds.Add(new FunctionGroupSwapper.SwapFunctionGroupIdPair(parGrSpec.ToFunctionGroupId(parentGroupName), (containedGroupSpecifier ?? parGrSpec).ToFunctionGroupId(containedGroupName)));
				}
				
				var funcGrSw = new FunctionGroupSwapper();
				funcGrSw.AddGroups(swapPoint, swapGroupIds);
				// Dictionary.Add throws on a repeated swap value, so each value may appear only
				// once.
				swappers.Add(swapValues[i], funcGrSw);
			}

			// Storage:

			GenericStorage storage;
			switch(storageType)
			{
				case GroupSelectionEnumGenericFunctionStorageType.Snapshot:
					storage = new SnapshotStorageGenericStorage(this, snapshotAutoSection);
					break;
				case GroupSelectionEnumGenericFunctionStorageType.Showfile:
					storage = new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.Function);
					break;
				// Covers None and any other value not listed above.
				default:
					storage = new NoGenericStorage(this);
					break;
			}
			SetFunctions(
				new EnumGenericAssignerFunction<TEnum>(name, regularity, regular, index, legends, this, DisplayAs.GroupSelectionEnumGenericFunction),
				storage,
				new NoGenericGrouping(this)
				);
			
			// Registration comes after SetFunctions, so the queue receives an instance whose
			// functions are already set.
			GroupSelectionEnumGenericFunctionCollection.Register(this);
		}

		protected override void UpdateHardware()
		{
			// A value with no swapper leaves the group assignment as it was.
			if (swappers.TryGetValue(CurrentEnumValue.EnumValue, out var funcGrSw))
			{
				funcGrSw.Swap();
			}
		}
	}
}
