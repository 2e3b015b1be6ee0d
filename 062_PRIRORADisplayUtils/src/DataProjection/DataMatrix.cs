/*
 * Holds a table of values as rows. Each row is labelled by a Y axis entry, and each position
 * within a row by an X axis entry. Whole rows or columns can be picked out by their entries.
 * Entries are found with List.IndexOf, and AxisEntry does not override Equals, so a lookup only
 * matches the same entry instances that were given to the constructor. The grouped constructor
 * keeps the groups as well as the flattened rows. GroupedData stays null when the plain
 * constructor is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils.DataProjection
{
    public class DataMatrix
    {
        private readonly IEnumerable<IGroupedData>[] _GroupedData;
        private readonly object[][] _Rows;
        private readonly List<AxisEntry> _XAxisEntries;
        private readonly List<AxisEntry> _YAxisEntries;

        public DataMatrix(IEnumerable<IEnumerable<object>> dataPoints, IEnumerable<AxisEntry> xAxisEntries,
            IEnumerable<AxisEntry> yAxisEntries)
        {
            _Rows = dataPoints.Select(p => p.ToArray()).ToArray();
            _XAxisEntries = xAxisEntries.ToList();
            _YAxisEntries = yAxisEntries.ToList();

            // Only the number of rows is checked against the Y entries. Row lengths are not
            // compared with the number of X entries.
            if (_Rows.Length != _YAxisEntries.Count)
            {
                throw new ArgumentException("Y axis entry count is not compatible with data provided", "yAxisEntries");
            }
        }

        /// <summary>
        /// The chained constructor runs first and joins each row's groups into one plain row. For
        /// example, groups [a, b] and [c] become the row [a, b, c]. The grouped input is then
        /// enumerated a second time to keep the groups.
        /// </summary>
        public DataMatrix(IEnumerable<IEnumerable<IGroupedData>> groupedDataPoints, IEnumerable<AxisEntry> xAxisEntries,
            IEnumerable<AxisEntry> yAxisEntries) : this(groupedDataPoints.Select(p => p.SelectMany(x => x)), xAxisEntries,
            yAxisEntries)
        {
            _GroupedData = groupedDataPoints.ToArray();
        }

        public IEnumerable<IEnumerable<object>> Data
        {
            get { return _Rows; }
        }

        public IEnumerable<IEnumerable<IGroupedData>> GroupedData
        {
            get { return _GroupedData; }
        }

        public IEnumerable<AxisEntry> XAxisEntries
        {
            get { return _XAxisEntries; }
        }

        public IEnumerable<AxisEntry> YAxisEntries
        {
            get { return _YAxisEntries; }
        }

        public IEnumerable<object> SelectDataInRows(IEnumerable<AxisEntry> yAxisEntries)
        {
            // The result is lazy and is built again on each enumeration. Entries that are not
            // found (index -1) are dropped. Rows come out in the order of the given entries, and a
            // repeated entry repeats its row.
            return yAxisEntries
                .Select(YAxisEntryIndex)
                .Where(x => !x.Equals(-1)) //Select all indexes that exist
                .Select(SelectDataInIndexedRow) //Select rows at all those indexes
                .SelectMany(index => index); //Select all data in those rows
        }

        public IEnumerable<object> SelectDataInColumns(IEnumerable<AxisEntry> xAxisEntries)
        {
            // Values are read column by column. For example, entries for columns 2 and then 0 over
            // two rows give r0[2], r1[2], r0[0], r1[0].
            return xAxisEntries
                .Select(XAxisEntryIndex)
                .Where(x => !x.Equals(-1)) //Select all indexes that exist
                .Select(SelectAllDataInIndexedColumn) //Select data from column at index
                .SelectMany(index => index); //Select all data from indexes provided
        }

        private int YAxisEntryIndex(AxisEntry entry)
        {
            return _YAxisEntries.IndexOf(entry);
        }

        private object[] SelectDataInIndexedRow(int index)
        {
            return _Rows[index];
        }

        private int XAxisEntryIndex(AxisEntry entry)
        {
            return _XAxisEntries.IndexOf(entry);
        }

        private IEnumerable<object> SelectAllDataInIndexedColumn(int index)
        {
            return _Rows.Select(row => row[index]);
        }
    }
}
