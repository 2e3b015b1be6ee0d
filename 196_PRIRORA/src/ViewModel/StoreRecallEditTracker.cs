/*
 * Keeps, separately for the Store and Recall filters, which grid rows, columns and single cells
 * are marked as edited. A row is keyed by AssignerRegularity, a column by AutoSection, and a cell
 * by an int inside its row. Single toggles flip one flag. The bulk toggles read the host's scene
 * filter, flip every column, or every row and its cells, that was not set by hand, ask the host to
 * refresh, then flip the matching all-flag. Manual toggles are remembered so later bulk toggles
 * leave them alone, and a manual toggle made while a bulk toggle is in effect first undoes that
 * bulk toggle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using FilterType = PRIRORA.ViewModel.CueAutomation.AutomationStoreRecallFilterViewModelBase.FilterType;

namespace ViewModel
{
    internal class StoreRecallEditTracker
    {
        /// <summary>
        /// Supplies the scene filter whose Store map drives the bulk toggles and the
        /// UpdateManualSetRowEdits pruning, the refresh call made after each bulk toggle, and the
        /// trace used to log failures.
        /// </summary>
        public interface IEditTrackerHost
        {
            SeverityTraceSource Trace { get; }
            /// <summary>
            /// May return null, in which case every caller here returns without changing anything.
            /// </summary>
            SceneFilterValueEventArgs GetSceneFilter();
            bool RefreshFilter(FilterType filterType);
        }

        /// <summary>
        /// Cell index standing for a whole row: ToggleCellEdit routes it to the row flags, and the
        /// manual row lists store it to mark the row itself as set by hand.
        /// </summary>
        public const int RowHeaderCell = -1;
        /// <summary>
        /// True while a bulk column toggle is in effect; flipped at the end of each
        /// ToggleAllColumnEdit that gets a scene filter and does not fail.
        /// </summary>
        readonly Dictionary<FilterType, bool> allColumnsEdit = new Dictionary<FilterType, bool>{{FilterType.Store, false},{FilterType.Recall, false},};
        readonly Dictionary<FilterType, bool> allRowsEdit = new Dictionary<FilterType, bool>{{FilterType.Store, false},{FilterType.Recall, false},};
        /// <summary>
        /// Per filter, the flag of each row header; an entry is added on its first toggle and
        /// ClearEdits resets it to false without removing it.
        /// </summary>
        readonly Dictionary<FilterType, Dictionary<AssignerRegularity, bool>> rowEdits = new Dictionary<FilterType, Dictionary<AssignerRegularity, bool>>{{FilterType.Store, new Dictionary<AssignerRegularity, bool> ()},{FilterType.Recall, new Dictionary<AssignerRegularity, bool> ()},};
        /// <summary>
        /// Per filter and row, the flag of each single cell, keyed by cell index.
        /// </summary>
        readonly Dictionary<FilterType, Dictionary<AssignerRegularity, Dictionary<int, bool>>> cellEdits = new Dictionary<FilterType, Dictionary<AssignerRegularity, Dictionary<int, bool>>>{{FilterType.Store, new Dictionary<AssignerRegularity, Dictionary<int, bool>> ()},{FilterType.Recall, new Dictionary<AssignerRegularity, Dictionary<int, bool>> ()},};
        readonly Dictionary<FilterType, Dictionary<AutoSection, bool>> columnEdits = new Dictionary<FilterType, Dictionary<AutoSection, bool>>{{FilterType.Store, new Dictionary<AutoSection, bool> ()},{FilterType.Recall, new Dictionary<AutoSection, bool> ()},};
        /// <summary>
        /// Columns toggled by hand, per filter; ToggleAllColumnEdit skips them.
        /// </summary>
        readonly Dictionary<FilterType, List<AutoSection>> manualColumnEdits = new Dictionary<FilterType, List<AutoSection>>{{FilterType.Store, new List<AutoSection> ()},{FilterType.Recall, new List<AutoSection> ()},};
        /// <summary>
        /// Cells toggled by hand, per filter and row, with RowHeaderCell for the row itself;
        /// ToggleRowCells skips them.
        /// </summary>
        readonly Dictionary<FilterType, Dictionary<AssignerRegularity, List<int>>> manualRowEdits = new Dictionary<FilterType, Dictionary<AssignerRegularity, List<int>>>{{FilterType.Store, new Dictionary<AssignerRegularity, List<int>> ()},{FilterType.Recall, new Dictionary<AssignerRegularity, List<int>> ()},};

        /// <summary>
        /// Scratch list for ToggleAllColumnEdit, cleared at its start.
        /// </summary>
        readonly List<AutoSection> toggledColumns = new List<AutoSection>();
        /// <summary>
        /// Scratch list shared by ToggleRowCells and UpdateManualSetRowEdits; each clears it before
        /// use.
        /// </summary>
        readonly List<int> visitedCells = new List<int>();
        readonly IEditTrackerHost host;

        public StoreRecallEditTracker(IEditTrackerHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// The edit maps are keyed only by Store and Recall, so any other filter type throws
        /// KeyNotFoundException, which is traced and rethrown.
        /// </summary>
        public bool AnyEdits(FilterType filterType)
        {
            try
            {
                return rowEdits[filterType].Values.Contains(true) ||
                       columnEdits[filterType].Values.Contains(true) ||
                       cellEdits[filterType].Values.Any(cells => cells.Values.Contains(true));
            }
            catch (Exception ex)
            {
                host.Trace.TraceEvent(TraceEventType.Error, 0, "AnyEdits failed because {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Same as AnyEdits but ignores single-cell flags.
        /// </summary>
        public bool AnyColumnOrRowEdits(FilterType filterType)
        {
            try
            {
                return rowEdits[filterType].Values.Contains(true) ||
                      columnEdits[filterType].Values.Contains(true);
            }
            catch (Exception ex)
            {
                host.Trace.TraceEvent(TraceEventType.Error, 0, "AnyColumnOrRowEdits failed because {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Counts only single-cell flags; row and column flags are ignored.
        /// </summary>
        public bool AnyExpandedRowEdits(FilterType filterType)
        {
            try
            {
                return cellEdits != null &&
                       cellEdits[filterType].Values.Any(cells => cells.Values.Contains(true));
            }
            catch (Exception ex)
            {
                host.Trace.TraceEvent(TraceEventType.Error, 0, "AnyExpandedRowEdits failed because {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the column's new state. A column seen for the first time starts as false, so its
        /// first plain toggle turns it on.
        /// </summary>
        public bool ToggleColumnEdit(FilterType filterType, AutoSection column, bool manual = false)
        {
            bool edited;
            var colEdits = columnEdits[filterType];
            if (!colEdits.ContainsKey(column))
            {
                colEdits.Add(column, false);
            }
            // Example: after a bulk toggle turned columns A and B on, a manual toggle of A calls
            // ToggleAllColumnEdit, which flips A and B back off and clears the all-flag. A is then
            // forced on, leaving only A edited and recorded as manual. The nested toggles are not
            // manual, so this branch is not re-entered.
            if (manual && allColumnsEdit[filterType])
            {
                ToggleAllColumnEdit(filterType);
                edited = true;
            }
            else
            {
                edited = !colEdits[column];
            }
            // Only manual toggles touch the manual list: a column turned on is added once, and one
            // turned off is removed.
            if (manual)
            {
                if (edited)
                {
                    if (!manualColumnEdits[filterType].Contains(column))
                    {
                        manualColumnEdits[filterType].Add(column);
                    }
                }
                else if (manualColumnEdits[filterType].Contains(column))
                {
                    manualColumnEdits[filterType].Remove(column);
                }
            }
            return colEdits[column] = edited;
        }

        /// <summary>
        /// RowHeaderCell is handed to ToggleRowEdit. Any other index toggles one cell, creating its
        /// row map and its entry as false on first use.
        /// </summary>
        public bool ToggleCellEdit(FilterType filterType, AssignerRegularity header, int cell, bool manual = false)
        {
            if (cell == RowHeaderCell)
            {
                return ToggleRowEdit(filterType, header, manual);
            }
            if (!cellEdits[filterType].ContainsKey(header))
            {
                cellEdits[filterType].Add(header, new Dictionary<int, bool>());
            }
            if (!cellEdits[filterType][header].ContainsKey(cell))
            {
                cellEdits[filterType][header].Add(cell, false);
            }
            bool edited;
            // A manual toggle during a bulk row toggle first undoes it through ToggleAllRowsEdit,
            // which clears allRowsEdit, and then forces this cell on.
            if (manual && allRowsEdit[filterType])
            {
                ToggleAllRowsEdit(filterType);
                edited = true;
            }
            else
            {
                edited = !cellEdits[filterType][header][cell];
            }
            if (manual)
            {
                // Records the cell as set by hand when it ends up on, and drops it when it ends up
                // off.
                var edits = manualRowEdits[filterType];
                if (edited)
                {
                    if (!edits.ContainsKey(header))
                    {
                        edits.Add(header, new List<int>());
                    }
                    if (!edits[header].Contains(cell))
                    {
                        edits[header].Add(cell);
                    }
                }
                else if (edits.ContainsKey(header) && edits[header].Contains(cell))
                {
                    edits[header].Remove(cell);
                }
            }
            return cellEdits[filterType][header][cell] = edited;
        }

        /// <summary>
        /// Works like ToggleCellEdit but on the row flag, recording RowHeaderCell in the row's
        /// manual list.
        /// </summary>
        bool ToggleRowEdit(FilterType filterType, AssignerRegularity header, bool manual)
        {
            bool edited;
            var colEdits = rowEdits[filterType];
            if (!colEdits.ContainsKey(header))
            {
                colEdits.Add(header, false);
            }
            if (manual && allRowsEdit[filterType])
            {
                ToggleAllRowsEdit(filterType);
                edited = true;
            }
            else
            {
                edited = !colEdits[header];
            }
            if (manual)
            {
                var edits = manualRowEdits[filterType];
                if (edited)
                {
                    if (!edits.ContainsKey(header))
                    {
                        edits.Add(header, new List<int>());
                    }
                    if (!edits[header].Contains(RowHeaderCell))
                    {
                        edits[header].Add(RowHeaderCell);
                    }
                }
                else if (edits.ContainsKey(header) && edits[header].Contains(RowHeaderCell))
                {
                    edits[header].Remove(RowHeaderCell);
                }
            }
            return colEdits[header] = edited;
        }

        /// <summary>
        /// Flips each distinct column found under any header of the scene filter's Store map,
        /// except columns set by hand. toggledColumns keeps a column that appears under several
        /// headers from being flipped twice, which would cancel out.
        /// </summary>
        public void ToggleAllColumnEdit(FilterType filterType)
        {
            try
            {
                toggledColumns.Clear();
                var filterSet = host.GetSceneFilter();
                if (filterSet == null)
                {
                    return;
                }
                foreach (var header in filterSet.Store)
                {
                    foreach (var column in header.Value)
                    {
                        if (!toggledColumns.Contains(column.Key) && !manualColumnEdits[filterType].Contains(column.Key))
                        {
                            toggledColumns.Add(column.Key);
                            ToggleColumnEdit(filterType, column.Key);
                        }
                    }
                }
                // Any exception in the loop is traced and swallowed before this point, so
                // allColumnsEdit then stays unchanged even if some columns were already flipped.
                host.RefreshFilter(filterType);
                allColumnsEdit[filterType] = !allColumnsEdit[filterType];
            }
            catch (Exception ex)
            {
                host.Trace.TraceEvent(TraceEventType.Error, 0, "ToggleAllColumnEdit failed because {0}", ex);
            }
        }

        /// <summary>
        /// Sets every row, column and cell flag of the filter to false. The entries stay in place,
        /// and the manual lists and the all-flags are left untouched.
        /// </summary>
        public void ClearEdits(FilterType filterType)
        {
            if (rowEdits[filterType].Values.Contains(true))
            {
                var headerEdits = rowEdits[filterType];
                foreach (var header in headerEdits.Keys.ToList())
                {
                    headerEdits[header] = false;
                }
            }
            if (columnEdits[filterType].Values.Contains(true))
            {
                var colEdits = columnEdits[filterType];
                foreach (var col in colEdits.Keys.ToList())
                {
                    colEdits[col] = false;
                }
            }
            if (cellEdits[filterType].Values.Any(cells => cells.Values.Contains(true)))
            {
                var rowCellEdits = cellEdits[filterType];
                foreach (var header in rowCellEdits.Keys.ToList())
                {
                    foreach (var col in rowCellEdits[header].Keys.ToList())
                    {
                        rowCellEdits[header][col] = false;
                    }
                }
            }
        }

        /// <summary>
        /// For each header in the scene filter's Store map, ToggleRowCells flips the row flag and
        /// every cell not set by hand. Then the host refreshes and allRowsEdit flips. A failure is
        /// traced and swallowed, leaving allRowsEdit unchanged.
        /// </summary>
        public void ToggleAllRowsEdit(FilterType filterType)
        {
            try
            {
                var filterSet = host.GetSceneFilter();
                if (filterSet == null)
                {
                    return;
                }
                foreach (var header in filterSet.Store)
                {
                    ToggleRowCells(filterType, header.Key, header.Value);
                }
                host.RefreshFilter(filterType);
                allRowsEdit[filterType] = !allRowsEdit[filterType];
            }
            catch (Exception ex)
            {
                host.Trace.TraceEvent(TraceEventType.Error, 0, "ToggleAllRowsEdit failed because {0}", ex);
            }
        }

        /// <summary>
        /// Prunes the manual lists of both filters for one row, keeping RowHeaderCell and the cells
        /// that still have a display number. Example: if the row's Store entry holds cells 3 and 5
        /// and only 3 maps to a number other than -1, manual entries 3 and -1 stay and 5 is
        /// dropped. If the row is missing from the Store map, every manual entry for it is removed,
        /// row header included.
        /// </summary>
        public void UpdateManualSetRowEdits(AssignerRegularity row)
        {
            try
            {
                var filterSet = host.GetSceneFilter();
                if (filterSet == null)
                {
                    return;
                }
                visitedCells.Clear();
                foreach (var header in filterSet.Store.Where(entry => row == entry.Key))
                {
                    foreach (var column in header.Value)
                    {
                        foreach (var cell in column.Value)
                        {
                            if (PathNumMapViewModel.Instance.GetDisplayNumber(header.Key, cell.Key) != -1 &&
                                !visitedCells.Contains(cell.Key))
                            {
                                visitedCells.Add(cell.Key);
                            }
                        }
                    }
                    // The row header stays valid whenever the row is found. The break stops after
                    // the first matching entry.
                    visitedCells.Add(RowHeaderCell);
                    break;
                }
                RemoveStaleManualCells(FilterType.Store, row, visitedCells);
                RemoveStaleManualCells(FilterType.Recall, row, visitedCells);
            }
            catch (Exception ex)
            {
                host.Trace.TraceEvent(TraceEventType.Error, 0, "UpdateManualSetRowEdits failed because {0}", ex);
            }
        }

        /// <summary>
        /// Iterates over a copy so entries can be removed from the live list inside the loop. A row
        /// with no manual list is left alone.
        /// </summary>
        void RemoveStaleManualCells(FilterType filterType, AssignerRegularity header, ICollection<int> validCells)
        {
            if (!manualRowEdits[filterType].ContainsKey(header))
            {
                return;
            }
            foreach (var cellToRemove in manualRowEdits[filterType][header].ToArray())
            {
                if (!validCells.Contains(cellToRemove))
                {
                    manualRowEdits[filterType][header].Remove(cellToRemove);
                }
            }
        }

        /// <summary>
        /// Flips the row flag unless it was set by hand, then flips each distinct cell index found
        /// in any column of the row, skipping manual ones.
        /// </summary>
        void ToggleRowCells(FilterType filterType, AssignerRegularity header, Dictionary<AutoSection, Dictionary<int, bool>> columns)
        {
            if (!IsManualSet(filterType, header, RowHeaderCell))
            {
                ToggleCellEdit(filterType, header, RowHeaderCell);
            }
            visitedCells.Clear();
            // The Where filter runs lazily as foreach pulls each cell, so adding to visitedCells
            // inside the loop makes later copies of the same index fail the filter. A cell present
            // in two columns is therefore flipped once.
            foreach (var column in columns.SelectMany(entry => entry.Value.Keys).Where(cell => !visitedCells.Contains(cell) && !IsManualSet(filterType, header, cell)))
            {
                visitedCells.Add(column);
                ToggleCellEdit(filterType, header, column);
            }
        }

        bool IsManualSet(FilterType filterType, AssignerRegularity header, int cell)
        {
            return manualRowEdits[filterType].ContainsKey(header) &&
                   manualRowEdits[filterType][header].Contains(cell);
        }

        /// <summary>
        /// True when either the row or the column carries a flag; single-cell flags are not
        /// consulted.
        /// </summary>
        public bool IsRowOrColumnEdited(FilterType filterType, AssignerRegularity header, AutoSection column)
        {
            return rowEdits[filterType].TryGetValueOrDefault(header) ||
                   columnEdits[filterType].TryGetValueOrDefault(column);
        }

        /// <summary>
        /// Reports whether the row has a cell map at all. The map is created on the first cell
        /// toggle and ClearEdits keeps it, so this stays true after the cell flags return to false.
        /// </summary>
        public bool HasExpandedRowEdits(FilterType filterType, AssignerRegularity header)
        {
            return cellEdits[filterType].ContainsKey(header);
        }

        /// <summary>
        /// Checks for the row map first, so a row with no cell toggles yet gives false.
        /// </summary>
        public bool IsCellEdited(FilterType filterType, AssignerRegularity header, int cell)
        {
            return cellEdits[filterType].ContainsKey(header) &&
                   cellEdits[filterType][header].TryGetValueOrDefault(cell);
        }

        public bool IsColumnEdited(FilterType filterType, AutoSection column)
        {
            return columnEdits[filterType].TryGetValueOrDefault(column);
        }

        /// <summary>
        /// Reads only the row-header flag; the row's single-cell flags are not included.
        /// </summary>
        public bool IsRowEdited(FilterType filterType, AssignerRegularity header)
        {
            return rowEdits[filterType].TryGetValueOrDefault(header);
        }
    }
}
