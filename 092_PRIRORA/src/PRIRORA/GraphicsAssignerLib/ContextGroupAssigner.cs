/*
 * Keeps one control group assigned to a function group picked from the current context. When the
 * matrix is hidden, the group follows the master selected path. When the matrix is visible, it
 * follows the crosspoint selected on the current matrix bank. A fixed function group set in the
 * constructor replaces both. Listener handlers store the incoming values and call
 * UpdateAssignment, which writes a pending record under a lock and signals an AutoResetEvent. A
 * background thread copies that record and makes the GroupManager call, so several updates that
 * arrive before the thread wakes become one assignment using the latest values.
 */
using System;
using System.Diagnostics;
using System.Threading;

using PRIRORA.Severity;

using PRIRORA.AssignerLib;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
	public class ContextGroupAssigner
	{
		public static readonly SeverityTraceSource s_trace = new SeverityTraceSource(CLASS_NAME);

		/// <summary>
		/// Number of matrix screens, counted inclusively between the Min and Max of the Matrix
		/// regularity, so Min 1 and Max 4 give 4. It is zero without matrices, which makes the
		/// crosspoint arrays empty and every matrix number fail the range checks.
		/// </summary>
		private static readonly int numMatrices = global::Options.Options.HasMatrices
			? AssignerRegularityHelper.Max(AssignerRegularity.Matrix) - AssignerRegularityHelper.Min(AssignerRegularity.Matrix) + 1
			: 0;

		/// <summary>
		/// Only logs an error naming the control group; it sets no fields, registers no listeners
		/// and starts no thread.
		/// </summary>
		public ContextGroupAssigner(string controlGroupKey, string selectedPathFnGroupName, string matrixFnGroupName, AssignerRegularity fixedFnGroupRegularity = 0, int fixedFnGroupRegular = 0, int fixedFnGroupIndex = 0)
		{
			s_trace.TraceEvent(TraceEventType.Error, 0, "Deprecated ContextGroupAssigner constructor used for control group: " + controlGroupKey);
		}

		/// <summary>
		/// Throws ArgumentException when the four-part control group id is not found in
		/// GroupManager. The final UpdateAssignment call queues the starting assignment once all
		/// listeners are registered.
		/// </summary>
		public ContextGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, int controlGroupRegular, int controlGroupIndex, string selectedPathFnGroupName, string matrixFnGroupName, AssignerRegularity fixedFnGroupRegularity = 0, int fixedFnGroupRegular = 0, int fixedFnGroupIndex = 0)
		{
			ControlGroupId controlGroupId = new ControlGroupId(controlGroupName, controlGroupRegularity, controlGroupRegular, controlGroupIndex);

			this.controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);

			if (this.controlGroup == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ContextGroupAssigner: Cannot find control group {0}", controlGroupId);
				throw new ArgumentException("ContextGroupAssigner: Cannot find control group " + controlGroupId);
			}

			this.selectedPathFnGroupName = selectedPathFnGroupName;
			this.matrixFnGroupName = matrixFnGroupName;

			var thread = new Thread(this.AssignThread) {IsBackground = true, Name = string.Format("ContextGroupAssigner {0} Assign Thread", controlGroupName)};
			UtilsLib.ThreadManager.Add(thread);
			thread.Start();

			this.fixedFnGroupRegularity = fixedFnGroupRegularity;
			this.fixedFnGroupRegular = fixedFnGroupRegular;
			this.fixedFnGroupIndex = fixedFnGroupIndex;

			// Path, bank and crosspoint listeners are registered only when the fixed regularity is
			// Unknown, because a fixed function group never reads those values.
			if (this.fixedFnGroupRegularity == AssignerRegularity.Unknown)
			{
				var selectedAssignerControl = new AutoEventAssignerControl(controlGroupName + ".SelectedPathListener", AssignerRegularity.Local);
				selectedAssignerControl.DisplayChanged += this.OnSelectedPathChanged;

				AssignerLib.Assigner.TheAssigner.AssignByName(selectedAssignerControl, "MasterSelectedPath", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.UToS);

				if (global::Options.Options.HasMatrices)
				{
					var matrixAssignerControl = new AutoEventAssignerControl(controlGroupName + ".MatrixBankToScreenListener", AssignerRegularity.Local);
					matrixAssignerControl.DisplayChanged += this.OnMatrixBankChanged;

					AssignerLib.Assigner.TheAssigner.AssignByName(matrixAssignerControl, "MatrixBankToScreen", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.UToS);

					// Registers one crosspoint listener per matrix screen; the handler files each
					// message by its own MatrixNum, not by which listener raised it.
					for (int screenNum = AssignerRegularityHelper.Min(AssignerRegularity.Matrix); screenNum <= AssignerRegularityHelper.Max(AssignerRegularity.Matrix); ++screenNum)
					{
						var crosspointAssignerControl = new EventAssignerControl(controlGroupName + ".SelectedMatrixCrosspointListener", AssignerRegularity.Matrix, screenNum);
						crosspointAssignerControl.DisplayChanged += this.OnMatrixCrosspointChanged;

						AssignerLib.Assigner.TheAssigner.AssignByName(crosspointAssignerControl, "MatrixSelectedCrosspoint", AssignerRegularity.Matrix, screenNum, 0, AssignerFunctionLocation.UToS);
					}
				}
			}

			// Visibility is tracked even with a fixed function group, because it still chooses
			// between the matrix and selected-path function group names.
			if (global::Options.Options.HasMatrices)
			{
				var visibleAssignerControl = new AutoEventAssignerControl(controlGroupName + ".MatrixVisibleListener", AssignerRegularity.Local);
				visibleAssignerControl.DisplayChanged += this.OnMatrixVisibleChanged;

				AssignerLib.Assigner.TheAssigner.AssignByName(visibleAssignerControl, "Matrix.Visible", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.UToS);
			}

			this.UpdateAssignment();
		}

		private void OnSelectedPathChanged(object sender, ValueEventArgs e)
		{
			// Other argument types are ignored silently.
			var args = e as RegularityRegularValueEventArgs;

			if (args == null)
			{
				return;
			}

			this.selectedPathRegularity = args.Regularity;
			this.selectedPathRegular = args.Regular;

			// A visible matrix does not use the selected path, so the value is only stored; it
			// takes effect when the matrix is hidden again.
			if (!this.matrixVisible)
			{
				this.UpdateAssignment();
			}
		}

		private void OnMatrixBankChanged(object sender, ValueEventArgs e)
		{
			var message = e as MatrixBankValueEventArgs;
			// A repeat of the current bank does nothing, so no duplicate assignment is queued.
			if (message == null || this.matrixNum == message.MatrixNum)
			{
				return;
			}

			// Bank numbers are 1-based and must lie in 1..numMatrices.
			if (message.MatrixNum < 1 || message.MatrixNum > ContextGroupAssigner.numMatrices)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Received matrix num {0}", message.MatrixNum);
				return;
			}

			this.matrixNum = message.MatrixNum;
			if (this.matrixVisible)
			{
				this.UpdateAssignment();
			}
		}

		private void OnMatrixCrosspointChanged(object sender, ValueEventArgs e)
		{
			var args = e as MatrixCrosspointValueEventArgs;

			if (args == null)
			{
				return;
			}

			// Crosspoints are cached for every bank, not just the current one, so switching banks
			// can reassign at once from stored values. For example, matrix 3 is stored in slot 2.
			var name = args.MatrixNum;
			if (name < 1 || name > ContextGroupAssigner.numMatrices)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Received matrix num {0}", name);
				return;
			}

			var index = name - 1;
			this.crosspointOutputRegularity[index] = args.OutputRegularity;
			this.crosspointOutputRegular[index] = args.OutputRegular;
			this.crosspointInputNum[index] = args.InputNum;

			// A crosspoint change on a bank other than the current one, or while the matrix is
			// hidden, is only cached.
			if (this.matrixNum == name && this.matrixVisible)
			{
				this.UpdateAssignment();
			}
		}
 
		private void OnMatrixVisibleChanged(object sender, ValueEventArgs e)
		{
			var args = e as LedValueEventArgs;

			if (args == null)
			{
				return;
			}

			// Only LedStatus.On counts as visible; every other status counts as hidden.
			bool enabled = args.LedStatus == LedStatus.On;

			if (this.matrixVisible != enabled)
			{
				this.matrixVisible = enabled;
				this.UpdateAssignment();
			}
		}

		/// <summary>
		/// Chooses one of four sources: matrix or selected path, each either context-driven or
		/// fixed. With the matrix visible and no valid bank yet, for example matrixNum still 0, it
		/// logs and returns before signalling, so no assignment is queued.
		/// </summary>
		private void UpdateAssignment()
		{
			lock (this.assignmentLock)
			{
				if (this.matrixVisible)
				{
					this.pendingAssignment.FunctionGroupName = this.matrixFnGroupName;
					if (this.fixedFnGroupRegularity == AssignerRegularity.Unknown)
					{
						if (this.matrixNum < 1 || this.matrixNum > ContextGroupAssigner.numMatrices)
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "Tried to assign using matrix {0}", this.matrixNum);
							return;
						}

						var index = this.matrixNum - 1;

						this.pendingAssignment.Regularity = this.crosspointOutputRegularity[index];
						this.pendingAssignment.Regular = this.crosspointOutputRegular[index];
						this.pendingAssignment.Index = this.crosspointInputNum[index];
					}
					else
					{
						this.pendingAssignment.Regularity = this.fixedFnGroupRegularity;
						this.pendingAssignment.Regular = this.fixedFnGroupRegular;
						this.pendingAssignment.Index = this.fixedFnGroupIndex;
					}
				}
				else
				{
					this.pendingAssignment.FunctionGroupName = this.selectedPathFnGroupName;
					if (this.fixedFnGroupRegularity == AssignerRegularity.Unknown)
					{
						this.pendingAssignment.Regularity = this.selectedPathRegularity;
						this.pendingAssignment.Regular = this.selectedPathRegular;
						// A selected-path assignment always uses index 0.
						this.pendingAssignment.Index = 0;
					}
					else
					{
						this.pendingAssignment.Regularity = this.fixedFnGroupRegularity;
						this.pendingAssignment.Regular = this.fixedFnGroupRegular;
						this.pendingAssignment.Index = this.fixedFnGroupIndex;
					}
				}
			}

			// Signalled outside the lock; the auto-reset event wakes the thread once however many
			// times it was set meanwhile.
			this.assignEvent.Set();
		}

		/// <summary>
		/// Value-type snapshot; CopyFrom lets the thread take the pending fields under the lock and
		/// then call GroupManager without holding it.
		/// </summary>
		private struct AssignmentInfo
		{
			public string FunctionGroupName;
			public AssignerRegularity Regularity;
			public int Regular;
			public int Index;

			public void CopyFrom(AssignmentInfo other)
			{
				this.FunctionGroupName = other.FunctionGroupName;
				this.Regularity = other.Regularity;
				this.Regular = other.Regular;
				this.Index = other.Index;
			}
		}

		/// <summary>
		/// Indexed by matrix number minus one, with numMatrices entries each.
		/// </summary>
		private readonly AssignerRegularity[] crosspointOutputRegularity = new AssignerRegularity[numMatrices];
		private readonly int[] crosspointOutputRegular = new int[numMatrices];
		private readonly int[] crosspointInputNum = new int[numMatrices];
		private readonly object assignmentLock = new object();
		private readonly AutoResetEvent assignEvent = new AutoResetEvent(false);
		private readonly ControlGroup controlGroup;
		private readonly string selectedPathFnGroupName;
		private readonly string matrixFnGroupName;
		private AssignerRegularity selectedPathRegularity;
		private int selectedPathRegular;
		private bool matrixVisible;
		private int matrixNum;
		private readonly AssignerRegularity fixedFnGroupRegularity;
		private readonly int fixedFnGroupRegular;
		private readonly int fixedFnGroupIndex;
		private AssignmentInfo pendingAssignment;
		private const string CLASS_NAME = "ContextGroupAssigner";

		/// <summary>
		/// Runs for the life of the process as a background thread. Unknown regularity clears the
		/// control group's functions. A function group that is not found is logged and leaves the
		/// current assignment in place. Exceptions are logged so the loop keeps running.
		/// </summary>
		private void AssignThread()
		{
			PRIRORA.UtilsLib.ThreadManager.Add((string)null);

			AssignmentInfo message = new AssignmentInfo();
			while (this.assignEvent.WaitOne())
			{
				try
				{
					lock (this.assignmentLock)
					{
						message.CopyFrom(this.pendingAssignment);
					}

					if (message.Regularity != AssignerRegularity.Unknown)
					{
						var functionGroupId = new FunctionGroupId(message.FunctionGroupName, message.Regularity, message.Regular, message.Index);

						var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(functionGroupId);
						if (functionGroup != null)
						{
							Singleton<GroupManager>.Instance.Assign(this.controlGroup, functionGroup);
						}
						else
						{
							s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to find FunctionGroup {0}", functionGroupId);
						}
					}
					else
					{
						Singleton<GroupManager>.Instance.AssignNoFunctions(this.controlGroup);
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
