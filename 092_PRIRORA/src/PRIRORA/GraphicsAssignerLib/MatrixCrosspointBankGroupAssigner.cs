/*
 * Maps a grid of control groups, sixteen rows by eight banks, onto the crosspoints of the matrix
 * currently shown on screen, and tracks the selected crosspoint of each matrix. A
 * MatrixBankToScreen event sets the shown matrix, the first input and the first layer index. It
 * then stores a snapshot in pendingUpdate under updateLock and signals updateEvent, and a
 * background thread reassigns every grid cell from that snapshot. Per-output
 * MatrixSelectedCrosspoint events record each matrix's selection, which is turned into a row and
 * column of the visible window for the selection block. Presses on that block are turned back into
 * crosspoint events and sent on the shown matrix's control.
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
    public class MatrixCrosspointBankGroupAssigner
    {
        #region Global Variables

        // ReSharper disable once InconsistentNaming
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MatrixCrosspointBankGroupAssigner");

        /// <summary>
        /// Indexed by row (ordinal 1..16 at index 0..15), each list holding the ids of the bank
        /// 1..8 control groups that were found; a group that is not found is logged and not added.
        /// </summary>
        private readonly List<List<ControlGroupId>> inputControlGroupIds;
        private readonly string functionGroupName;
        private readonly MatrixLayer[] matrixLayers = new MatrixLayer[numMatrices];
        /// <summary>
        /// Selected crosspoint per matrix, indexed by matrix number minus one and written only by
        /// OnSelectedCrosspoint: the output regularity here, its regular number and input number in
        /// the next two arrays.
        /// </summary>
        private readonly AssignerRegularity[] fnGroupRegulars = new AssignerRegularity[numMatrices];
        private readonly int[] fnGroupInts = new int[numMatrices];
        private readonly int[] fnGroupIndexs = new int[numMatrices];
        /// <summary>
        /// One control per matrix output, kept so a selector press can be sent on the shown
        /// matrix's control.
        /// </summary>
        private readonly EventAssignerControl[] selectedCrosspointControls = new EventAssignerControl[numMatrices];

        /// <summary>
        /// Span of matrix regulars, inclusive of both ends. Static fields are initialised before
        /// any instance, so the arrays above are sized correctly even though this is declared after
        /// them.
        /// </summary>
        private static readonly int numMatrices = AssignerRegularityHelper.Max(AssignerRegularity.Matrix)
            - AssignerRegularityHelper.Min(AssignerRegularity.Matrix) + 1;
        /// <summary>
        /// Function group given to any cell whose input lies past the layer's last input, or whose
        /// row has no usable regular.
        /// </summary>
        private static readonly FunctionGroupId inactiveCrosspointFunctions
            = new FunctionGroupId("InactiveCrosspointFunctions", AssignerRegularity.Toggled, 0, 0);

        #endregion

        private const int FirstMatrixOutput = 1;
        private const int LastMatrixOutput = 16;

        #region Constructor

        public MatrixCrosspointBankGroupAssigner(string ctrlGroupName, string fnGroupName)
        {
            inputControlGroupIds = new List<List<ControlGroupId>>();
            // Each id uses Generic regularity with the row as ordinal and the bank as index.
            for (int ordinal = 1; ordinal <= 16; ++ordinal)
            {
                List<ControlGroupId> allInputIds = new List<ControlGroupId>();
                for (int bank = 1; bank <= 8; ++bank)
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
                // Layers are looked up by name "Matrix1", "Matrix2" and so on; a missing layer, or
                // one that is not a MatrixLayer, stays null and is logged.
                matrixLayers[i] = Singleton<LayerManager>.Instance.GetLayer("Matrix" + matrixNum) as MatrixLayer;
                if (matrixLayers[i] == null)
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Matrix layer " + matrixNum + " not found.");
            }

            // UpdateSelectedCrosspoint writes its result to this block, so it must exist before
            // the event handlers below are hooked up.
            selectionBlock = new MatrixCrosspointSelectionBlock(this);
            // Background thread, so it does not keep the process alive; it sleeps on updateEvent
            // until QueueUpdate signals it.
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

            // Output numbers start at the Min regular, so each control is stored at output minus
            // Min, which matches the matrix-number-minus-one indexing used by the handlers.
            for (int matrixOutput = AssignerRegularityHelper.Min(AssignerRegularity.Matrix);
                matrixOutput <= AssignerRegularityHelper.Max(AssignerRegularity.Matrix);
                    ++matrixOutput)
            {
                int index = matrixOutput - AssignerRegularityHelper.Min(AssignerRegularity.Matrix);
                selectedCrosspointControls[index] = new EventAssignerControl(ctrlGroupName + ".SelectedMatrixCrosspointCtrl",
                    AssignerRegularity.Matrix, matrixOutput, 0);
                selectedCrosspointControls[index].DisplayChanged += OnSelectedCrosspoint;
                AssignerLib.Assigner.TheAssigner.AssignByName(selectedCrosspointControls[index], "MatrixSelectedCrosspoint",
                    AssignerRegularity.Matrix, matrixOutput, 0, AssignerFunctionLocation.ScreenA);
            }
        }

        #endregion

        #region Logic

        /// <summary>
        /// Ignores other argument types and logs matrix numbers outside 1..numMatrices without
        /// changing state. Otherwise it stores the window position, queues a full regroup and
        /// refreshes the selection highlight for the newly shown matrix.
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

            // Read by UpdateSelectedCrosspoint and ProcessPressFromCrosspointSelector on this
            // thread; the worker sees them only through the snapshot taken in QueueUpdate.
            matrixNum = vargs.MatrixNum;
            startInputNum = vargs.StartInputNum;
            startLayerIndex = vargs.StartLayerIndex;

            QueueUpdate();
            UpdateSelectedCrosspoint();
        }

        /// <summary>
        /// Stores the selection of any matrix, but redraws the highlight only when that matrix is
        /// the one on screen.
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
            fnGroupRegulars[num2] = vargs.OutputRegularity;
            fnGroupInts[num2] = vargs.OutputRegular;
            fnGroupIndexs[num2] = vargs.InputNum;
            if (matrixNum == num)
                UpdateSelectedCrosspoint();
        }

        /// <summary>
        /// Converts the shown matrix's selection into 1-based offsets within the window. For
        /// example, a regular at layer index 12 with startLayerIndex 10 gives row 3, and input 21
        /// with startInputNum 17 gives column 5. Row is -1 when the regular is not in the layer.
        /// Neither value is clamped to the window.
        /// </summary>
        private void UpdateSelectedCrosspoint()
        {
            int index = matrixNum - 1;
            int idx = matrixLayers[index].IndexOfRegular(0, fnGroupInts[index], fnGroupRegulars[index]);
            int row = (idx == -1) ? -1 : (idx - startLayerIndex + 1);
            int col = fnGroupIndexs[index] - startInputNum + 1;
            selectionBlock.SetSelectedCrosspointOnGui(row, col);
        }

        /// <summary>
        /// Inverse of UpdateSelectedCrosspoint: selectorRegular 3 with startLayerIndex 10 reads
        /// layer index 12, and selectorIndex 5 with startInputNum 17 selects input 21. An event is
        /// sent only when that input is within NumInputs and the layer index resolves to a regular
        /// other than Invalid; otherwise the press is ignored.
        /// </summary>
        public void ProcessPressFromCrosspointSelector(int selectorRegular, int selectorIndex)
        {
            int index = matrixNum - 1;
            AssignerRegularity regular;
            int input;
            if (startInputNum + selectorIndex - 1 <= matrixLayers[index].NumInputs
                && matrixLayers[index].GetRegular(startLayerIndex + selectorRegular - 1, out input, out regular)
                && regular != AssignerRegularity.Invalid)
            {
                MatrixCrosspointValueEventArgs args = new MatrixCrosspointValueEventArgs(
                    matrixNum, startInputNum + selectorIndex - 1, regular, input);
                selectedCrosspointControls[index].Send(args);
            }
        }

        /// <summary>
        /// Snapshot handed from the event handlers to the worker; being a struct, Copy fills the
        /// worker's own local, so later writes to pendingUpdate do not disturb a pass in progress.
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

        private int startLayerIndex;
        private int startInputNum;
        private int matrixNum;

        /// <summary>
        /// Guards pendingUpdate, which the handlers write and the worker reads.
        /// </summary>
        private readonly object updateLock = new object();
        private UpdateInfo pendingUpdate;
        /// <summary>
        /// Auto-reset, so several updates queued before the worker wakes collapse into a single
        /// pass over the latest snapshot.
        /// </summary>
        private readonly AutoResetEvent updateEvent = new AutoResetEvent(false);
        private readonly MatrixCrosspointSelectionBlock selectionBlock;

        /// <summary>
        /// matrixNum is in range here because the only caller stores it after checking it.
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
        /// Registers itself with ThreadManager, then loops forever: it waits for a signal, copies
        /// the snapshot and reassigns all sixteen rows.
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
                    // Row r reads layer index StartLayerIndex + r - 1; for example,
                    // StartLayerIndex 10 covers indexes 10 to 25.
                    int layerIndex = message.StartLayerIndex;
                    for (int matrixIndex = 1; matrixIndex <= 16; ++matrixIndex)
                    {
                        int index = matrixIndex - 1;
                        List<ControlGroupId> inputIds = inputControlGroupIds[index];
                        AssignerRegularity regular;
                        int input;
                        if (message.Layer != null
                            && message.Layer.GetRegular(layerIndex, out input, out regular)
                            && regular != AssignerRegularity.Invalid)
                        {
                            for (int bank = 0; bank < 8; ++bank)
                            {
                                ControlGroupId controlGroupId = inputIds[bank];
                                // Bank b (0-based) maps to input StartInputNum + b, so
                                // StartInputNum 17 covers inputs 17 to 24; inputs past NumInputs
                                // get the inactive function group.
                                int inputNum = message.StartInputNum + bank;
                                if (inputNum <= message.Layer.NumInputs)
                                {
                                    // The function group is keyed by the row's regular and regular
                                    // number, with the input number as index.
                                    FunctionGroupId functionGroupId = new FunctionGroupId(functionGroupName, regular, input,
                                        inputNum);
                                    Singleton<GroupManager>.Instance.Assign(controlGroupId, functionGroupId);
                                }
                                else
                                    Singleton<GroupManager>.Instance.Assign(controlGroupId, inactiveCrosspointFunctions);
                            }
                        }
                        else
                        {
                            // With no layer, or a row that resolves to no valid regular, all eight
                            // banks in the row are made inactive.
                            for (int i = 0; i < 8; ++i)
                            {
                                ControlGroupId controlGroupId = inputIds[i];
                                Singleton<GroupManager>.Instance.Assign(controlGroupId, inactiveCrosspointFunctions);
                            }
                        }
                        ++layerIndex;
                    }
                }
                catch (Exception e)
                {
                    // Only the message is logged; the loop carries on and waits for the next
                    // signal.
                    s_trace.TraceEvent(TraceEventType.Error, 0, e.Message);
                }
            }
        }

        #endregion
    }
}
