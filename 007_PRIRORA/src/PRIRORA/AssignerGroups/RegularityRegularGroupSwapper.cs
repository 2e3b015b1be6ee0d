/*
 * Watches one network function whose value reports a regularity and a regular. For each distinct
 * pair it sees, it swaps a set of parent groups to contained groups built from that pair. The
 * constructor stores the parent, swap point, name and index lists, then assigns a stub control
 * whose DisplayIfValidChanged event drives HandleRegularityRegularChanged. That handler builds a
 * FunctionGroupSwapper the first time a pair appears, caches it under a lock, optionally calls the
 * pre-assignment callback, and then swaps. A null or unsupported value is treated as regularity
 * None, which maps every parent to the blank group.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerGroups
{
	public class RegularityRegularGroupSwapper
	{
		#region Private fields
		
		private static readonly SeverityTraceSource _sts = new SeverityTraceSource("RegularityRegularGroupSwapper", SourceLevels.Warning);

		/// <summary>
		/// Shared counter that each instance advances with Interlocked.Increment to give its stub a
		/// distinct index; the first instance gets 1.
		/// </summary>
		private static int _swapperId = 0;

		/// <summary>
		/// One swapper per pair, never removed, so a pair seen again reuses its swapper without
		/// rebuilding it or calling the callback.
		/// </summary>
		private readonly Dictionary<RegularAndRegularity, FunctionGroupSwapper> _swapperByRegularities = new Dictionary<RegularAndRegularity, FunctionGroupSwapper>();
		private readonly object _locker = new object();
		
		private readonly IReadOnlyList<FunctionGroupId> _parentGroupIds;
		private readonly IReadOnlyList<string> _swapPoints;
		private readonly IReadOnlyList<string> _containedGroupNames;
		/// <summary>
		/// May be null, in which case every contained group index is 0.
		/// </summary>
		private readonly IReadOnlyList<int> _containedGroupIndices;
		private readonly System.Action<RegularAndRegularity> _preNewAssignmentCallback;

		#endregion

		#region Constructors
		
		// Assumes the FunctionGroupIds for the parents are to be the same as their  
		// RegularityRegular group equivalent - i.e. "RegularityRegularDevice_1 0/0"
		public RegularityRegularGroupSwapper(
			NetworkFunctionId		regularityRegularFunctionId,
			FunctionGroupId			parentGroupId,
			string					swapPoint,
			string					containedGroupName,
			int						containedGroupIndex = 0,
			System.Action<RegularAndRegularity>
									preNewAssignmentCallback = null
		)
		: this(
			regularityRegularFunctionId,
			new[] { parentGroupId },
			new[] { swapPoint },
			new[] { containedGroupName },
			new[] { containedGroupIndex },
			preNewAssignmentCallback		
		)
		{
		}
		
		/// <summary>
		/// The lists are read by position up to parentGroupIds.Count, so swapPoints,
		/// containedGroupNames and any containedGroupIndices need at least that many entries.
		/// </summary>
		public RegularityRegularGroupSwapper(
			NetworkFunctionId		regularityRegularFunctionId,
			IReadOnlyList<FunctionGroupId>
									parentGroupIds,
			IReadOnlyList<string>	swapPoints,
			IReadOnlyList<string>	containedGroupNames,
			IReadOnlyList<int>		containedGroupIndices = null,
			System.Action<RegularAndRegularity>
									preNewAssignmentCallback = null
		)
		{
			_parentGroupIds			= parentGroupIds;
			_swapPoints				= swapPoints;
			_containedGroupNames		= containedGroupNames;
			_containedGroupIndices		= containedGroupIndices;
			_preNewAssignmentCallback	= preNewAssignmentCallback;

			int thisId = Interlocked.Increment(ref _swapperId);

			DisplayIfValidEventAssignerControl stub = new DisplayIfValidEventAssignerControl(
				"RegularityRegularSwapper." + regularityRegularFunctionId.Name,
				AssignerRegularity.Led,
				0,
				thisId);
			// Every value change from the assigned function reaches the handler through this
			// event.
			stub.DisplayIfValidChanged += HandleRegularityRegularChanged;
			// No need to store it, as we don't need to interact with it

			AssignerLib.Assigner.TheAssigner.AssignById(
				stub, 
				regularityRegularFunctionId,
				regularityRegularFunctionId.Location
			);
		}

		#endregion

		#region Private methods
		
		private void HandleRegularityRegularChanged(object sender, ValueEventArgs e)
		{
			AssignerRegularity	regularity = AssignerRegularity.None;
			int					regular = 0;
			
			// A null value keeps None and 0, so it maps to the blank-group swapper below.
			if (e != null)
			{
				if (e is RegularityRegularValueEventArgs rrValueEventArgs)
				{
					regularity = rrValueEventArgs.Regularity;
					regular = rrValueEventArgs.Regular;
				}
				else
				{
					_sts.TraceEvent(
						TraceEventType.Error,
						"HandleRegularityRegularChanged called with value of unsupported type {0}",
						e.GetType());
				}
			}

			RegularAndRegularity	regularAndRegularity = new RegularAndRegularity(regularity, regular);

			FunctionGroupSwapper	swapper;
			bool					creating = false;

			lock (_locker)
			{
				// If we don't have a swapper for this RegularityRegular yet, create one
				if (!_swapperByRegularities.TryGetValue(regularAndRegularity, out swapper))
				{
					_sts.TraceEvent(
						TraceEventType.Verbose,
						"Creating a FunctionGroupSwapper for {0} {1}",
						regularity, regular);

					swapper = new FunctionGroupSwapper();

					for (int i = 0; i < _parentGroupIds.Count; i++)
					{
						FunctionGroupId		parentGroupId = _parentGroupIds[i];
						string				swapPoint = _swapPoints[i];
						FunctionGroupId		containedGroupId;
						if (regularity == AssignerRegularity.None)
						{
							containedGroupId = FunctionGroup.BlankFunctionGroupId;
						}
						else
						{
							// For example, name "Eq" with regular 3 and no index list gives
							// FunctionGroupId("Eq", regularity, 3, 0).
							containedGroupId = new FunctionGroupId(_containedGroupNames[i], regularity, regular, _containedGroupIndices?[i] ?? 0);
							// Set only for a non-None pair on its first appearance, so the
							// callback never runs for the blank case or for cached swappers.
							creating = true;
						}

						swapper.AddGroup(swapPoint, parentGroupId, containedGroupId);
					}
					_swapperByRegularities.Add(regularAndRegularity, swapper);
				}
			}

			// Give a chance to peform other actions before we swap
			if (creating && _preNewAssignmentCallback != null)
			{
				// Runs outside the lock, before the first swap for a new pair.
				_preNewAssignmentCallback(regularAndRegularity);
			}

			_sts.TraceEvent(
				TraceEventType.Information,
				"About to trigger swap with {0} {1}",
				regularity, regular);

			// Swaps on every event, including repeats of a cached pair.
			swapper.Swap();
		}
		#endregion
	}
}
