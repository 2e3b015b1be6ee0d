using System.Collections.Generic;
using System.Linq;

using AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups

{
	/// <summary>
	/// Each detail with a function id gets its own LedDrivenGroupSwapperControl; a detail with a null id becomes the
	/// off image, restored when no LedDrivenGroupSwapperControl's LED is on.
	/// </summary>
	public class LedDrivenGroupSwapper
	{
		#region Constructors

		public LedDrivenGroupSwapper(
			string							controlNameSuffix,
			string[]						parentGroupNames,
			string[]						swapPoints,
			FunctionGroupSpecifier[]		parentGroupSpecifiers,
			FunctionDetails[]				functionDetails
		)
		{
			// The number of parents comes from swapPoints, so parentGroupNames and every detail's
			// NewContainedGroupNames and GroupSpecifiers must be at least this long.
			int		parentCount = swapPoints.Length;
			Dictionary<AssignerControl, NetworkFunctionId> stubStacks = new Dictionary<AssignerControl, NetworkFunctionId>();
			
			foreach (FunctionDetails details in functionDetails)
			{
				FunctionGroupSwapper	groupSwapper;

				if (details.FunctionId != null)
				{
					NetworkFunctionId		functionId = details.FunctionId;
					LedDrivenGroupSwapperControl				stubStack = new LedDrivenGroupSwapperControl(
						functionId.Name + controlNameSuffix, functionId.Regularity, functionId.Regular, functionId.Index, this);
					
					_stubStacks.Add(stubStack);
					// Dictionary.Add throws if the same LedDrivenGroupSwapperControl key is added twice; each
					// LedDrivenGroupSwapperControl here is new, so keys never collide.
					stubStacks.Add(stubStack, details.FunctionId);

					// We'll return this to be filled
					groupSwapper = stubStack.FunctionGroupSwapper;
				}
				else
				{
					// If several details have a null id, each overwrites this field and only the
					// last one becomes the off image.
					_offImage = new FunctionGroupSwapper();
					
					// We'll return this to be filled
					groupSwapper = _offImage;
				}

				// Set up swappers for each parent
				for (int i = 0; i < parentCount; i++)
				{
					string					parentGroupName = parentGroupNames[i];
					string					swapPoint = swapPoints[i];
					string					newContainedGroupName = details.NewContainedGroupNames[i];
					FunctionGroupSpecifier	groupSpecifier = details.GroupSpecifiers[i];

					// A null group specifier on the detail falls back to the parent's own
					// specifier, so both ids of a pair then share the same specifier.
					groupSwapper.AddGroups(
						swapPoint,
						parentGroupSpecifiers.Select(splGps => new FunctionGroupSwapper.SwapFunctionGroupIdPair(
							splGps.ToFunctionGroupId(parentGroupName),
							(groupSpecifier ?? splGps).ToFunctionGroupId(newContainedGroupName))));
				}
			}
			
			// Once everything is set up, assign the StubStacks!
			foreach (KeyValuePair<AssignerControl, NetworkFunctionId> kvp in stubStacks)
			{
				// Assignment waits until every swapper is filled, because an assigned LedDrivenGroupSwapperControl
				// can swap as soon as its LED reports on.
				AssignerLib.Assigner.TheAssigner.AssignById(
					kvp.Key, kvp.Value, kvp.Value.Location);
			}
		}

		public LedDrivenGroupSwapper(
			string							controlNameSuffix,
			string							parentGroupName,
			string							swapPoint,
			FunctionGroupSpecifier[]		parentGroupSpecifiers,
			FunctionDetails[]				functionDetails
		)
		: this(
			controlNameSuffix,
			new[] { parentGroupName },
			new[] { swapPoint },
			parentGroupSpecifiers,
			functionDetails)
		{
		}

		/// <summary>
		/// As above, with the function details listed one by one (026's bay and bay function panel groups list them
		/// so).
		/// </summary>
		public LedDrivenGroupSwapper(
			string							controlNameSuffix,
			string							parentGroupName,
			string							swapPoint,
			IEnumerable<FunctionGroupSpecifier>	parentGroupSpecifiers,
			params FunctionDetails[]		functionDetails
		)
		: this(controlNameSuffix, parentGroupName, swapPoint, parentGroupSpecifiers.ToArray(), functionDetails)
		{
		}

		#endregion

		#region Private fields

		private readonly List<LedDrivenGroupSwapperControl>	_stubStacks = new List<LedDrivenGroupSwapperControl>();
		private readonly FunctionGroupSwapper	_offImage;
		
		#endregion

		#region Internal methods

		/// <summary>
		/// Restores the off image only when no LedDrivenGroupSwapperControl reports its LED on; with no off image this
		/// does nothing.
		/// </summary>
		public void HandleLedSwitchOff()
		{
			if (_offImage != null)
			{
				if (!_stubStacks.Any(s => s.DeployMemory))
				{
					_offImage.Swap();
				}
			}
		}

		#endregion

		#region FunctionDetails class
		
		public class FunctionDetails
		{
			#region Constructors

			public FunctionDetails(NetworkFunctionId functionId, string newContainedGroupName, FunctionGroupSpecifier groupSpecifier = null)
			: this(functionId, new[] { newContainedGroupName }, new[] { groupSpecifier })
			{
			}

			public FunctionDetails(NetworkFunctionId functionId, string[] newContainedGroupNames, FunctionGroupSpecifier[] groupSpecifiers = null)
			{
				_networkFunctionId = functionId;
				_newContainedGroupNames = newContainedGroupNames;
				// With no specifiers given, one null per contained group name is supplied, so the
				// parent specifier is used for each.
				_groupSpecifiers = groupSpecifiers ?? Enumerable.Repeat((FunctionGroupSpecifier)null, newContainedGroupNames.Length).ToArray();
			}

			#endregion

			#region Private fields

			private readonly NetworkFunctionId				_networkFunctionId;
			private readonly string[]						_newContainedGroupNames;
			private readonly FunctionGroupSpecifier[]		_groupSpecifiers;

			#endregion

			#region Public properties

			public NetworkFunctionId FunctionId
			{
				get => _networkFunctionId;
			}

			public string[] NewContainedGroupNames
			{
				get => _newContainedGroupNames;
			}

			public FunctionGroupSpecifier[] GroupSpecifiers
			{
				get => _groupSpecifiers;
			}

			#endregion
		}

		#endregion
	}
}
