/*
 * Holds the setup of four matrices, labelled A to D, each allowed up to 32 inputs, and keeps a
 * running total of outputs in use across all four. A matrix's output change arrives as a request,
 * which this class grants in full or in part against the slave budget of a shared output path
 * collection; it then moves that collection's engaged-slave count by the amount granted. A change
 * in the backing data overwrites every input and output and recomputes the total. The usage
 * percentage and the limit flag compare that total with the DSP-enabled output limit, and
 * LoadInScope binds that limit control and the in-use limit control to the assigner scope.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.DisplayUtils.ConsoleConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class MatricesViewModel : ContainerViewModel, ILoadsInAssignerScope, IInterCancellingSelectedPathCollection
    {
        private const int MaxInputsPerMatrix = 32;

        /// <summary>
        /// The order matters: UpdateFromBackingData reads the backing values in this label order,
        /// two per matrix.
        /// </summary>
        private readonly string[] matrixIdLabels = { "A", "B", "C", "D" };

        private readonly PathCollectionSelectorViewModel pathCollectionSelector;
        private PathCollectionViewModel matrixOutputPathCollectionViewModel;
        private double outputsUsagePercentageValue;
        private int maxInUseMatrixOutputs;
        private readonly IntAssignerControlViewModel maxInUseMatrixOutputsControl;
        private int inUseMatrixOutputs;
        private bool isCollectionSelected;
        private bool hasPathsToEdit;
        private bool movingInProgress;
        private bool copyingInProgress;
        private bool canCopy;

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("MatricesViewModel");

        public MatricesViewModel(PathCollectionSelectorViewModel pathCollectionSelectorViewModel, BackingDataMatricesViewModel backingDataMatricesViewModel,
            ConsoleConfigurationViewModel consoleConfigVm)
        {

            Matrices = new ObservableCollection<MatrixSetupViewModel>();
            this.pathCollectionSelector = pathCollectionSelectorViewModel;
            
            foreach (string idLabel in matrixIdLabels)
            {
                // A matrix does not store its own output edits; they come back through
                // Matrix_RequestSetOutputs.
                var viewModel = new MatrixSetupViewModel(idLabel, MaxInputsPerMatrix, consoleConfigVm);
                viewModel.RequestSetOutputs += Matrix_RequestSetOutputs;
                Matrices.Add(viewModel);
            }

            maxInUseMatrixOutputsControl = new IntAssignerControlViewModel();
            maxInUseMatrixOutputsControl.IntValueChanged += MaxInUseControl_IntValueChanged;
            // Starts at a regularity maximum until the in-use control reports a value through
            // MaxInUseControl_IntValueChanged.
            MaxInUseMatrixOutputs = AssignerRegularityHelper.Max(AssignerRegularity.MATRIX_INUSE_OUTPUTS);

            backingDataMatricesViewModel.MatricesChanged += BackingData_MatricesChanged;

            // Only this control is added as a child; the in-use limit control is kept in a field
            // instead.
            AddChildren(MaxDspEnabledMatrixOutputs = new IntAssignerControlViewModel());
            MaxDspEnabledMatrixOutputs.IntValueChanged += MaxDspEnabledMatrixOutputs_IntValueChanged;
        }

        public ObservableCollection<MatrixSetupViewModel> Matrices { get; private set; }

        public PathCollectionViewModel MatrixOutputPathCollectionViewModel
        {
            get { return matrixOutputPathCollectionViewModel; }
            private set
            {
                matrixOutputPathCollectionViewModel = value;
                OnPropertyChanged("MatrixOutputPathCollectionViewModel");
            }
        }

        public double OutputsUsagePercentageValue
        {
            get { return outputsUsagePercentageValue; }
            set
            {
                outputsUsagePercentageValue = value;
                OnPropertyChanged("OutputsUsagePercentageValue");
            }
        }

        /// <summary>
        /// Computes the share of the DSP-enabled limit in use; 6 outputs against a limit of 24 give
        /// 25. A limit of 0 or less shows 100 instead of dividing by zero. The limit flag is
        /// notified here because it depends on both values.
        /// </summary>
        private void UpdateOutputsUsagePercentage()
        {
            if (MaxDspEnabledMatrixOutputs.IntValue > 0)
            {
                OutputsUsagePercentageValue = ((double) inUseMatrixOutputs/(double) MaxDspEnabledMatrixOutputs.IntValue) * 100;
            }
            else
            {
                OutputsUsagePercentageValue = 100;
            }
            OnPropertyChanged("InUseMatrixOutputsMatchOrExeedLimit");
        }

        public IntAssignerControlViewModel MaxDspEnabledMatrixOutputs { get; private set; }
        public int MaxInUseMatrixOutputs
        {
            get { return maxInUseMatrixOutputs; }
            set
            {
                maxInUseMatrixOutputs = value;
                OnPropertyChanged("MaxInUseMatrixOutputs");
            }
        }
        public int InUseMatrixOutputs
        {
            get { return inUseMatrixOutputs; }
            private set
            {
                // Only a real change recomputes the percentage and notifies; a negative value is
                // logged as an error and clamped to 0.
                if (inUseMatrixOutputs != value)
                {
                    if (value < 0)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            $"InUseMatrixOutputs_set was provided with negative value {value}");
                        value = 0;
                    }
                    inUseMatrixOutputs = value;
                    UpdateOutputsUsagePercentage();
                    OnPropertyChanged("InUseMatrixOutputs");
                }
            }
        }

        /// <summary>
        /// Is true once the total reaches the DSP-enabled limit; since the total is never negative,
        /// a limit of 0 always gives true.
        /// </summary>
        public bool InUseMatrixOutputsMatchOrExeedLimit
        {
            get { return InUseMatrixOutputs >= MaxDspEnabledMatrixOutputs.IntValue; }
        }

        internal void SetMatrixOutputPathCollection(PathCollectionViewModel pathCollection)
        {
            MatrixOutputPathCollectionViewModel = pathCollection;
        }

        public void SetAsCurrentSelectedPathCollection()
        {
            pathCollectionSelector.SetCurrentSelectedPathCollection(this);
        }

        internal void UpdateFromBackingData(BackingDataMatricesViewModel backingData)
        {
            // Resets the total before summing; each += below goes through the setter, so the
            // percentage and notifications can update once per matrix.
            InUseMatrixOutputs = 0;

            int storedValuesIndex = 0;
            int outputs;

            // Reads the backing values as a flat list two at a time, inputs then outputs, for A,
            // B, C and D in turn, so eight entries in all; outputs of 2, 0, 4 and 1 give a total
            // of 7. These Update calls skip the matrix setters, so nothing is marked pending and
            // no slave budget is checked.
            foreach (var matrix in matrixIdLabels.Select(id => GetMatrix(id)))
            {
                matrix.UpdateInputs(backingData.Matrices[storedValuesIndex++].StoredValue);

                outputs = backingData.Matrices[storedValuesIndex++].StoredValue;
                matrix.UpdateOutputs(outputs);
                InUseMatrixOutputs += outputs;
            }
        }

        private void MaxInUseControl_IntValueChanged(object sender, EventArgs e)
        {
            MaxInUseMatrixOutputs = maxInUseMatrixOutputsControl.IntValue;
        }

        private void MaxDspEnabledMatrixOutputs_IntValueChanged(object sender, EventArgs e)
        {
            UpdateOutputsUsagePercentage();
        }

        private void Matrix_RequestSetOutputs(object sender, EventArgs e)
        {
            var matrixVm = sender as MatrixSetupViewModel;

            if (matrixVm == null)
            {
                return;
            }

            var intEventArgs = e as IntValueEventArgs;

            if (intEventArgs == null)
            {
                return;
            }

            int newOutputs = intEventArgs.IntValue;

            PathCollectionViewModel pathCollection = MatrixOutputPathCollectionViewModel;
            if (pathCollection == null)
            {
                // With no output collection stored, the request is dropped and the matrix keeps
                // its current outputs.
                PriroraAssert.Assert(false, "MatricesViewModel.Matrix_RequestSetOutputs: no MatrixOutputPathCollectionViewModel is stored");
                return;
            }

            int outputsAdditionalRequested = newOutputs - matrixVm.Outputs;
            int origInUseMatrixOutputs = InUseMatrixOutputs;

            // The ceiling is the collection's free slaves plus those these matrices already hold.
            // With MaximumPathSlavesAllowed 16, 10 slaves engaged and 4 in use here, it is 16 + 4
            // - 10 = 10, before the in-use cap below.
            int maxInUseSlavesPossible = pathCollection.PathsType.MaximumPathSlavesAllowed + InUseMatrixOutputs - pathCollection.NumOfEngagedDspSlaves;
            if (maxInUseSlavesPossible > pathCollection.PathsType.MaximumInUsePathSlavesAllowed)
            {
                // once we hit the max use limit, we have to stop adding until some are removed.
                maxInUseSlavesPossible = pathCollection.PathsType.MaximumInUsePathSlavesAllowed;
            }

            // Continuing the example, a matrix at 2 outputs that asks for 9 adds 7; since 4 + 7
            // exceeds 10, only 10 - 4 = 6 are granted and the matrix is set to 8. A reduction
            // gives a negative addition and is applied in full by the else branch.
            if (InUseMatrixOutputs + outputsAdditionalRequested > maxInUseSlavesPossible)
            {
                int allowableAdditionalOutputs = maxInUseSlavesPossible - InUseMatrixOutputs;
                matrixVm.UpdateOutputs(matrixVm.Outputs + allowableAdditionalOutputs);
                InUseMatrixOutputs += allowableAdditionalOutputs;
            }
            else
            {
                matrixVm.UpdateOutputs(newOutputs);
                InUseMatrixOutputs += outputsAdditionalRequested;
            }

            // Adds only the amount actually granted, 6 in the example, to the collection's engaged
            // count, which then reaches 16; a reduction lowers the count.
            int outputsAdded = InUseMatrixOutputs - origInUseMatrixOutputs;
            pathCollection.NumOfEngagedDspSlaves += outputsAdded;
        }

        private void BackingData_MatricesChanged(object sender, EventArgs e)
        {
            var matricesVm = sender as BackingDataMatricesViewModel;

            if (matricesVm == null)
            {
                return;
            }

            UpdateFromBackingData(matricesVm);
        }

        #region IInterCancellingSelectedPathCollection Members

        /// <summary>
        /// Only this member raises a change notification; the flags below just store their values.
        /// </summary>
        public bool IsCollectionSelected
        {
            get { return isCollectionSelected; }
            set
            {
                isCollectionSelected = value;
                OnPropertyChanged("IsCollectionSelected");
            }
        }

        public bool HasPathsToEdit
        {
            get { return hasPathsToEdit; }
            set { hasPathsToEdit = value; }
        }

        public bool MovingInProgress
        {
            get { return movingInProgress; }
            set { movingInProgress = value; }
        }

        public bool CopyingInProgress
        {
            get { return copyingInProgress; }
            set { copyingInProgress = value; }
        }

        public bool CanCopy
        {
            get { return canCopy; }
            set { canCopy = value; }
        }

        #endregion


        public void LoadInScope(AssignerScope assignerScope)
        {
            MaxDspEnabledMatrixOutputs.BuildAssignerControl(assignerScope, "Matrix.MaxDspSlaves");
            maxInUseMatrixOutputsControl.BuildAssignerControl(assignerScope, "Matrix.MaxInUseSlaves");
        }

        /// <summary>
        /// First throws if no matrix has the label; the labels passed in come from matrixIdLabels,
        /// the same array the constructor used to build Matrices.
        /// </summary>
        private MatrixSetupViewModel GetMatrix(string idLabel)
        {
            return Matrices.First(matrix => matrix.IdLabel == idLabel);
        }
    }
}
