/*
 * Keeps access levels as a grid. A label column "Level" comes first, then one column per level.
 * Row 0 names each level, row 1 holds its active-level button cell with password data, row 2 its
 * Edit checkbox, and each row from 3 on a checkbox for one product feature. Each cell is an
 * AccessLevelTableCell object that stores its own column index and level Guid, so DeployView must
 * renumber cells whenever columns shift. Public methods set suspendPendingChanges while they
 * change cells, so the PropertyChanged handlers (EditXmlFile for features, DisposeTemplate for
 * Edit) ignore those changes. Added, deleted, moved and renamed columns are tracked, so
 * RefreshDataTable can reload values in place and restore the original layout, or return false
 * after a delete or rename.
 */
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace PRIRORA.AccessControl.ViewModel
{
    public class AccessLevelsDetailsTable : DataTable
    {
        /// <summary>
        /// Names of columns added by AddNewAccessLevel; RefreshDataTable removes those columns and
        /// clears the list, and DeleteAccessLevel on such a column only drops its name here.
        /// </summary>
        private readonly List<string> ColumnsToRemove = new List<string>();
        /// <summary>
        /// Name and ordinal of every column present at construction, in ordinal order;
        /// RefreshDataTable replays these with SetOrdinal when moveRequested is set. Columns added
        /// later are not in it.
        /// </summary>
        private readonly TupleList<string, int> ColumnMoveList = new TupleList<string, int>();
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(AccessLevelsDetailsTable));
        private const string FIRST_COLUMN_NAME = "Level";
        private const string SECOND_COLUMN_NAME = "Active";
        private const string THIRD_COLUMN_NAME = "Edit";
        /// <summary>
        /// Fixed row layout: rows 0 to 2 are the name, active-button and Edit rows, and feature
        /// rows start at 3, so the row count is the feature count plus 3.
        /// </summary>
        private const int STRING_ROW_INDEX = 0;
        private const int BUTTON_ROW_INDEX = 1;
        private const int CHECKBOX_ROW_INDEX = 2;
        private const int FEATURES_START_INDEX = 3;
        /// <summary>
        /// True while a public method changes cells itself, so EditXmlFile and DisposeTemplate
        /// return early instead of flagging pending changes or raising events.
        /// </summary>
        private bool suspendPendingChanges;
        /// <summary>
        /// Set by a move or by deleting a level present since construction; tells RefreshDataTable
        /// to restore the ColumnMoveList ordinals.
        /// </summary>
        private bool moveRequested;
		
        /// <summary>
        /// Raised by DisposeTemplate when an Edit checkbox changes outside a suspended update.
        /// </summary>
        public event EventHandler<AccessControlLevelEditEventArgs> ColumnEditActivated;
        /// <summary>
        /// Raised by EditXmlFile after a feature checkbox change outside a suspended update, even
        /// if flagging the pending change failed.
        /// </summary>
        public event Action FeatureActivated;
        /// <summary>
        /// Builds the grid in three passes: columns, then all empty rows, then cells for the fixed
        /// rows and each feature row. Level names become column names, so two levels with one name
        /// make Columns.Add throw; the catch logs it and calls RejectChanges. Example: levels A and
        /// B with five features give columns Level, A, B at indexes 0 to 2 and eight rows.
        /// </summary>
        public AccessLevelsDetailsTable(List<AccessControlLevelValues> accessControlValues, Guid activeLevelId)
        {
            ColumnsToRemove.Clear();
            ColumnMoveList.Clear();
            this.ColumnDeleted = false;
            this.ColumnRenamed = false;
            try
            {
                // TickCount marks between phases feed only the timing trace below; their
                // differences are milliseconds.
                int start = Environment.TickCount;
                this.Columns.Add(FIRST_COLUMN_NAME, typeof(AccessLevelTableCell));
                foreach (AccessControlLevelValues row in accessControlValues)
                {
                    this.Columns.Add(row.Name, typeof(AccessLevelTableCell));
                }
                int cellTime = Environment.TickCount;
                // All rows are created before any cell is set, because cells are assigned into
                // existing rows by index.
                for (int i = 0; i < AccessControlFeatures.GetProductFeatureList().Count + FEATURES_START_INDEX; i++)
                {
                    this.Rows.Add(this.NewRow());
                }
                var stringRow = this.Rows[STRING_ROW_INDEX];
                var buttonRow = this.Rows[BUTTON_ROW_INDEX];
                var checkboxRow = this.Rows[CHECKBOX_ROW_INDEX];
                // index is the column ordinal each cell stores: 0 for the label column, then 1, 2,
                // ... for levels in list order, matching the Columns.Add order above.
                int index = STRING_ROW_INDEX;
                stringRow[FIRST_COLUMN_NAME] = new AccessLevelTableStringCell(FIRST_COLUMN_NAME, index, Guid.Empty);
                buttonRow[FIRST_COLUMN_NAME] = new AccessLevelTableStringCell(SECOND_COLUMN_NAME, index, Guid.Empty);
                checkboxRow[FIRST_COLUMN_NAME] = new AccessLevelTableStringCell(THIRD_COLUMN_NAME, index, Guid.Empty);
                foreach (AccessControlLevelValues row in accessControlValues)
                {
                    index++;
                    stringRow[row.Name] = new AccessLevelTableStringCell(row.Name, index, row.Id);
                    // Only the level whose Id equals activeLevelId gets a selected button; if none
                    // matches, no button is selected.
                    bool selected = row.Id.Equals(activeLevelId);
                    buttonRow[row.Name] = new AccessLevelTableButtonCell(selected, index, row.Id, row.Password, row.RequiresPassword);
                    // Edit checkboxes start unchecked; their changes go to DisposeTemplate.
                    AccessLevelTableBoolCell cell = new AccessLevelTableBoolCell(false, index, row.Id, THIRD_COLUMN_NAME);
                    cell.PropertyChanged += DisposeTemplate;
                    checkboxRow[row.Name] = cell;
                }
                int featureValueTime = Environment.TickCount;
                int i2 = FEATURES_START_INDEX;
                foreach (var feature in AccessControlFeatures.GetProductFeatureList())
                {
                    // Each feature row restarts at 0 for its label cell, so level cells again get
                    // 1, 2, ...; the label shows feature.Value.
                    index = STRING_ROW_INDEX;
                    var currentRow = this.Rows[i2];
                    currentRow[FIRST_COLUMN_NAME] = new AccessLevelTableStringCell(feature.Value, index, Guid.Empty);
                    index++;
                    foreach (AccessControlLevelValues row in accessControlValues)
                    {
                        // Feature cells take the level's setting for feature.Key but store
                        // feature.Value as their Feature, which RefreshDataTable later passes to
                        // IsFeatureEnabled.
                        AccessLevelTableBoolCell cell = new AccessLevelTableBoolCell(row.IsFeatureEnabled(feature.Key), index, row.Id, feature.Value);
                        cell.PropertyChanged += EditXmlFile;
                        currentRow[row.Name] = cell;
                        index++;
                    }
                    i2++;
                }
                int finish = Environment.TickCount;

                foreach (DataColumn col in this.Columns)
                { //Keepz track so we can refresh the columns and make sure their order is correct
                    ColumnMoveList.Add(col.ColumnName, col.Ordinal);
                }
                // Marks the freshly filled rows unchanged, so a later RejectChanges reverts to
                // this state.
                this.AcceptChanges();
                if (trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("Creating the data table");
                    builder.AppendLine($"/tAdd column took - {cellTime - start}");
                    builder.AppendLine($"/tAdd rows took - {featureValueTime - cellTime}");
                    builder.AppendLine($"/tAdd features took - {finish - featureValueTime}");
                    builder.AppendLine($"/tInitial build of data table took - {Environment.TickCount - start}");
                    trace.TraceEvent(TraceEventType.Information, 0, $"{builder}");
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to create access levels table. Error - " + ex.Message);
                this.RejectChanges();
            }
        }

        /// <summary>
        /// Set when a level present since construction is deleted; while set, RefreshDataTable
        /// returns false without changing anything. Only the constructor clears it.
        /// </summary>
        public bool ColumnDeleted { get; private set; }
        /// <summary>
        /// Set by RenameAccessLevel; blocks RefreshDataTable the same way, and only the constructor
        /// clears it.
        /// </summary>
        public bool ColumnRenamed { get; private set; }
        public int FeaturesRowStartIdxValue => FEATURES_START_INDEX;
        /// <summary>
        /// Adds a column for a new level with a fresh Guid and default cells. The name then goes
        /// into ColumnsToRemove, so the next successful RefreshDataTable removes the column, and
        /// deleting it before then does not set ColumnDeleted.
        /// </summary>
        public void AddNewAccessLevel(string name)
        {
            suspendPendingChanges = true;
            int start = Environment.TickCount;
            ListEmulator(Guid.NewGuid(), name);
            trace.TraceEvent(TraceEventType.Information, 0, $"AddNewAccessLevel took - {Environment.TickCount - start}");
            ColumnsToRemove.Add(name);
            suspendPendingChanges = false;
        }

        public bool ColumnNameExists(string name)
        {
            return this.Columns.Contains(name);
        }

        /// <summary>
        /// Removes one level column. It first detaches the Edit and feature handlers from that
        /// column's cells. Columns to its right slide left by one, so DeployView renumbers each of
        /// them. Example: deleting index 2 of five columns leaves four, and indexes 2 and 3 are
        /// renumbered.
        /// </summary>
        public void DeleteAccessLevel(int columnIndex, string columnName)
        {
            suspendPendingChanges = true;
            try
            {
                // Out-of-range indexes are only logged.
                if (columnIndex <= this.Columns.Count)
                {
                    // Row 2 is the Edit checkbox row, whose cells carry DisposeTemplate.
                    if (this.Rows[2][columnIndex] is AccessLevelTableBoolCell oldColumn)
                    {
                        oldColumn.PropertyChanged -= DisposeTemplate;
                    }
                    for (int i = FEATURES_START_INDEX; i < this.Rows.Count; i++)
                    {
                        if (this.Rows[i][columnIndex] is AccessLevelTableBoolCell oldFeature)
                        {
                            oldFeature.PropertyChanged -= EditXmlFile;
                        }
                    }
                    this.Columns.RemoveAt(columnIndex);
                    // Nothing is renumbered when the last column was removed.
                    if (columnIndex < this.Columns.Count)
                    {
                        for (int i = columnIndex; i < this.Columns.Count; i++)
                        {
                            DeployView(i);
                        }
                    }
                    // A level added since the last refresh is just forgotten. Deleting an original
                    // level sets ColumnDeleted, which makes RefreshDataTable return false, and
                    // also sets moveRequested.
                    if (ColumnsToRemove.Contains(columnName))
                    {
                        ColumnsToRemove.Remove(columnName);
                    }
                    else
                    {
                        ColumnDeleted = true;
                        moveRequested = true;
                    }
                    this.AcceptChanges();
                    trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(DeleteAccessLevel)} access level {columnName} deleted");
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(DeleteAccessLevel)} column {columnName} at index {columnIndex} is outside range of data table columns {this.Columns.Count}");
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, $"Failed to delete access control level {columnName}. Error - " + ex.Message);
                this.RejectChanges();
            }
            suspendPendingChanges = false;
        }
        /// <summary>
        /// Reads each level column back into an AccessControlLevelValues: Guid and name from row 0,
        /// password data from row 1, feature flags from rows 3 on. Rows are matched to features by
        /// position, so GetProductFeatureList must list features in the order the rows were built.
        /// Any failure, such as a missing cell, gives an empty list rather than a partial one.
        /// </summary>
        public List<AccessControlLevelValues> GetAccessControlLevelValues()
        {
            List<AccessControlLevelValues> retrieved = new List<AccessControlLevelValues>();
            try
            {
                foreach (DataColumn col in this.Columns)
                {
                    // The label column holds no level.
                    if (!col.ColumnName.Equals(FIRST_COLUMN_NAME))
                    {
                        Dictionary<AccessControlledFeature, bool> accessControlFeatures = new Dictionary<AccessControlledFeature, bool>();
                        int index = FEATURES_START_INDEX;
                        foreach (var feature in AccessControlFeatures.GetProductFeatureList())
                        {
                            var data = this.Rows[index][col.ColumnName] as AccessLevelTableBoolCell;
                            accessControlFeatures.Add(feature.Key, data.CellValue);
                            index++;
                        }
                        AccessLevelTableStringCell name = this.Rows[STRING_ROW_INDEX][col.ColumnName] as AccessLevelTableStringCell;
                        AccessLevelTableButtonCell pswd = this.Rows[BUTTON_ROW_INDEX][col.ColumnName] as AccessLevelTableButtonCell;
                        retrieved.Add(new AccessControlLevelValues(name.ColumnGuid, name.CellValue, pswd.Password, pswd.RequiresPassword, accessControlFeatures));
                    }
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to retrieve access control level values. Error - " + ex.Message);
                retrieved.Clear();
            }
            return retrieved;
        }

        /// <summary>
        /// Swaps a level column with its neighbour by shifting its ordinal by one, then renumbers
        /// the cells at both positions. Example: moving column 2 left sets its ordinal to 1, the
        /// column that was at 1 moves to 2, and DeployView(2) and DeployView(1) fix both.
        /// </summary>
        public void MoveAccesslevel(int columnIndex, bool left)
        {
            if (columnIndex == this.Columns.Count && !left)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(MoveAccesslevel)} column at index {columnIndex} cannot be moved right as it is the last column");
                return;
            }
            // Left moves are refused for any columnIndex below 3.
            if (columnIndex < FEATURES_START_INDEX && left)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(MoveAccesslevel)} column at index {columnIndex} cannot be moved left as it is a fixed column");
                return;
            }
            suspendPendingChanges = true;
            if (columnIndex <= this.Columns.Count)
            {
                try
                {
                    (this.Rows[STRING_ROW_INDEX][columnIndex] as AccessLevelTableStringCell).HasPendingChanges = true;
                    // The pending flag was set on the name cell before the move, so it travels
                    // with the moved level.
                    int moveOferdinal = this.Columns[columnIndex].Ordinal;
                    moveOferdinal += left ? -1 : 1;
                    this.Columns[columnIndex].SetOrdinal(moveOferdinal);
                    DeployView(columnIndex);
                    DeployView(moveOferdinal);
                    // A later successful RefreshDataTable puts each original column back at its
                    // constructor ordinal.
                    moveRequested = true;
                    this.AcceptChanges();
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, $"Failed to move access level at index {columnIndex} {(left ? "Left" : "Right")}. Error - {ex.Message}");
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(MoveAccesslevel)} column at index {columnIndex} is outside range of data table columns {this.Columns.Count}");
                this.RejectChanges();
            }
            suspendPendingChanges = false;
        }
        /// <summary>
        /// Reloads values in place from accessControlValues and undoes layout changes. Returns
        /// false without touching the table after a delete or rename, and false after a failure,
        /// which is logged as needing a rebuild.
        /// </summary>
        public bool RefreshDataTable(List<AccessControlLevelValues> accessControlValues, Guid activeLevelId)
        {
            if (ColumnDeleted || ColumnRenamed)
            {
                return false;
            }
            suspendPendingChanges = true;
            bool retVal = false;
            try
            {
                int start = Environment.TickCount;

                // Each cell of each row is checked against each level by the Guid stored in the
                // cell, so the cost is levels times rows times columns; label cells hold
                // Guid.Empty.
                foreach (AccessControlLevelValues row in accessControlValues)
                {
                    for (int i = 0; i < this.Rows.Count; i++)
                    {
                        foreach (var cell in this.Rows[i].ItemArray)
                        {
                            if (cell is AccessLevelTableCell accessCell)
                            {
                                if (accessCell.ColumnGuid.Equals(row.Id))
                                {
                                    // CellType selects the update: names come from row.Name, Edit
                                    // checkboxes are cleared, feature checkboxes are reloaded, and
                                    // the button is selected only for activeLevelId.
                                    switch (accessCell.CellType)
                                    {
                                        case "string":
                                            if (cell is AccessLevelTableStringCell tmpString)
                                            {
                                                tmpString.CellValue = row.Name;
                                            }
                                            break;
                                        case "bool":
                                            if (cell is AccessLevelTableBoolCell tmpBool)
                                            {
                                                if (tmpBool.Feature.Equals(THIRD_COLUMN_NAME))
                                                {
                                                    tmpBool.CellValue = false;
                                                }
                                                else
                                                {
                                                    tmpBool.CellValue = row.IsFeatureEnabled(tmpBool.Feature);
                                                }
                                            }
                                            break;
                                        case "button":
                                            if (cell is AccessLevelTableButtonCell tmpButton)
                                            {
                                                tmpButton.CellValue = row.Id.Equals(activeLevelId);
                                            }
                                            break;
                                        default:
                                            trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(RefreshDataTable)} invalid cell type {accessCell.CellType} has been ignored");
                                            break;
                                    }
                                    //Column dosen't have changes just named displayed data
                                    if (i == STRING_ROW_INDEX)
                                    {
                                        // The name cell carries the level's pending flag for
                                        // feature edits, moves, renames and password changes, so
                                        // clearing it marks the level as matching the values
                                        // passed in.
                                        accessCell.HasPendingChanges = false;
                                    }
                                }
                            }
                        }
                    }
                }
                int rebuildTime = Environment.TickCount;
                // Columns added through AddNewAccessLevel since the last refresh are dropped;
                // names no longer present are skipped.
                if (ColumnsToRemove.Count > 0)
                {
                    foreach (var item in ColumnsToRemove)
                    {
                        if (this.Columns.Contains(item))
                        {
                            this.Columns.Remove(item);
                        }
                    }
                    ColumnsToRemove.Clear(); 
                }
                int removeCompleteTime = Environment.TickCount;
                // Replaying constructor ordinals in ascending order restores the original layout.
                // Example: after A moves right, Level, B, A, C returns to Level, A, B, C as Level
                // goes to 0, A to 1, B to 2 and C to 3, with DeployView renumbering each.
                if (moveRequested)
                {
                    foreach (var col in ColumnMoveList)
                    {
                        this.Columns[col.Item1].SetOrdinal(col.Item2);
                        DeployView(col.Item2);
                    }
                    moveRequested = false;
                }
                int moveInitialCompleteTime = Environment.TickCount;
                this.AcceptChanges();
                if (trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("Refreshing the data table");
                    builder.AppendLine($"/tRe-add remove took - {removeCompleteTime - rebuildTime}");
                    builder.AppendLine($"/tRe-do move took - {moveInitialCompleteTime - removeCompleteTime}");
                    builder.AppendLine($"/tRefresh took - {Environment.TickCount - start}");
                    trace.TraceEvent(TraceEventType.Information, 0, $"{builder}");
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Failed to refresh the data table - a rebuild will be done. Error - " + ex.Message);
                this.RejectChanges();
            }
            suspendPendingChanges = false;
            return retVal;
        }
        /// <summary>
        /// Renames both the DataColumn and the level's name cell and flags the level as pending.
        /// Setting ColumnRenamed makes later RefreshDataTable calls return false.
        /// </summary>
        public void RenameAccessLevel(int columnIndex, string name)
        {
            suspendPendingChanges = true;

            if (columnIndex <= this.Columns.Count)
            {
                try
                {
                    AccessLevelTableStringCell columnCell = this.Rows[STRING_ROW_INDEX][columnIndex] as AccessLevelTableStringCell;
                    string oldName = columnCell.CellValue;
                    // The column is renamed first, so a name in use throws before the cell changes.
                    this.Columns[columnIndex].ColumnName = name;
                    columnCell.CellValue = name;
                    columnCell.HasPendingChanges = true;
                    ColumnRenamed = true;
                    this.AcceptChanges();
                    trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(RenameAccessLevel)} access level {oldName} renamed to {name}");
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, $"Failed to rename access level at index {columnIndex} to {name}. Error - {ex.Message}");
                    this.RejectChanges();
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(RenameAccessLevel)} column at index {columnIndex} is outside range of data table columns {this.Columns.Count}");
            }
            suspendPendingChanges = false;
        }
        /// <summary>
        /// Selects the button of the level whose Guid equals activeLevelId and deselects the rest.
        /// The label column is skipped because its row-1 cell is a string cell. If no column
        /// matches, every button ends up deselected.
        /// </summary>
        public void SetActiveColumn(Guid activeLevelId)
        {
            if (this.Columns.Count == 0 || this.Rows.Count == 0 || activeLevelId.Equals(Guid.Empty))
            {
                trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(SetActiveColumn)} unable to activate column Columns = {this.Columns.Count}, Rows = {this.Rows.Count}, Level Id = {activeLevelId.ToString()}");
                return;
            }
            try
            {
                DataRow radioRow = this.Rows[BUTTON_ROW_INDEX];
                foreach (DataColumn item in this.Columns)
                {
                    if (radioRow[item.ColumnName] is AccessLevelTableButtonCell cell)
                    {
                        cell.CellValue = cell.ColumnGuid.Equals(activeLevelId);
                    }
                }
                this.AcceptChanges();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set active level {activeLevelId.ToString()}. Error - " + ex.Message);
                this.RejectChanges();
            }
        }
        /// <summary>
        /// Stores the new password on the level's button cell. Null is stored as an empty string,
        /// and a password is required only when pwd has a non-whitespace character. Example: "  "
        /// is kept as is with RequiresPassword false.
        /// </summary>
        public void SetNewPassword(int columnIndex, string pwd)
        {
            suspendPendingChanges = true;

            if (columnIndex <= this.Columns.Count)
            {
                try
                {
                    AccessLevelTableButtonCell copyParent = this.Rows[BUTTON_ROW_INDEX][columnIndex] as AccessLevelTableButtonCell;
                    copyParent.Password = pwd ?? string.Empty;
                    copyParent.RequiresPassword = !string.IsNullOrWhiteSpace(pwd);
                    AccessLevelTableStringCell stringParent = this.Rows[STRING_ROW_INDEX][columnIndex] as AccessLevelTableStringCell;
                    stringParent.HasPendingChanges = true;
                    this.AcceptChanges();
                    trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(SetNewPassword)} access level {stringParent.CellValue} password has been changed");
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set new password for access level at index {columnIndex}. Error - {ex.Message}");
                    this.RejectChanges();
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(SetNewPassword)} column at index {columnIndex} is outside range of data table columns {this.Columns.Count}");
            }
            suspendPendingChanges = false;
        }
        /// <summary>
        /// Unchecks the Edit checkbox of every level column except currentCellcolumnIndex, so only
        /// that column's box can stay checked. It returns that column's name from row 0, or an
        /// empty string when the index matches no column or on failure. Starting at 1 skips the
        /// label column.
        /// </summary>
        public string ResetEditCells(int currentCellcolumnIndex)
        {
            string matchingColumn = string.Empty;
            try
            {
                DataRow allowRow = this.Rows[CHECKBOX_ROW_INDEX];
                for (int i = 1; i < allowRow.ItemArray.Length; i++)
                {
                    if (i == currentCellcolumnIndex)
                    {
                        if (this.Rows[0][i] is AccessLevelTableStringCell col)
                        {
                            matchingColumn = col.CellValue;
                        }
                    }
                    else
                    {
                        if (allowRow.ItemArray[i] is AccessLevelTableBoolCell featureCell)
                        {
                            featureCell.CellValue = false;
                        }
                    }
                }
                this.AcceptChanges();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, $"Failed to reset edit for access level at index {currentCellcolumnIndex}. Error - {ex.Message}");
                this.RejectChanges();
            }

            return matchingColumn;
        }
        /// <summary>
        /// Appends a column for a new level and fills the rows the constructor built. It adds a
        /// name cell, an unselected button with no password, an unchecked Edit box and unchecked
        /// feature boxes, each storing the new last ordinal as its column index.
        /// </summary>
        private void ListEmulator(Guid id, string name)
        {
            try
            {
                int start = Environment.TickCount;
                this.Columns.Add(name, typeof(AccessLevelTableCell));
                int columnTime = Environment.TickCount;
                int columnIndex = this.Columns.Count - 1;

                this.Rows[STRING_ROW_INDEX][name] = new AccessLevelTableStringCell(name, columnIndex, id);
                this.Rows[BUTTON_ROW_INDEX][name] = new AccessLevelTableButtonCell(false, columnIndex, id, string.Empty, false);
                AccessLevelTableBoolCell cell = new AccessLevelTableBoolCell(false, columnIndex, id, THIRD_COLUMN_NAME);
                cell.PropertyChanged += DisposeTemplate;
                this.Rows[CHECKBOX_ROW_INDEX][name] = cell;
                int valueTime = Environment.TickCount;

                int index = FEATURES_START_INDEX;
                foreach (var item in AccessControlFeatures.GetProductFeatureList())
                {
                    var currentRow = this.Rows[index];
                    AccessLevelTableBoolCell cellItem = new AccessLevelTableBoolCell(false, columnIndex, id, item.Value);
                    cellItem.PropertyChanged += EditXmlFile;
                    currentRow[name] = cellItem;
                    index++;
                }
                int createTime = Environment.TickCount;
                // Commits the new cells; on failure RejectChanges reverts row values, and the
                // error is logged.
                this.AcceptChanges();
                if (AccessLevelsDetailsTable.trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("Adding column '" + name + "' to data table");
                    builder.AppendLine($"/tAdd column took - {columnTime - start}");
                    builder.AppendLine($"/tAdd rows took - {valueTime - columnTime}");
                    builder.AppendLine($"/tAdd features took - {createTime - valueTime}");
                    builder.AppendLine($"/tAdd Single Column took - {Environment.TickCount - start}");
                    trace.TraceEvent(TraceEventType.Information, 0, $"{builder}");
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to add new access level " + name + ". Error - " + ex.Message);
                this.RejectChanges();
            }
        }

        /// <summary>
        /// Writes index into the ColumnIndex of each cell in that column, so cells agree with the
        /// column's current ordinal. EditXmlFile and DisposeTemplate find their column through that
        /// value. Failures are only logged.
        /// </summary>
        private void DeployView(int index)
        {
            try
            {
                foreach (DataRow view in this.Rows)
                {
                    (view[index] as AccessLevelTableCell).ColumnIndex = index;
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Unable to amend column index. Error - " + ex.Message);
            }
        }
        /// <summary>
        /// Handles a feature checkbox change: flags the level's row-0 name cell as pending through
        /// the cell's stored ColumnIndex, then raises FeatureActivated.
        /// </summary>
        private void EditXmlFile(object sender, PropertyChangedEventArgs e)
        {
            if (suspendPendingChanges)
            {
                return;
            }
            try
            {
                AccessLevelTableBoolCell tableCell = sender as AccessLevelTableBoolCell;
                (this.Rows[STRING_ROW_INDEX][tableCell.ColumnIndex] as AccessLevelTableCell).HasPendingChanges = true;
                this.AcceptChanges();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Pending change on feature failed. Error - " + ex.Message);
                this.RejectChanges();
            }
            this.FeatureActivated?.Invoke();
        }

        /// <summary>
        /// Handles an Edit checkbox change. Checking one clears the others through ResetEditCells
        /// and takes the level's name; unchecking leaves the name empty. Both cases raise
        /// ColumnEditActivated with the cell's Guid, value and column index.
        /// </summary>
        private void DisposeTemplate(object sender, PropertyChangedEventArgs e)
        {
            if (suspendPendingChanges)
            {
                return;
            }
            AccessLevelTableBoolCell tableCell = sender as AccessLevelTableBoolCell;
            string columnName = string.Empty;
            if (tableCell.CellValue)
            {
                columnName = ResetEditCells(tableCell.ColumnIndex);
            }
            this.ColumnEditActivated?.Invoke(this, new AccessControlLevelEditEventArgs(tableCell.ColumnGuid, columnName, tableCell.CellValue, tableCell.ColumnIndex));

        }
    }
}
