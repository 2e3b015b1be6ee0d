/*
 * Defines a named group of network controls and nested control groups that can be bound to one
 * FunctionGroup, and a value type of regularity, regular and index that builds group ids. Each
 * group registers itself with the GroupManager singleton when constructed. Child groups are held
 * at first as ids or instances, and are resolved once and lazily into an array. After that, no
 * more child groups can be added. ExitEmulator unbinds a group and queues a "no function"
 * assignment for each real control through GroupManager's GroupContentAssigner, then recurses into
 * the children. Most reads and writes take GroupManager.GroupContentLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
	public class ControlGroup
	{
		readonly ControlGroupId _controlGroupId;
		readonly AssignerControlLocation _defaultLocation;
		/// <summary>
		/// Null until the children are resolved. After that, the array has one slot per queued
		/// entry, in the same order, with null where a lookup by id failed.
		/// </summary>
		ControlGroup[] _cachedControlGroups;
		FunctionGroup _functionGroup;
		/// <summary>
		/// Set once ExitEmulator has run, which makes later calls do nothing. InsertEditor clears
		/// it when a different function group is bound.
		/// </summary>
		bool _assigned;
		bool _disconnectedFromControls;
		readonly List <NetworkControlId> _controlIds = new List<NetworkControlId>();
		/// <summary>
		/// Becomes null once the children are resolved. From then on, CopyOptions rejects new child
		/// groups.
		/// </summary>
		List <MenuItem> _unresolvedControlGroupIds = new List<MenuItem>();

		public ControlGroup (ControlGroupId controlGroupId, AssignerControlLocation defaultLocation = AssignerControlLocation.Local)
		{
			_controlGroupId = controlGroupId;
			_defaultLocation = defaultLocation;
			_assigned = false;
			// Registration happens inside the constructor, so the group can be found by id from
			// the moment it exists.
			Singleton<GroupManager>.Instance.AddControlGroup (this);
		}

		public ControlGroup (string name, AssignerRegularity regularity, int regular, int index, AssignerControlLocation defaultLocation = AssignerControlLocation.Local)
			:this (new ControlGroupId (name, regularity, regular, index), defaultLocation)
		{
		}

		/// <summary>
		/// Regular and index 0 (167's status bar control groups).
		/// </summary>
		public ControlGroup (string name, AssignerRegularity regularity)
			:this (name, regularity, 0, 0)
		{
		}

		/// <summary>
		/// A group of a name and regularity, with its regular, index and default location under the names the main
		/// screen's groups (026) give them: the regular as the channel (or the second offset), the index as the screen
		/// index (or the first offset), the location as the control location, locality or source. Any left out is 0,
		/// or Local for the location.
		/// </summary>
		public ControlGroup (string name, AssignerRegularity regularity, int? channel = null, int? screenIndex = null,
			AssignerControlLocation? controlLocation = null, int? l1Offset = null, int? l2Offset = null,
			AssignerControlLocation? locality = null, AssignerControlLocation? source = null)
			:this (name, regularity, channel ?? l2Offset ?? 0, screenIndex ?? l1Offset ?? 0,
				controlLocation ?? locality ?? source ?? AssignerControlLocation.Local)
		{
		}

		private static readonly SeverityTraceSource _tracer = new SeverityTraceSource ("ControlGroup");

		/// <summary>
		/// The function id queued for each control when the group is released by ExitEmulator.
		/// </summary>
		private static readonly NetworkFunctionId _noFunction =
			new NetworkFunctionId (CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Local);
		/// <summary>
		/// A placeholder control. TestNode recognises it by reference only, so an id built
		/// separately with the same values is not treated as the placeholder.
		/// </summary>
		private static readonly NetworkControlId _dummyControlId = new NetworkControlId ("ControlGroup.DummyControlId", AssignerRegularity.Any, 0, 0, AssignerControlLocation.Local);

		public ControlGroupId Id => _controlGroupId;

		public int NumControls => _controlIds.Count;

		public int NumControlGroups
		{
			get
			{
				lock (GroupManager.GroupContentLock)
				{
					// Before resolution this counts queued entries; after it, it counts array
					// slots, null ones included.
					return (_cachedControlGroups == null) ? _unresolvedControlGroupIds.Count : _cachedControlGroups.Length;
				}
			}
		}

		public bool DisconnectedFromControls => _disconnectedFromControls;

		/// <summary>
		/// After resolution, groups that were never found are dropped, so the result can be shorter
		/// than NumControlGroups. Before resolution, every queued entry yields an id whether or not
		/// it will later be found.
		/// </summary>
		public IEnumerable <ControlGroupId> GetContainedControlGroupIds()
		{
			if (NumControlGroups == 0)
				return Enumerable.Empty <ControlGroupId> ();

			if (_cachedControlGroups != null)
				return _cachedControlGroups.Where (controlGroup => controlGroup != null).Select (controlGroup => controlGroup.Id);

			return _unresolvedControlGroupIds.Select (item => item._preExistimgControlGroup != null ? item._preExistimgControlGroup.Id : item._controlGroupId);
		}

		public IEnumerable <NetworkControlId> GetControlIds()
		{
			// Returns the group's own list, not a copy.
			return _controlIds;
		}

		public FunctionGroup GetAssignedFunctionGroup()
		{
			return _functionGroup;
		}

		internal static bool TestNode (NetworkControlId controlId)
		{
			return ReferenceEquals (controlId, _dummyControlId);
		}

		[Conditional("DEBUG")]
		private void UpdateReference ()
		{
		}

		/// <summary>
		/// Parts that are not given default to this group's id and default location. For example,
		/// on group ("G", r, 2, 5), AddControl("Fader") adds ("Fader", r, 2, 5, default location).
		/// </summary>
		public ControlGroup AddControl (string controlName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerControlLocation? location = null)
		{
			AddControl (new NetworkControlId (controlName,
				regularity ?? _controlGroupId.Regularity,
				regular ?? _controlGroupId.Regular,
				index ?? _controlGroupId.Index,
				location ?? _defaultLocation));
			return this;
		}

		public ControlGroup AddControl (ControlId controlId, AssignerControlLocation? location = null)
		{
			AddControl (new NetworkControlId (controlId, location ?? _defaultLocation));
			return this;
		}

		public ControlGroup AddControl (NetworkControlId controlId)
		{
			lock (GroupManager.GroupContentLock)
			{
				// Once a function group is bound, the control list is frozen. A late add is traced
				// as an error rather than thrown.
				if (_functionGroup != null)
				{
					_tracer.TraceEvent (TraceEventType.Error, 0, "Cannot add {0} to group {1} as group already assigned", controlId, _controlGroupId);
				}
				else
				{
					_controlIds.Add (controlId);
				}
			}
			return this;
		}

		public ControlGroup AddDummyControl()
		{
			// ExitEmulator skips this placeholder when it queues "no function" assignments.
			AddControl (_dummyControlId);
			return this;
		}

		public ControlGroup AddControlGroup (string controlGroupName, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
		{
			// Parts that are not given are taken from this group's id, as in AddControl.
			AddControlGroup (new ControlGroupId (controlGroupName, regularity ?? _controlGroupId.Regularity, regular ?? _controlGroupId.Regular, index ?? _controlGroupId.Index));
			return this;
		}

		public ControlGroup AddControlGroup (ControlGroupId controlGroupId)
		{
			CopyOptions (controlGroupId, default);
			return this;
		}

		public ControlGroup AddControlGroup (ControlGroup controlGroup)
		{
			CopyOptions (default, controlGroup);
			return this;
		}

		/// <summary>
		/// Callers pass exactly one of the two arguments. An id is looked up only at resolution, so
		/// a child can be named before its group is constructed.
		/// </summary>
		private void CopyOptions (ControlGroupId controlGroupId, ControlGroup controlGroup)
		{
			lock (GroupManager.GroupContentLock)
			{
				if (_unresolvedControlGroupIds == null)
				{
					// On rejection, the message names the id if one was given, and otherwise the
					// instance's id.
					_tracer.TraceEvent (TraceEventType.Error, 0, "Cannot add group {0} to group {1} as it has already been processed.", (object)controlGroupId ?? controlGroup.Id, _controlGroupId);
					return;
				}

				_unresolvedControlGroupIds.Add (new MenuItem {_controlGroupId = controlGroupId, _preExistimgControlGroup = controlGroup});
			}
		}

		/// <summary>
		/// Binding the same function group again does nothing. A different one clears _assigned, so
		/// a later ExitEmulator runs again, unregisters this group from the old function group and
		/// registers it with the new one.
		/// </summary>
		internal void InsertEditor (FunctionGroup functionGroup)
		{
			lock (GroupManager.GroupContentLock)
			{
				if (!ReferenceEquals (_functionGroup, functionGroup))
				{
					_assigned = false;

					DisposeSymbol ();

					_functionGroup = functionGroup;
					_functionGroup.RegisterControlGroup (this);
				}
			}
		}

		/// <summary>
		/// Called from methods that already hold GroupContentLock. C# lock is re-entrant for the
		/// same thread, so taking it again here does not block.
		/// </summary>
		private void DisposeSymbol ()
		{
			lock (GroupManager.GroupContentLock)
			{
				if (_functionGroup != null)
				{
					_functionGroup.UnregisterControlGroup (this);
					_functionGroup = null;
				}
			}
		}

		/// <summary>
		/// Runs only while _assigned is false. It unbinds the function group, queues "no function"
		/// for each real control, then does the same for each resolved child, skipping children
		/// already released.
		/// </summary>
		internal void ExitEmulator ()
		{
			lock (GroupManager.GroupContentLock)
			{
				if (!_assigned)
				{
					DisposeSymbol();
				
					foreach (var controlId in _controlIds)
					{
						if (!TestNode (controlId))
						{
							Singleton<GroupManager>.Instance.GroupContentAssigner.FormatPciture (controlId, _noFunction);
						}
					}

					// Child groups must be resolved before the loop below, which reads the cached
					// array directly; null slots left by failed lookups are skipped.
					DeployView ();

					foreach (var controlGroup in _cachedControlGroups)
					{
						controlGroup?.ExitEmulator ();
					}

					_assigned = true;
				}
			}
		}

		/// <summary>
		/// Only a change from disconnected to connected, while a function group is bound,
		/// re-registers the assignment. For example, true then false calls RegisterAssignment, but
		/// false then false does not. The new value is then passed down to every resolved child.
		/// </summary>
		public void SetDisconnectFromControls (bool disconnect)
		{
			lock (GroupManager.GroupContentLock)
			{
				var currentlyDisconnected = _disconnectedFromControls;
				_disconnectedFromControls = disconnect;

				if (currentlyDisconnected && !disconnect && _functionGroup != null)
				{
					_functionGroup.RegisterAssignment (this);
				}
            
				DeployView ();

				foreach (var controlGroup in _cachedControlGroups)
				{
					controlGroup?.SetDisconnectFromControls (disconnect);
				}
			}
		}

		/// <summary>
		/// Runs at most once, because it sets the queued list to null at the end. Each queued
		/// instance is used as is; each queued id is looked up in GroupManager.
		/// </summary>
		private void ListEmulator()
		{
			lock (GroupManager.GroupContentLock)
			{
				if (_unresolvedControlGroupIds != null)
				{
					var count = _unresolvedControlGroupIds.Count;
					_cachedControlGroups = new ControlGroup[count];

					for (var ii = 0; ii < count; ii++)
					{
						var md = _unresolvedControlGroupIds[ii];

						var cg = md._preExistimgControlGroup;
						if (cg == null)
						{
							cg = Singleton<GroupManager>.Instance.FindControlGroup (md._controlGroupId);
							if (cg == null)
							{
								// The slot stays null, and every loop over the array skips or
								// reports null entries.
								_tracer.TraceEvent (TraceEventType.Error, 0, "Failed to find ControlGroup {0}", md._controlGroupId);
							}
						}

						_cachedControlGroups[ii] = cg;
					}

					_unresolvedControlGroupIds = null;
				}
			}
		}

		/// <summary>
		/// The null check is made without the lock. ListEmulator checks the queued list again under
		/// the lock, so a second caller does not resolve twice.
		/// </summary>
		private void DeployView ()
		{
			if (_cachedControlGroups == null)
			{
				ListEmulator ();
			}
		}

		/// <summary>
		/// Writes one of three states to the console: bound to a function group, released with "no
		/// function", or neither.
		/// </summary>
		internal void EditXmlFile ()
		{
			lock (GroupManager.GroupContentLock)
			{
                if (_functionGroup != null)
				{
					Console.WriteLine ("Currently assigned to FunctionGroup:");
					Console.WriteLine (" {0}", _functionGroup.Id);
				}
				else if (_assigned)
				{
					Console.WriteLine ("Currently applying \"No Function\" to all Controls");
				}
				else
				{
					Console.WriteLine ("Not currently assigned to any FunctionGroup.");
				}
			}
		}

		/// <summary>
		/// Writes the controls and child groups to the console. Children that could not be found
		/// print as "MISSING". Calling it resolves the children as a side effect.
		/// </summary>
		internal void DisposeTemplate ()
		{
			lock (GroupManager.GroupContentLock)
			{
				Console.WriteLine ("Contains Controls:");

				if (!_controlIds.Any ())
				{
					Console.WriteLine (" None");
				}
				else
				{
					foreach (var controlId in _controlIds)
					{
						Console.WriteLine (" {0}", controlId);
					}
				}

				Console.WriteLine ();

				Console.WriteLine ("Contains Control Groups:");

				DeployView ();

				if (!_cachedControlGroups.Any ())
				{
					Console.WriteLine (" None");
				}
				else
				{
					foreach (var controlGroup in _cachedControlGroups)
					{
						Console.WriteLine (" {0}", controlGroup?.Id?.ToString() ?? "MISSING");
					}
				}
			}
		}

		/// <summary>
		/// Returns the group's own list as a read-only view, not a copy.
		/// </summary>
		internal IReadOnlyList <NetworkControlId> ChangeAssistant()
		{
			return _controlIds;
		}

		/// <summary>
		/// Resolves the children if needed. The returned array can hold null slots.
		/// </summary>
		internal IReadOnlyList <ControlGroup> EnableDatabase()
		{
			DeployView ();

			return _cachedControlGroups;
		}

		public override string ToString ()
		{
			// Gives the type name followed by " ID: " and the group id.
			var sb = new StringBuilder (base.ToString (), 128);
			sb.Append (" ID: ").Append (Id);

			return sb.ToString ();
		}

		/// <summary>
		/// A queued child entry that holds either an id to look up or an existing group.
		/// </summary>
		private class MenuItem
		{
			public ControlGroupId _controlGroupId;
			public ControlGroup _preExistimgControlGroup;
		}
	}

	/// <summary>
	/// A value triple of regularity, regular and index that builds ControlGroupIds for names. Two
	/// specifiers with the same three values are equal.
	/// </summary>
	public class ControlGroupSpecifier
	{
		private readonly AssignerRegularity _regularity;
		private readonly int _regular;
		private readonly int _index;

		public ControlGroupSpecifier (AssignerRegularity regularity, int regular, int index)
		{
			_regularity = regularity;
			_regular = regular;
			_index = index;
		}

		/// <summary>
		/// The specifier of a bank's groups, as the overview's groups (132) name it: the bank is the regular (none: 0).
		/// </summary>
		public ControlGroupSpecifier (AssignerRegularity regularity, int? bank, int index)
			: this (regularity, bank ?? 0, index)
		{
		}

		/// <summary>
		/// The specifier of a regular's groups at index 0 (026's tile groups).
		/// </summary>
		public ControlGroupSpecifier (AssignerRegularity regularity, int regular)
			: this (regularity, regular, 0)
		{
		}

		public AssignerRegularity Regularity => _regularity;
		public int Regular => _regular;
		public int Index => _index;

		public ControlGroupId ToControlGroupId (String controlGroupName)
		{
			return new ControlGroupId (controlGroupName, Regularity, Regular, Index);
		}
		public ControlGroupId ToControlGroupId (String controlGroupName, int groupIndex)
		{
			// Same as the overload above, except that groupIndex replaces the stored index.
			return new ControlGroupId (controlGroupName, Regularity, Regular, groupIndex);
		}

		public bool Equals (ControlGroupSpecifier other)
		{
			if (other is null)
				return false;

			if (ReferenceEquals (this, other))
				return true;

			// An exact type match is required, so an instance of a subclass never equals a base
			// instance with the same values.
			if (other.GetType () != GetType ())
				return false;

			return Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
		}

		public override bool Equals (object obj)
		{
			return Equals (obj as ControlGroupSpecifier);
		}

		public override int GetHashCode ()
		{
			// XOR of the enum's underlying value, the regular and the index. Equal specifiers
			// always hash alike, but different ones can collide: (1, 2, 3) gives 1^2^3 = 0, the
			// same as (0, 0, 0).
			return Convert.ToInt32 (Regularity, System.Globalization.CultureInfo.InvariantCulture) ^
				Regular ^
				Index;
		}
	}
}
