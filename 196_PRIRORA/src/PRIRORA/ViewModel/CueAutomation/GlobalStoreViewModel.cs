/*
 * Applies bulk set, reset and toggle operations to the store filter grid, either over chosen
 * columns for every row or over every column of chosen rows. Each cell goes through SetCommand, so
 * one event is sent per row and column pair. Toggles send the inverse of the row's stored state. A
 * null list does nothing, but StoreData must already hold a snapshot, because looping over null
 * throws.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.CueAutomation
{
    public class GlobalStoreViewModel : GlobalFilterViewModel
    {
        public GlobalStoreViewModel()
            : base()
        {
        }

        /// <summary>
        /// Sets Store before executing the command, because the command handler reads that field
        /// when it builds the event.
        /// </summary>
        protected override void SetGlobalCommand(bool action)
        {
            base.Store = action;
            base.SetGlobalStoreCommand.Execute(null);
        }

        /// <summary>
        /// Sends for every listed column on every row, even if a row lacks it. For example, three
        /// rows and one column send three events, each with true.
        /// </summary>
        public void SetColumn(List<AutoSection> columns)
        {
            if (columns != null)
            {
                foreach (DataPerAssignerRegularity data in StoreData)
                {
                    foreach (AutoSection column in columns)
                        SetCommand(data.GetRow, column, true);
                }
            }
        }

        public void ResetColumn(List<AutoSection> columns)
        {
            if (columns != null)
            {
                foreach (DataPerAssignerRegularity data in StoreData)
                {
                    foreach (AutoSection column in columns)
                        SetCommand(data.GetRow, column, false);
                }
            }
        }

        /// <summary>
        /// Rows without the column are skipped. The stored state updates only when a new snapshot
        /// arrives, so a second toggle before then repeats the same value.
        /// </summary>
        public void ToggleColumn(List<AutoSection> columns)
        {
            if (columns != null)
            {
                foreach (DataPerAssignerRegularity data in StoreData)
                {
                    foreach (AutoSection column in columns)
                    {
                        if (data.GetColumnsState.ContainsKey(column))
                            SetCommand(data.GetRow, column, !(bool)data.GetColumnsState[column]);
                    }
                }
            }
        }

        /// <summary>
        /// Only rows whose regularity is in the list are touched, and each gets every column it
        /// already holds.
        /// </summary>
        public void SetRow(List<AssignerRegularity> rows)
        {
            if (rows != null)
            {
                foreach (DataPerAssignerRegularity data in StoreData)
                {
                    if (rows.Contains(data.GetRow))
                    {
                        foreach (AutoSection column in data.GetColumnsState.Keys)
                            SetCommand(data.GetRow, column, true);
                    }
                }
            }
        }

        public void ResetRow(List<AssignerRegularity> rows)
        {
            if (rows != null)
            {
                foreach (DataPerAssignerRegularity data in StoreData)
                {
                    if (rows.Contains(data.GetRow))
                    {
                        foreach (AutoSection column in data.GetColumnsState.Keys)
                            SetCommand(data.GetRow, column, false);
                    }
                }
            }
        }

        /// <summary>
        /// Unboxes each stored value as bool, which matches rows built by DataPerAssignerRegularity
        /// from a snapshot.
        /// </summary>
        public void ToggleRow(List<AssignerRegularity> rows)
        {
            if (rows != null)
            {
                foreach (DataPerAssignerRegularity data in StoreData)
                {
                    if (rows.Contains(data.GetRow))
                    {
                        foreach (AutoSection column in data.GetColumnsState.Keys)
                            SetCommand(data.GetRow, column, !(bool)data.GetColumnsState[column]);
                    }
                }
            }
        }
    }
}
