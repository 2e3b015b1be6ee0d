/*
 * Maps a grid of control groups, sixteen rows by eight banks, onto the inputs of the matrix
 * currently shown on screen, without tracking any selection. A MatrixBankToScreen event stores the
 * shown matrix, the first input and the first layer index. It then puts a snapshot in
 * pendingUpdate under updateLock and signals updateEvent. A background thread copies that snapshot
 * and reassigns every cell, clearing cells that have no input or no usable row.
 */
#region namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GraphicsAssignerLib
{
    public class MatrixCrosspointInputBankGroupAssigner
    {
        #region Global Variables

        // ReSharper disable once InconsistentNaming
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MatrixCrosspointInputBankGroupAssigner");

        /// <summary>
        /// Indexed by row (ordinal 1..16 at index 0..15), each list holding the ids of the bank
        /// 1..MATRIX_INPUT_BANK_SIZE control groups that were found; missing groups are logged and
        /// not added.
        /// </summary>
        private readonly List<List<ControlGroupId>> inputControlGroupIds;
        private readonly string functionGroupName;

        private readonly MatrixLayer[] matrixLayers = new MatrixLayer[numMatrices];

        /// <summary>
        /// Span of matrix regulars, inclusive; static, so it is set before the instance array above
        /// is sized.
        /// </summary>
        private static readonly int numMatrices = AssignerRegularityHelper.Max(AssignerRegularity.Matrix)
            - AssignerRegularityHelper.Min(AssignerRegularity.Matrix) + 1;

        #endregion

        /// <summary>
        /// Number of consecutive inputs, and therefore columns, covered by one row.
        /// </summary>
        public const int MATRIX_INPUT_BANK_SIZE = 8;
        private const int FirstMatrixOutput = 1;
        private const int LastMatrixOutput = 16;

        #region Constructor

        public MatrixCrosspointInputBankGroupAssigner(string ctrlGroupName, string fnGroupName)
        {
            inputControlGroupIds = new List<List<ControlGroupId>>();
            for (int ordinal = 1; ordinal <= 16; ++ordinal)
            {
                List<ControlGroupId> allInputIds = new List<ControlGroupId>();
                for (int bank = 1; bank <= MATRIX_INPUT_BANK_SIZE; ++bank)
                {
                    ControlGroup gr = Singleton<GroupManager>.Instance.FindControlGroup(
                        new ControlGroupId(ctrlGroupName, AssignerRegularity.Generic, ordinal, bank));
                    if (gr != null)
                        allInputIds.Add(gr.Id);
                    else
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Control group {0} {1} {2} {3} not found",
                            ctrlGroupName, AssignerRegularity.Generic, ordinal, bank);
                }
                inputControlGroupIds.Add(allInputIds);
            }

            functionGroupName = fnGroupName;
            for (int i = 0; i < numMatrices; ++i)
            {
                int matrixNum = i + 1;
                // Looked up by name "Matrix1", "Matrix2" and so on; a missing layer, or one that
                // is not a MatrixLayer, stays null and is logged.
                matrixLayers[i] = Singleton<LayerManager>.Instance.GetLayer("Matrix" + matrixNum) as MatrixLayer;
                if (matrixLayers[i] == null)
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Matrix layer " + matrixNum + " not found.");
            }

            // Background thread, so it does not keep the process alive; it sleeps on updateEvent
            // until QueueUpdate signals it.
            Thread assignThread = new Thread(AssignThread)
            {
                                   IsBackground = true,
                                   Name = String.Format(ctrlGroupName + " Assign Thread")
                               };
            ThreadManager.Add(assignThread);
            assignThread.Start();

            // The only event source for this class: one listener for the shared MatrixBankToScreen
            // function at ScreenA.
            AutoEventAssignerControl aeac = new AutoEventAssignerControl(ctrlGroupName + ".MatrixBankToScreenListener",
                AssignerRegularity.Button, 0, 0);
            aeac.DisplayChanged += OnMatrixBankToScreen;
            AssignerLib.Assigner.TheAssigner.AssignByName(aeac, "MatrixBankToScreen",
                AssignerRegularity.Toggled, 0, 0, AssignerFunctionLocation.ScreenA);
        }

        #endregion

        #region Logic

        /// <summary>
        /// Ignores other argument types and logs matrix numbers outside 1..numMatrices without
        /// changing state; otherwise it stores the new window and queues a regroup.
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
            startInputNum = vargs.StartInputNum;
            startLayerIndex = vargs.StartLayerIndex;

            QueueUpdate();
        }

        /// <summary>
        /// Snapshot passed to the worker; as a struct, Copy fills the worker's local so later
        /// writes to pendingUpdate do not affect a pass in progress.
        /// </summary>
        private struct UpdateInfo
        {
            public MatrixLayer Layer;
            public int StartLayerIndex;
            public int StartInputNum;

            public void Copy(UpdateInfo info)
            {
                Layer = info.Layer;
                StartLayerIndex = info.StartLayerIndex;
                StartInputNum = info.StartInputNum;
            }
        }

        private int matrixNum;
        private int startInputNum;
        private int startLayerIndex;

        /// <summary>
        /// Guards pendingUpdate between the handler and the worker.
        /// </summary>
        private readonly object updateLock = new object();
        private UpdateInfo pendingUpdate;
        /// <summary>
        /// Auto-reset, so updates queued before the worker wakes collapse into one pass over the
        /// latest snapshot.
        /// </summary>
        private readonly AutoResetEvent updateEvent = new AutoResetEvent(false);

        /// <summary>
        /// matrixNum is valid here because the only caller stores it after the range check.
        /// </summary>
        private void QueueUpdate()
        {
            lock (updateLock)
            {
                pendingUpdate.Layer = matrixLayers[matrixNum - 1];
                pendingUpdate.StartLayerIndex = startLayerIndex;
                pendingUpdate.StartInputNum = startInputNum;
            }
            updateEvent.Set();
        }

        /// <summary>
        /// Registers with ThreadManager, then for each signal copies the snapshot under the lock
        /// and reassigns all sixteen rows.
        /// </summary>
        private void AssignThread()
        {
            ThreadManager.Add((string)null);
            UpdateInfo message = new UpdateInfo();
            while (updateEvent.WaitOne())
            {
                try
                {
                    lock (updateLock)
                    {
                        message.Copy(pendingUpdate);
                    }
                    // Without a layer nothing is reassigned, and the loop waits for the next
                    // signal.
                    if (message.Layer == null)
                        continue;
                    // Local matrixNum shadows the field and is taken from the layer, so the ids
                    // name the layer's own matrix rather than a value the handler may have changed
                    // since.
                    int matrixNum = message.Layer.MatrixNum;
                    // Row r reads layer index StartLayerIndex + r - 1; for example,
                    // StartLayerIndex 5 covers indexes 5 to 20.
                    int layerIndex = message.StartLayerIndex;
                    for (int matrixIndex = 1; matrixIndex <= 16; ++matrixIndex)
                    {
                        int index = matrixIndex - 1;
                        List<ControlGroupId> inputIds = inputControlGroupIds[index];
                        AssignerRegularity regular;
                        int input;
                        if (message.Layer.GetRegular(layerIndex, out input, out regular)
                            && regular != AssignerRegularity.Invalid)
                        {
                            for (int bank = 0; bank < MATRIX_INPUT_BANK_SIZE; ++bank)
                            {
                                ControlGroupId controlGroupId = inputIds[bank];
                                // Bank b (0-based) maps to input StartInputNum + b, so
                                // StartInputNum 9 covers 9 to 16; inputs past NumInputs are left
                                // with no functions.
                                int inputNum = message.StartInputNum + bank;
                                if (inputNum <= message.Layer.NumInputs)
                                {
                                    // The id depends only on the matrix and the input, so every
                                    // active row gets the same function group for a given column;
                                    // the row's regular only decides whether the row is active.
                                    FunctionGroupId functionGroupId = new FunctionGroupId(functionGroupName,
                                        AssignerRegularity.Matrix, matrixNum, inputNum);
                                    Singleton<GroupManager>.Instance.Assign(controlGroupId, functionGroupId);
                                }
                                else
                                    Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroupId);
                            }
                        }
                        else
                        {
                            // Rows that resolve to no valid regular have all their banks cleared.
                            for (int i = 0; i < MATRIX_INPUT_BANK_SIZE; ++i)
                            {
                                ControlGroupId controlGroupId = inputIds[i];
                                Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroupId);
                            }
                        }
                        ++layerIndex;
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
