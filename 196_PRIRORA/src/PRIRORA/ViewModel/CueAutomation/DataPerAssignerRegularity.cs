/*
 * Wraps an assigner regularity as a row, with a Hashtable of per-column state keyed by
 * AutoSection. The plain variant copies one bool per column. The scene variant copies each
 * column's int-keyed bool map into a SortedList, so button states come out in key order. Both
 * constructors copy entries out of the dictionaries they are given, so later changes to those
 * dictionaries do not reach the row.
 */
using System.Collections;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    public class BaseDataPerAssignerRegularity
    {
        protected AssignerRegularity _row;
        /// <summary>
        /// Values are bools in DataPerAssignerRegularity and SortedList&lt;int,bool&gt; in
        /// SceneDataPerAssignerRegularity, so readers must cast to match the variant.
        /// </summary>
        protected Hashtable _columnsState;

        public BaseDataPerAssignerRegularity(AssignerRegularity assignerRegularity)
        {
            _row = assignerRegularity;
            _columnsState = new Hashtable();            
        }


        public AssignerRegularity GetRow
        {
            get { return _row; }
        }

        public Hashtable GetColumnsState
        {
            get { return _columnsState; }
        }
    }

    public class DataPerAssignerRegularity : BaseDataPerAssignerRegularity
    {
        public DataPerAssignerRegularity(AssignerRegularity assignerRegularity, Dictionary<AutoSection, bool> columnState)
            : base(assignerRegularity)
        {
            foreach (KeyValuePair<AutoSection, bool> column in columnState)
                _columnsState.Add(column.Key, column.Value);
        }
    } 

    public class SceneDataPerAssignerRegularity : BaseDataPerAssignerRegularity
    {
        public SceneDataPerAssignerRegularity(AssignerRegularity assignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>> columnState)
            : base(assignerRegularity)
        {
            foreach (KeyValuePair<AutoSection, Dictionary<int, bool>> column in columnState)
            {
                SortedList<int,bool> buttons = new SortedList<int, bool>();
                foreach (KeyValuePair<int, bool> button in column.Value)
                    buttons.Add(button.Key, button.Value);

                _columnsState.Add(column.Key, buttons);
            }           
        }
    }
}
