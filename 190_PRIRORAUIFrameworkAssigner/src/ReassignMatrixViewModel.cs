/*
 * Builds a grid of row view models with numbered column headers, and labels each row from a
 * leg-label string list supplied by an assigner control. Labels refresh whenever that list changes
 * or its output validity changes. LoadInScope binds the label control first and then gives each
 * row its own child scope carrying the row's index.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using NetworkTypes;

    public class ReassignMatrixViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Shared fallback list, only read here, used when no valid labels are available.
        /// </summary>
        private static readonly List<string> EmptyRowNames = new List<string>();

        public ReassignMatrixViewModel (int numRows, int numColumns)
        {
            // For numColumns 3 the headers are "1", "2" and "3", formatted with the invariant
            // culture.
            ColumnHeaders = CreateCollection(numColumns, columnNumber => columnNumber.ToString(CultureInfo.InvariantCulture));
            AddChildren(LegLabels = new StringListAssignerControlViewModel());
            // Row numbers 1 to numRows become zero-based indices, matching positions in the label
            // list.
            AddChildren(InputRows = CreateCollection(numRows, rowNumber => new ReassignMatrixRowViewModel(numColumns) { InputRowindex = rowNumber - 1 }));

            LegLabels.OutputValidityChanged += OnLegLabelsOutputValidityChanged;
            LegLabels.StringListDisplayListChanged += OnLegLabelsDisplayListChanged;
        }

        public ReassignMatrixViewModel ()
        {
            // Gives an empty row collection; ColumnHeaders and LegLabels stay null with this
            // constructor.
            InputRows = new ReadOnlyObservableCollection<ReassignMatrixRowViewModel>(new ObservableCollection<ReassignMatrixRowViewModel>());
        }

        public ReadOnlyObservableCollection<string> ColumnHeaders { get; private set; }

        public ReadOnlyObservableCollection<ReassignMatrixRowViewModel> InputRows { get; private set; }

        private StringListAssignerControlViewModel LegLabels { get; set; }

        private void OnLegLabelsOutputValidityChanged (object sender, EventArgs e)
        {
            UpdateRowLabels();
        }

        private void OnLegLabelsDisplayListChanged (object sender, StringListValueEventArgs e)
        {
            UpdateRowLabels();
        }

        private void UpdateRowLabels ()
        {
            // Invalid output or a null list falls back to the empty list, which blanks every row
            // label.
            var rowNames = (LegLabels.OutputValid == OutputValidity.Valid ? LegLabels.StringListDisplayList : null) ?? EmptyRowNames;
            foreach (var row in InputRows)
            {
                // For example, with 2 names and 4 rows, rows with index 2 and 3 get empty strings.
                row.RowLabel = row.InputRowindex < rowNames.Count ? rowNames[row.InputRowindex] : string.Empty;
            }
        }

        public void LoadInScope (AssignerScope assignerScope)
        {
            LegLabels.BuildAssignerControl(assignerScope, "LegLabels");
            foreach (var row in InputRows)
            {
                // Each row's scope is disposed by the using block as soon as that row has finished
                // loading.
                using (var ladderScope = new AssignerScope(assignerScope) { Index = row.InputRowindex })
                {
                    row.LoadInScope(ladderScope);
                }
            }
        }

        private static ReadOnlyObservableCollection<T> CreateCollection<T> (int count, Func<int, T> converter)
        {
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, count).Select(converter)));
        }
    }
}
