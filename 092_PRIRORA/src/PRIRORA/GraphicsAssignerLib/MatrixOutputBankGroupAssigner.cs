/*
 * Assigns sixteen output control groups, one per row of the shown matrix layer, to function groups
 * keyed by that row's regular. The index within the function group is either fixed by the
 * constructor or follows the crosspoint selected on the shown matrix. The MatrixBankToScreen and
 * selected-crosspoint handlers update state and call Assign. Assign stores a snapshot in
 * pendingUpdate under updateLock and signals updateEvent. A background thread copies the snapshot
 * and reassigns every output, falling back to emptyFunctionGroupId where no function group can be
 * formed.
 */
#region namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GraphicsAssignerLib
{
    public class MatrixOutputBankGroupAssigner
    {
        #region Global Variables

        // ReSharper disable once InconsistentNaming
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MatrixOutputBankGroupAssigner");

        /// <summary>
        /// One layer per matrix number, indexed by matrix number minus one; a layer that is not
        /// found stays null.
        /// </summary>
        private readonly IAssignerLayer[] matrixLayers = new IAssignerLayer[numMatrices];

        /// <summary>
        /// One control group per row, ordinal 1..16 with index 0, in row order.
        /// </summary>
        private readonly List<ControlGroupId> outputControlGroupIds;
        private readonly string functionGroupName;
        /// <summary>
        /// Assigned to every row that has no layer, no valid regular or no function group index.
        /// </summary>
        private readonly FunctionGroupId emptyFunctionGroupId;
        /// <summary>
        /// When set, every row uses this index; when null, the index comes from the selected
        /// crosspoint of the shown matrix.
        /// </summary>
        private readonly int? functionGroupIndex;
        private static readonly int numMatrices = AssignerRegularityHelper.NumRegulars(AssignerRegularity.Matrix);

        #endregion

        private const int FirstMatrixOutput = 1;
        private const int LastMatrixOutput = 16;

        #region Constructor

        /// <summary>
        /// Create a MatrixOutputBankGroupAssigner
        /// </summary>
        /// <param name="ctrlGroupName"></param>
        /// <param name="fnGroupName"></param>
        /// <param name="fnGroupIndex">Index in function group to take.  If null will assign on EventAssignerControl</param>
        /// <param name="emptyFnGroupId">Function to use if input not found for this output</param>
        public MatrixOutputBankGroupAssigner(string ctrlGroupName, string fnGroupName, int? fnGroupIndex, FunctionGroupId emptyFnGroupId)
        {
            outputControlGroupIds = new List<ControlGroupId>();
            // Each id uses Generic regularity with the row as ordinal and index 0.
            for (int ordinal = 1; ordinal <= 16; ++ordinal)
            {
                ControlGroup gr = Singleton<GroupManager>.Instance.FindControlGroup(
                    new ControlGroupId(ctrlGroupName, AssignerRegularity.Generic, ordinal, 0));
                if (gr == null)
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Control group {0} {1} {2} not found",
                        ctrlGroupName, AssignerRegularity.Generic, ordinal);
                outputControlGroupIds.Add(gr.Id);
            }

            this.functionGroupName = fnGroupName;
            this.functionGroupIndex = fnGroupIndex;
            this.emptyFunctionGroupId = emptyFnGroupId;

            for (int i = 0; i < numMatrices; ++i)
            {
                int matrixNum = i + 1;
                // Looked up by name "Matrix1", "Matrix2" and so on, then logged if it is not a
                // MatrixLayer.
                matrixLayers[i] = Singleton<LayerManager>.Instance.GetLayer("Matrix" + matrixNum) as MatrixLayer;
                if (matrixLayers[i] == null)
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Matrix layer " + matrixNum + " not found.");
            }

            // Background thread, so it does not keep the process alive; it sleeps on updateEvent
            // until Assign signals it.
            Thread assignThread = new Thread(AssignThread)
            {
                                   IsBackground = true,
                                   Name = String.Format(ctrlGroupName + " Assign Thread")
                               };
            ThreadManager.Add(assignThread);
            assignThread.Start();

            AutoEventAssignerControl aeac = new AutoEventAssignerControl(ctrlGroupName + ".MatrixBankToScreenListener",
                AssignerRegularity.Button, 0, 0);
            aeac.DisplayChanged += OnMatrixBankToScreen;
            AssignerLib.Assigner.TheAssigner.AssignByName(aeac, "MatrixBankToScreen",
                AssignerRegularity.Toggled, 0, 0, AssignerFunctionLocation.ScreenA);

            // Selection events are subscribed only when no fixed index was given, since only then
            // does the selection affect the assignment.
            if (!functionGroupIndex.HasValue)
            {
                foreach (int matrixOutput in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Matrix))
                {
                    EventAssignerControl eac = new EventAssignerControl(ctrlGroupName + ".SelectedMatrixCrosspointCtrl",
                        AssignerRegularity.Matrix, matrixOutput, 0);
                    eac.DisplayChanged += OnSelectedCrosspoint;
                    AssignerLib.Assigner.TheAssigner.AssignByName(eac, "MatrixSelectedCrosspoint",
                        AssignerRegularity.Matrix, matrixOutput, 0, AssignerFunctionLocation.ScreenA);
                }
            }
        }

        #endregion

        #region Logic

        /// <summary>
        /// Ignores other argument types and logs matrix numbers outside 1..numMatrices. Otherwise
        /// it stores the shown matrix and first layer index and queues a regroup; the input offset
        /// in the event is not used here.
        /// </summary>
        private void OnMatrixBankToScreen(object sender, ValueEventArgs args)
        {
            MatrixBankValueEventArgs vargs = args as MatrixBankValueEventArgs;
            if (vargs == null)
                return;
            if (vargs.MatrixNum < 1 || vargs.MatrixNum > numMatrices)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received matrix num {0}", vargs.MatrixNum);
                return;
            }

            matrixNum = vargs.MatrixNum;
            startLayerIndex = vargs.StartLayerIndex;
            Assign();
        }

        /// <summary>
        /// Records the selected input for any matrix and always queues a regroup, even when the
        /// matrix changed is not the one on screen.
        /// </summary>
        private void OnSelectedCrosspoint(object sender, ValueEventArgs args)
        {
            MatrixCrosspointValueEventArgs vargs = args as MatrixCrosspointValueEventArgs;
            if (vargs == null)
                return;

            int num = vargs.MatrixNum;
            if (num < 1 || num > numMatrices)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received matrix num {0}", num);
                return;
            }

            int num2 = num - 1;
            // An Invalid output regularity clears the selection to null, and Assign then gives
            // every row the empty function group unless a fixed index is set.
            fnGroupIndexs[num2] = (vargs.OutputRegularity == AssignerRegularity.Invalid) ? null : new int?(vargs.InputNum);
            Assign();
        }

        /// <summary>
        /// Number of the matrix shown
        /// </summary>
        private int matrixNum = 1;

        private int startLayerIndex;

        /// <summary>
        /// Snapshot handed to the worker; as a struct, Copy fills the worker's local so later
        /// writes to pendingUpdate do not affect a pass in progress.
        /// </summary>
        protected struct UpdateInfo
        {
            public IAssignerLayer Layer;
            public int StartLayerIndex;
            public string FnGroupName;
            public int? FnGroupIndex;

            public void Copy(UpdateInfo info)
            {
                Layer = info.Layer;
                StartLayerIndex = info.StartLayerIndex;
                FnGroupName = info.FnGroupName;
                FnGroupIndex = info.FnGroupIndex;
            }
        }
        private UpdateInfo pendingUpdate;

        /// <summary>
        /// Selected input per matrix, indexed by matrix number minus one, starting with no
        /// selection.
        /// </summary>
        private readonly int?[] fnGroupIndexs = Enumerable.ToArray(Enumerable.Repeat<int?>(null, numMatrices));
        private readonly object updateLock = new object();
        /// <summary>
        /// Auto-reset, so several Assign calls before the worker wakes collapse into one pass over
        /// the latest snapshot.
        /// </summary>
        private readonly AutoResetEvent updateEvent = new AutoResetEvent(false);
        /// <summary>
        /// Snapshots the current state for the worker. matrixNum starts at 1 and is changed only
        /// after a range check, so the index is always valid.
        /// </summary>
        protected virtual void Assign()
        {
            lock (updateLock)
            {
                // Assign with null crosspoint functions if none selected
                int index = matrixNum - 1;
                pendingUpdate.Layer = matrixLayers[index];
                pendingUpdate.StartLayerIndex = startLayerIndex;
                pendingUpdate.FnGroupName = functionGroupName;
                // A fixed index wins; otherwise the shown matrix's selection is used. For example,
                // with no fixed index, matrixNum 2 and fnGroupIndexs[1] = 5, every active row uses
                // index 5.
                pendingUpdate.FnGroupIndex = functionGroupIndex ?? fnGroupIndexs[index];
            }
            updateEvent.Set();
        }

        /// <summary>
        /// Registers with ThreadManager, then for each signal copies the snapshot under the lock
        /// and reassigns every output control group in row order.
        /// </summary>
        private void AssignThread()
        {
            ThreadManager.Add((string)null);
            UpdateInfo fnGroupInfo = new UpdateInfo();
            while (updateEvent.WaitOne())
            {
                try
                {
                    lock (updateLock)
                    {
                        fnGroupInfo.Copy(pendingUpdate);
                    }
                    // Row r reads layer index StartLayerIndex + r - 1; for example,
                    // StartLayerIndex 4 covers indexes 4 to 19.
                    int startLayerIndex = fnGroupInfo.StartLayerIndex;
                    foreach (ControlGroupId outputControlGroupId in outputControlGroupIds)
                    {
                        AssignerRegularity regular;
                        int input;
                        if (fnGroupInfo.Layer != null
                            && fnGroupInfo.Layer.GetRegular(startLayerIndex, out input, out regular)
                            && regular != AssignerRegularity.Invalid
                            && fnGroupInfo.FnGroupIndex.HasValue)
                        {
                            // Keyed by the row's regular and regular number, with the chosen
                            // index, so each row follows the source currently on that layer row.
                            FunctionGroupId outputFnGroupId = new FunctionGroupId(fnGroupInfo.FnGroupName,
                                regular, input, fnGroupInfo.FnGroupIndex.Value);
                            Singleton<GroupManager>.Instance.Assign(outputControlGroupId, outputFnGroupId);
                        }
                        else
                            Singleton<GroupManager>.Instance.Assign(outputControlGroupId, emptyFunctionGroupId);

                        // Advanced for every row, including rows given the empty function group,
                        // so each row stays tied to its own layer index.
                        ++startLayerIndex;
                    }
                }
                catch (Exception e)
                {
                    // Only the message is logged; the loop keeps waiting for further signals.
                    s_trace.TraceEvent(TraceEventType.Error, 0, e.Message);
                }
            }
        }

        #endregion
    }
}
