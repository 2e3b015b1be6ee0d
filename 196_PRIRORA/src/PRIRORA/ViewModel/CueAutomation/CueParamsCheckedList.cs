/*
 * Keeps static state for the cue list editor that every caller shares: which columns of which cues
 * are checked, which columns are bypassed, per-cue auto-transition and crossfade values, and the
 * indexes of selected cues. A cue must first be registered by unique ID through AddCue, which
 * gives it a CheckedParams entry. Check, uncheck and select calls for an ID that was never added
 * do nothing. CheckCueList removes entries for cues that have disappeared, so call it after the
 * cue list changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    public class CueParamsCheckedList
    {
        /// <summary>
        /// Set by CheckColumnParams and reset to None by UncheckColumnParams.
        /// </summary>
        private static CueElements _checkedColumn = CueElements.None;
        private static readonly List<CueElements> _excepedByOnColumns = new List<CueElements>();
        /// <summary>
        /// Starts as Name, and in this class only the LastChecked setter changes it.
        /// </summary>
        private static CueElements _lastChecked = CueElements.Name;
        /// <summary>
        /// Maps each registered cue's unique ID, boxed as an int, to its CheckedParams.
        /// </summary>
        private static readonly Hashtable _list = new Hashtable();
        /// <summary>
        /// Maps a cue's unique ID to its auto-transition value, and a missing ID reads as zero.
        /// </summary>
        private static readonly Hashtable _previousLog = new Hashtable();
        /// <summary>
        /// Maps a cue's unique ID to its crossfade value, and a missing ID reads as zero.
        /// </summary>
        private static readonly Hashtable _crossfadeList = new Hashtable();
        /// <summary>
        /// Maps a selected cue's list index to its unique ID, kept sorted by index so EditList
        /// enumerates selections in ascending index order.
        /// </summary>
        private static readonly SortedList<int, int> _selectedSceneIndexes = new SortedList<int, int>();
        /// <summary>
        /// Starts at -1, and in this class only the CurrentGroup setter changes it.
        /// </summary>
        private static int _currentGroup = -1;
        private static bool _groupEditAll;

        public static bool GroupEditAll
        {
            get { return _groupEditAll; }
            set { _groupEditAll = value; }
        }

        public static CueElements CheckedColumn
        {
            get { return _checkedColumn; }
            set { _checkedColumn = value; }
        }

        public static CueElements LastChecked
        {
            get { return _lastChecked; }
            set { _lastChecked = value; }
        }

        public static int CurrentGroup
        {
            get { return _currentGroup; }
            set { _currentGroup = value; }
        }

        /// <summary>
        /// Returns the live sorted list rather than a copy, so callers see and can change the
        /// selection directly.
        /// </summary>
        public static SortedList<int, int> EditList
        {
            get { return _selectedSceneIndexes; }
        }

        public static int ListSize
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Returns the live list; AddBypass keeps it free of duplicates.
        /// </summary>
        public static List<CueElements> BypassOnColumns
        {
            get { return _excepedByOnColumns; }
        }

        /// <summary>
        /// Re-adding an existing ID keeps its current checked state instead of resetting it.
        /// </summary>
        public static void AddCue(int uniqueID)
        {
            if (!_list.ContainsKey(uniqueID))
                _list.Add(uniqueID, new CheckedParams());
        }

        public static void AddBypass(CueElements column)
        {
            if (_excepedByOnColumns.Contains(column))
                return;
            _excepedByOnColumns.Add(column);
        }

        /// <summary>
        /// Remove drops only the first match, which is enough because AddBypass never adds a column
        /// twice.
        /// </summary>
        public static void RemoveBypass(CueElements column)
        {
            if (_excepedByOnColumns.Contains(column))
                _excepedByOnColumns.Remove(column);
        }

        /// <summary>
        /// Removes entries whose IDs are missing from idList, and skips the pass entirely when the
        /// two counts are equal. For example, stored {1,2,3} and idList [1,3] removes 2. IDs are
        /// collected first because a Hashtable cannot be changed while its keys are being
        /// enumerated.
        /// </summary>
        public static void CheckCueList(List<int> idList)
        {
            var removeCueLogs = new List<int>();

            if (idList.Count != _list.Count)
            {
                foreach (int uniqueID in _list.Keys)
                {
                    if (!idList.Contains(uniqueID))
                        removeCueLogs.Add(uniqueID);
                }
                foreach (int id in removeCueLogs)
                    _list.Remove(id);
            }
        }

        public static void CheckCueParam(int uniqueID, CueElements element)
        {
            if (_list.ContainsKey(uniqueID))
                ((CheckedParams) _list[uniqueID]).SetElement(element);
        }

        public static void UncheckCueParam(int uniqueID, CueElements element)
        {
            if (_list.ContainsKey(uniqueID))
                ((CheckedParams) _list[uniqueID]).ClearElement(element);
        }

        /// <summary>
        /// Zero removes the entry instead of storing it, because the getter already returns zero
        /// for a missing ID. For example, Set(5, 2.5) then Set(5, 0) leaves no entry, and Get(5)
        /// returns 0.
        /// </summary>
        public static void SetAutoTransitionValue(int uniqueId, double value)
        {
            if (value == 0)
            {
                if (_previousLog.Contains(uniqueId))
                    _previousLog.Remove(uniqueId);
            }
            else
            {
                if (_previousLog.Contains(uniqueId))
                    _previousLog[uniqueId] = value;
                else
                    _previousLog.Add(uniqueId, value);
            }
        }

        /// <summary>
        /// Follows the same rule as the auto-transition setter: zero removes the entry and any
        /// other value is stored or replaced.
        /// </summary>
        public static void SetCrossfadeValue(int uniqueId, double value)
        {
            if (value == 0)
            {
                if (_crossfadeList.Contains(uniqueId))
                    _crossfadeList.Remove(uniqueId);
            }
            else
            {
                if (_crossfadeList.Contains(uniqueId))
                    _crossfadeList[uniqueId] = value;
                else
                    _crossfadeList.Add(uniqueId, value);
            }
        }

        /// <summary>
        /// Returns zero when no value is stored. The unbox is valid because the setter stores only
        /// doubles.
        /// </summary>
        public static double GetAutoTransitionValue(int uniqueId)
        {
            double val = 0;
            if (_previousLog.Contains(uniqueId))
                val = (double)_previousLog[uniqueId];
            return val;
        }

        public static double GetCrossfadeValue(int uniqueId)
        {
            double val = 0;
            if (_crossfadeList.Contains(uniqueId))
                val = (double) _crossfadeList[uniqueId];

            return val;
        }

        /// <summary>
        /// Sets Select on a registered cue and records index to ID. An ID that is already selected
        /// is not added again. A different ID at an index that is already present makes
        /// SortedList.Add throw.
        /// </summary>
        public static void CheckCueSelectParam(int uniqueId, int index)
        {
            if (_list.ContainsKey(uniqueId))
            {
                ((CheckedParams) _list[uniqueId]).SetElement(CueElements.Select);
                if (!_selectedSceneIndexes.ContainsValue(uniqueId))
                    _selectedSceneIndexes.Add(index, uniqueId);
            }
        }

        /// <summary>
        /// Finds the cue's position by value in the sorted list and removes that entry, so the
        /// caller does not need to know the index.
        /// </summary>
        public static void UncheckCueSelectParam(int uniqueId)
        {
            if (_list.ContainsKey(uniqueId))
            {
                ((CheckedParams) _list[uniqueId]).ClearElement(CueElements.Select);
                if (_selectedSceneIndexes.ContainsValue(uniqueId))
                    _selectedSceneIndexes.RemoveAt(_selectedSceneIndexes.IndexOfValue(uniqueId));
            }
        }

        /// <summary>
        /// Empties only the index list; Select flags stored in CheckedParams stay set.
        /// </summary>
        public static void ClearSelectedList()
        {
            _selectedSceneIndexes.Clear();
        }

        /// <summary>
        /// Returns false for a cue that was never registered.
        /// </summary>
        public static bool GetCheckedParam(int uniqueID, CueElements element)
        {
            return _list.ContainsKey(uniqueID) && ((CheckedParams)_list[uniqueID]).IsElementSet(element);
        }

        /// <summary>
        /// Checks the element on every registered cue and records it as the checked column.
        /// </summary>
        public static void CheckColumnParams(CueElements element)
        {
            CheckedColumn = element;

            foreach (CheckedParams val in _list.Values)
                val.SetElement(element);
        }

        /// <summary>
        /// Resets the checked column to None whatever column was checked, then clears the element
        /// on every registered cue.
        /// </summary>
        public static void UncheckColumnParams(CueElements element)
        {
            CheckedColumn = CueElements.None;

            foreach (CheckedParams val in _list.Values)
                val.ClearElement(element);
        }

        /// <summary>
        /// Clears every element except Skip, Active and Select on every cue, so those flags and the
        /// selection survive. CheckedColumn is left unchanged.
        /// </summary>
        public static void UncheckAll()
        {
            foreach (CheckedParams val in _list.Values)
            {
                foreach (CueElements ecolumn in Enum.GetValues(typeof(CueElements)))
                {
                    if (ecolumn != CueElements.Skip && (ecolumn != CueElements.Active && ecolumn != CueElements.Select))
                        val.ClearElement(ecolumn);
                }
            }
        }
    }
}
