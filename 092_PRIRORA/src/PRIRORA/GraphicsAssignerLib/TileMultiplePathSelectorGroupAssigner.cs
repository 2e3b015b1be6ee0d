/*
 * Assigns every control group in a range of regulars to one shared function group, chosen by a
 * priority among the assigned, queried and selected paths, or a fixed test-mode path. Listener
 * handlers and query events update flags and paths, then call UpdateTargetPath, which picks the
 * winning path and passes it to SetTargetPath. SetTargetPath skips unchanged paths and does not
 * act in test mode. UpdateAssignment snapshots the target, function group name and enable state,
 * then signals a background thread. That thread assigns all control groups, or falls back to a
 * blank function group or none.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

using PRIRORA.Severity;

using PRIRORA.AssignerLib;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
	public class TileMultiplePathSelectorGroupAssigner
	{
		public static readonly SeverityTraceSource s_trace = new SeverityTraceSource(CLASS_NAME);

		public TileMultiplePathSelectorGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, int controlGroupMinRegular, int controlGroupMaxRegular,
			string functionGroupName, string testModeFunctionGroupName,
			AssignerRegularity testModeFunctionGroupRegularity, int testModeFunctionGroupRegular,
			bool followMasterSelectedPath,
			NetworkFunctionId selectedPathFunctionId, NetworkFunctionId assignedPathFunctionId, NetworkFunctionId inAssignModeFunctionId,
			FunctionGroupId blankFunctionGroupId = null,
			NetworkFunctionId faderLockStateFunctionId = null,
			IHandlesQueryEvents queryEvents = null,
			IHasGroupAssignmentEnableState groupAssignmentEnabler = null)
		{
			// Defaults to an always-enabled source, so the enable state can be read without a null
			// check.
			this.groupAssignmentEnabler = groupAssignmentEnabler !=  null
				? groupAssignmentEnabler
				: SimpleGroupAssignerEnabler.AlwaysEnabled;

			// Capacity is the inclusive range size, so regulars 1..4 give 4 groups. Any missing
			// group throws ArgumentException, ending construction part way.
			this.controlGroups = new List<ControlGroup>(1 + controlGroupMaxRegular - controlGroupMinRegular);
			for (int controlGroupRegular = controlGroupMinRegular; controlGroupRegular <= controlGroupMaxRegular; ++controlGroupRegular)
			{
				var controlGroupId = new ControlGroupId(controlGroupName, controlGroupRegularity, controlGroupRegular, 0);

				var controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
				if (controlGroup == null)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "TileMultiplePathSelectorGroupAssigner: Cannot find control group {0}", controlGroupId);
					throw new ArgumentException("TileMultiplePathSelectorGroupAssigner: Cannot find control group " + controlGroupId);
				}

				this.controlGroups.Add(controlGroup);
			}

			this.functionGroupName = functionGroupName;
			this.blankFunctionGroupId = blankFunctionGroupId;
			this.testModeFunctionGroupName = testModeFunctionGroupName;
			// The test-mode path is fixed here and reused whenever test mode is entered.
			this.testModePath = new RegularityRegularValueEventArgs(testModeFunctionGroupRegularity, testModeFunctionGroupRegular);
			this.inTestMode = false;
			this.faderLocked = false;
			this.inAssignMode = false;
			this.followMasterSelectedPath = followMasterSelectedPath;
			this.currentFunctionGroupName = functionGroupName;
			this.targetPath = null;
			this.selectedPath = new RegularityRegularValueEventArgs();
			this.assignedPath = new RegularityRegularValueEventArgs();
			this.queriedPath = new RegularityRegularValueEventArgs();

			var thread = new Thread(this.AssignThread) {IsBackground = true, Name = string.Format("TileMultiplePathSelectorGroupAssigner {0} Assign Thread", controlGroupName)};
			ThreadManager.Add(thread);
			thread.Start();

			// Enable-state changes go straight to UpdateAssignment; they do not change which path
			// is targeted.
			this.groupAssignmentEnabler.EnableStateChanged += this.OnEnableStateChanged;


			var selectedPathAssignerControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic);
			selectedPathAssignerControl.DisplayChanged += this.OnSelectedPathChanged;

			// Each function is assigned by id using that id's own Location.
			AssignerLib.Assigner.TheAssigner.AssignById(selectedPathAssignerControl, selectedPathFunctionId, selectedPathFunctionId.Location);


			var assignedPathAssignerControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic);
			assignedPathAssignerControl.DisplayChanged += this.OnAssignedPathChanged;

			AssignerLib.Assigner.TheAssigner.AssignById(assignedPathAssignerControl, assignedPathFunctionId, assignedPathFunctionId.Location);


			var inAssignModeAssignerControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic);
			inAssignModeAssignerControl.DisplayChanged += this.OnInAssignModeChanged;

			AssignerLib.Assigner.TheAssigner.AssignById(inAssignModeAssignerControl, inAssignModeFunctionId, inAssignModeFunctionId.Location);

			// Without this listener faderLocked stays false, so the lock never affects the path
			// priority.
			if (faderLockStateFunctionId != null)
			{

				var faderLockStateAssignerControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic);
				faderLockStateAssignerControl.DisplayChanged += this.OnFaderLockStateChanged;

				AssignerLib.Assigner.TheAssigner.AssignById(faderLockStateAssignerControl, faderLockStateFunctionId, faderLockStateFunctionId.Location);
			}

			// Without query events queryActive stays false, so the queried path is never chosen.
			if (queryEvents != null)
			{
				queryEvents.OnQueryEvent += HandleQuery;
				queryEvents.OnUnQueryEvent += HandleUnQuery;

				var queryAssignableControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic);
				queryAssignableControl.DisplayChanged += this.OnShowQueryOnFocusFaderChanged;

				AssignerLib.Assigner.TheAssigner.AssignByName(queryAssignableControl, "ShowQueryOnFocusFader", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.UToS);
			}
		}

		private void OnShowQueryOnFocusFaderChanged(object sender, ValueEventArgs e)
		{
			var args = e as LedValueEventArgs;

			if (args == null)
			{
				return;
			}

			// Any status other than Off counts as showing the query.
			this.showQueryOnFocusFader = args.LedStatus != LedStatus.Off;

			this.UpdateTargetPath();
		}

		private void OnEnableStateChanged(object sender, EventArgs e)
		{
			this.UpdateAssignment();
		}

		/// <summary>
		/// Sets the Tile Assigner to Test Mode
		/// </summary>
		/// <param name="inTestMode">True for test mode, False for Normal Operation</param>
		public void SetTestMode(bool inTestMode)
		{
			// Setting the current mode again does nothing.
			if (this.inTestMode == inTestMode)
			{
				return;
			}

			this.inTestMode = inTestMode;

			if (this.inTestMode)
			{
				lock (this.pathLock)
				{
					// Sets the target directly, because SetTargetPath ignores changes while
					// inTestMode is true.
					this.targetPath = this.testModePath;
					this.currentFunctionGroupName = this.testModeFunctionGroupName;
				}
			}
			else
			{
				lock (this.pathLock)
				{
					// inTestMode is already false here, so the normal path choice applies.
					// SetTargetPath re-enters pathLock on the same thread, which Monitor allows.
					this.UpdateTargetPath();
					this.currentFunctionGroupName = this.functionGroupName;
				}
			}

			this.UpdateAssignment();
		}

		/// <summary>
		/// Replaces the referenced field with the incoming object. A wrong argument type is logged
		/// and leaves the field unchanged.
		/// </summary>
		private void UpdateTargetRegularityRegular(ValueEventArgs e, ref RegularityRegularValueEventArgs target)
		{
			var args = e as RegularityRegularValueEventArgs;

			if (args == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateTargetRegularityRegular called with invalid args {0}", e.GetType());
				return;
			}

			target = args;
		}

		/// <summary>
		/// Path changes arriving in test mode are kept in their own fields but are not applied
		/// here. They take effect when SetTestMode(false) reruns UpdateTargetPath.
		/// </summary>
		private void SetTargetPath(RegularityRegularValueEventArgs path)
		{
			if (this.targetPath != null && this.targetPath.Equals(path))
			{
				return;
			}

			if (!this.inTestMode)
			{
				lock (this.pathLock)
				{
					this.targetPath = path;
				}

				this.UpdateAssignment();
			}
		}

		/// <summary>
		/// Priority runs from assign mode, to fader lock, to a query, to the assigned path when not
		/// following the master selection, to the selected path. A query counts only when it is
		/// active, shown on the focus fader and not from the master tile. For example, in assign
		/// mode with a query active, the assigned path still wins.
		/// </summary>
		private void UpdateTargetPath()
		{
			if (this.inAssignMode)
			{
				this.SetTargetPath(this.assignedPath);
			}
			else if (this.faderLocked)
			{
				this.SetTargetPath(this.assignedPath);
			}
			else if (this.queryActive && this.showQueryOnFocusFader && !this.queryFromMasterTile)
			{
				this.SetTargetPath(this.queriedPath);
			}
			else if (!this.followMasterSelectedPath)
			{
				this.SetTargetPath(this.assignedPath);
			}
			else
			{
				this.SetTargetPath(this.selectedPath);
			}
		}

		private void OnSelectedPathChanged(object sender, ValueEventArgs e)
		{ 
			this.UpdateTargetRegularityRegular(e, ref this.selectedPath);
			this.UpdateTargetPath();
		}

		private void OnAssignedPathChanged(object sender, ValueEventArgs e)
		{
			this.UpdateTargetRegularityRegular(e, ref this.assignedPath);
			this.UpdateTargetPath();
		}

		private void HandleQuery(OnQueryInfo info)
		{
			// A query of Unknown regularity with regular 0 counts as no query.
			this.queriedPath = new RegularityRegularValueEventArgs(info.QueriedPath.Regularity, info.QueriedPath.Regular);

			this.queryActive = this.queriedPath.Regularity != AssignerRegularity.Unknown || this.queriedPath.Regular != 0;

			this.queryFromMasterTile = info.IsQueryFromMasterTile;

			this.UpdateTargetPath();
		}

		private void HandleUnQuery()
		{
			// A null queriedPath is never chosen, because queryActive is false from here until the
			// next query.
			this.queriedPath = null;
			this.queryActive = false;
			this.queryFromMasterTile = false;

			this.UpdateTargetPath();
		}

		private void OnInAssignModeChanged(object sender, ValueEventArgs e)
		{
			var args = e as LedValueEventArgs;

			if (args == null)
			{
				return;
			}

			this.inAssignMode = args.LedStatus == LedStatus.On;

			this.UpdateTargetPath();
		}

		private void OnFaderLockStateChanged(object sender, ValueEventArgs e)
		{
			var args = e as LedValueEventArgs;

			if (args == null)
			{
				return;
			}

			this.faderLocked = args.LedStatus != LedStatus.Off;

			this.UpdateTargetPath();
		}

		/// <summary>
		/// Snapshot record handed to the assign thread; EnableState decides whether the real
		/// function group or the blank one is used.
		/// </summary>
		private struct AssignmentInfo
		{
			public AssignerRegularity Regularity;
			public int Regular;
			public string FunctionGroupName;
			public GroupAssignerEnableState EnableState;

			public void CopyFrom(AssignmentInfo other)
			{
				this.Regularity = other.Regularity;
				this.Regular = other.Regular;
				this.FunctionGroupName = other.FunctionGroupName;
				this.EnableState = other.EnableState;
			}
		}

		private readonly List<ControlGroup> controlGroups;

		private readonly object pathLock = new object();
		private string currentFunctionGroupName;
		private RegularityRegularValueEventArgs selectedPath;
		private RegularityRegularValueEventArgs assignedPath;
		private RegularityRegularValueEventArgs targetPath;
		private RegularityRegularValueEventArgs queriedPath;
		private readonly RegularityRegularValueEventArgs testModePath;
		private readonly string testModeFunctionGroupName;
		private readonly FunctionGroupId blankFunctionGroupId;
		private readonly string functionGroupName;
		private bool inTestMode;
		private bool faderLocked;
		private bool queryActive;
		private bool inAssignMode;
		private readonly bool followMasterSelectedPath;
		private readonly object assignmentLock = new object();
		private readonly AutoResetEvent assignEvent = new AutoResetEvent(false);
		private AssignmentInfo pendingAssignment;
		private readonly IHasGroupAssignmentEnableState groupAssignmentEnabler;
		private bool showQueryOnFocusFader, queryFromMasterTile;

		private const string CLASS_NAME = "TileMultiplePathSelectorGroupAssigner";

		/// <summary>
		/// A null target writes regularity 0 and regular 0. Test mode forces Enabled, so the
		/// test-mode group is assigned even when the enabler reports otherwise.
		/// </summary>
		private void UpdateAssignment()
		{
			lock (this.assignmentLock)
			{
				this.pendingAssignment.Regularity = this.targetPath != null
					? this.targetPath.Regularity
					: 0;

				this.pendingAssignment.Regular = this.targetPath != null
					? this.targetPath.Regular
					: 0;

				this.pendingAssignment.FunctionGroupName = this.currentFunctionGroupName;

				this.pendingAssignment.EnableState = this.inTestMode ? GroupAssignerEnableState.Enabled : this.groupAssignmentEnabler.EnableState;
			}

			this.assignEvent.Set();
		}

		/// <summary>
		/// Disabled state or Unknown regularity falls back to blankFunctionGroupId. If that is
		/// null, every control group is cleared. A function group that is not found is logged and
		/// leaves all control groups as they were. Exceptions are logged so the loop keeps waiting.
		/// </summary>
		private void AssignThread()
		{
			UtilsLib.ThreadManager.Add((string)null);

			var message = new AssignmentInfo();
			while (this.assignEvent.WaitOne())
			{
				try
				{
					lock (this.pathLock)
					{
						message.CopyFrom(this.pendingAssignment);
					}

					FunctionGroupId functionGroupId;
					if (message.EnableState == GroupAssignerEnableState.Enabled && message.Regularity != AssignerRegularity.Unknown)
					{
						// Path-based function groups always use index 0.
						functionGroupId = new FunctionGroupId(message.FunctionGroupName, message.Regularity, message.Regular, 0);
					}
					else
					{
						functionGroupId = this.blankFunctionGroupId;
					}

					if (functionGroupId == null)
					{
						foreach (var controlGroup in this.controlGroups)
						{
							Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroup);
						}
					}
					else
					{
						var functiongGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(functionGroupId);

						if (functiongGroup != null)
						{
							foreach (var controlGroup in this.controlGroups)
							{
								Singleton<GroupManager>.Instance.Assign(controlGroup, functiongGroup);
							}
						}
						else
						{
							s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to find FunctionGroup {0}", functionGroupId);
						}
					}
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, e.Message);
				}
			}
		}
	}
}
