/*
 * Drives a square matrix of reference/measurement leg selectors from three event assigner
 * controls: one delivers the list of leg labels, and the other two deliver the chosen reference
 * and measurement leg indices. A new label list rebuilds the rows on the UI dispatcher, and a
 * change to either index refreshes which cell is lit. Clicks on cells travel up through the row to
 * SelectInMatrix, which only sends the indices out through the controls. Local state follows when
 * the controls report the values back through DisplayChanged. LoadInScope must have run before any
 * selection is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AttachedCommandBehavior;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.TransferFunctionAnalyser
{
    public class TfAnalyserSourcePairMatrixViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Null until the first label list arrives, and while it is null no rows are built.
        /// </summary>
        private List<string> legLabels;
        private readonly ObservableCollection<TfAnalyserSourcePairRowViewModel> rows = new ObservableCollection<TfAnalyserSourcePairRowViewModel>();
        /// <summary>
        /// Both indices start at 0 and change only through the DisplayChanged handlers.
        /// </summary>
        private int referenceLegIndex;
        private int measurementLegIndex;
        private bool showMatrix;
        private ICommand toggleShowMatrixCmd;
        private EventAssignerControl referenceLegIndexCtrl;
        private EventAssignerControl measurementLegIndexCtrl;
        private EventAssignerControl legLabelsCtrl;

        public TfAnalyserSourcePairMatrixViewModel()
        {
            Rows = new ReadOnlyObservableCollection<TfAnalyserSourcePairRowViewModel>(rows);
            CreateToggleShowMatrixCmd();
            CreateMatrix();
        }

        public ReadOnlyObservableCollection<TfAnalyserSourcePairRowViewModel> Rows { get; }

        public List<string> LegLabels
        {
            get => legLabels;
            set
            {
                // Compared by reference: a different list with equal contents still rebuilds the
                // rows, while edits made in place to the current list do not.
                if (!ReferenceEquals(legLabels, value))
                {
                    legLabels = value;
                    OnPropertyChanged(nameof(LegLabels));
                    CreateMatrix();
                }
            }
        }
        
        public bool ShowMatrix
        {
            get => showMatrix;
            set
            {
                if (showMatrix != value)
                {
                    showMatrix = value;
                    OnPropertyChanged(nameof(ShowMatrix));
                }
            }
        }

        public ICommand ToggleShowMatrixCmd
        {
            get => toggleShowMatrixCmd;
            private set => toggleShowMatrixCmd = value;
        }

        private void CreateToggleShowMatrixCmd()
        {
            ToggleShowMatrixCmd = new SimpleCommand
            {
                ExecuteDelegate = ToggleShowMatrix,
            };
        }
        
        private void CreateMatrix()
        {
            // Rebuilding is queued at Render priority rather than run inline, so it happens on the
            // UI thread after the current call returns; the call queued by the constructor builds
            // nothing unless LegLabels has been set before it runs.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(CreateMatrixInternal));
        }

        private void UpdateMatrixSelections()
        {
            // Only the row for the reference leg receives the measurement index, and every other
            // row gets null, which clears all of its cells; for example, reference 2 and
            // measurement 0 lights cell 0 of row 2 and nothing else.
            foreach (var row in rows)
            {
                row.RefreshSelectionStates(
                    row.Index == referenceLegIndex
                        ? measurementLegIndex
                        : (int?)null);
            }
        }

        public void SelectInMatrix(int referenceLegIndex, int measurementLegIndex)
        {
            // The fields are not changed here; they update when each control raises DisplayChanged
            // with the new value, and both controls are created in LoadInScope, which must have
            // been called first.
            referenceLegIndexCtrl.Send(new RealValueEventArgs(referenceLegIndex));
            measurementLegIndexCtrl.Send(new RealValueEventArgs(measurementLegIndex));
        }

        private void OnMeasurementLedgerChanged(object sender, ValueEventArgs value)
        {
            // Events that carry any other argument type are ignored.
            if (!(value is StringListValueEventArgs eventArgs))
                return;
            
            LegLabels = eventArgs.StringListValue;
        }

        private void OnReferenceLegIndexChanged(object sender, ValueEventArgs value)
        {
            // A repeated value is dropped so the cells are not refreshed for no change.
            if (!(value is RealValueEventArgs eventArgs) || referenceLegIndex == eventArgs.RealValueAsInt)
                return;

            referenceLegIndex = eventArgs.RealValueAsInt;
            UpdateMatrixSelections();
        }

        private void OnMeasurementLegIndexChanged(object sender, ValueEventArgs value)
        {
            if (!(value is RealValueEventArgs eventArgs) || measurementLegIndex == eventArgs.RealValueAsInt)
                return;

            measurementLegIndex = eventArgs.RealValueAsInt;
            UpdateMatrixSelections();
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // All three control names are built from this extended prefix plus the suffixes
            // LegLabels, RefSource and MeasSource.
            var scope = assignerScope.Extend("InputSelect.");

            // Each control is created and subscribed only on the first call; later calls keep the
            // controls and names from that first scope, so no handler is attached twice.
            if (legLabelsCtrl == null)
            {
                legLabelsCtrl = new EventAssignerControl(scope.NamePrefix + nameof(LegLabels),
                    scope.Regularity,
                    scope.Regular,
                    scope.Index);
                legLabelsCtrl.DisplayChanged += OnMeasurementLedgerChanged;
            }

            if (referenceLegIndexCtrl == null)
            {
                referenceLegIndexCtrl = new EventAssignerControl(scope.NamePrefix + "RefSource",
                    scope.Regularity,
                    scope.Regular,
                    scope.Index);
                referenceLegIndexCtrl.DisplayChanged += OnReferenceLegIndexChanged;
            }

            if (measurementLegIndexCtrl == null)
            {
                measurementLegIndexCtrl = new EventAssignerControl(scope.NamePrefix + "MeasSource",
                    scope.Regularity,
                    scope.Regular,
                    scope.Index);
                measurementLegIndexCtrl.DisplayChanged += OnMeasurementLegIndexChanged;
            }
        }

        private void ToggleShowMatrix(object obj)
        {
            ShowMatrix = !ShowMatrix;
        }

        private void CreateMatrixInternal()
        {
            if (legLabels == null)
                return;
            // Rows are replaced wholesale, and both the row count and each row's cell count equal
            // the label count, so three labels give a 3 by 3 grid.
            rows.Clear();
            var numLegs = legLabels.Count;
            for (var i = 0; i < numLegs; i++)
            {
                rows.Add(new TfAnalyserSourcePairRowViewModel(i, this, numLegs));
            }
            // New rows start with no cell selected, so the current indices are applied again
            // straight away.
            UpdateMatrixSelections();
        }
    }
}
