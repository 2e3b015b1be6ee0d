/*
 * Extension methods that find and copy parts of a parsed CSV. FindSection gives the inclusive row
 * range after a named header, TryExtractRows copies such a range, and ReadKeyValues reads first
 * cells of the form key=value.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PatchRouting
{
    internal static class CsvDataArrayExtensions
    {
        private static readonly SeverityTraceSource trace
            = new SeverityTraceSource(
                name: "PatchRoutingCsvDataArrayExtension");


        /// <summary>
        /// The range runs from the row after the named header to the row before the next header, or
        /// to the last row if none follows. For example, with [Information] at row 0, a blank at
        /// row 6 and [PatchData] at row 7, Information gives rows 1 to 6. A header on the last row
        /// gives that header row for both bounds.
        /// </summary>
        internal static bool FindSection(
            this CsvDataArray csv, string sectionName,
            out ushort firstRow, out ushort lastRow)
        {
            bool rowFound = false;
            firstRow = lastRow = 0;
            for (ushort i = 0; i < csv.NumRows; i++)
            {
                var row = csv.Data[i];
                if (!rowFound)
                {
                    if (PatchFileInfo.IsSectionHeader(
                        nameString: row[0],
                        idString: sectionName))
                    {
                        // The cap keeps firstRow a valid index when the header is the last row.
                        firstRow = (ushort)Math.Min(val1: i + 1, val2: csv.NumRows - 1);
                        rowFound = true;
                    }
                }
                else if (PatchFileInfo.IsSectionHeader(row[0]))
                {
                    // Max keeps lastRow from falling below firstRow when two headers are adjacent,
                    // so the range is then just the following header row.
                    lastRow = (ushort)Math.Max(val1: i - 1, val2: firstRow);
                    break;
                }
                lastRow = i;
            }
            return rowFound;
        }

        internal static bool TryExtractRows(
            this CsvDataArray csv,
            ushort firstRow, ushort lastRow,
            out string[][] rows)
        {
            rows = null;
            // A start at or beyond NumRows means there are no rows to copy.
            if (csv.NumRows <= firstRow)
            {
                trace.TraceEvent(
                    eventType: TraceEventType.Warning,
                    id: 0,
                    message: "No data in CSV Patch File");
                return false;
            }

            try
            {
                rows = new string[
                    lastRow - firstRow + 1][];
                for (ushort i = firstRow;
                        i <= lastRow;
                        i++)
                {
                    int colNum = csv.Data[i].Length;
                    rows[i - firstRow] = new string[colNum];
                    // Each row is copied with its own length, so rows of differing widths keep
                    // their cell counts. Any exception, such as an index past the data, makes the
                    // method return false.
                    Array.Copy(
                        sourceArray: csv.Data[i],
                        sourceIndex: 0,
                        destinationArray: rows[i - firstRow],
                        destinationIndex: 0,
                        length: colNum);
                }
            }
            catch
            {
                trace.TraceEvent(
                    eventType: TraceEventType.Error,
                    id: 0,
                    message: "Cannot extract CSV Patch Data");
                return false;
            }
            return true;
        }

        internal static IEnumerable<KeyValuePair<string, string>> ReadKeyValues(
            this CsvDataArray csv,
            ushort firstRow,
            ushort lastRow)
        {
            var keyValues = new Dictionary<string, string>();
            for (ushort i = firstRow;
                    i <= lastRow;
                    i++)
            {
                string[] row = csv.Data[i];
                if (row.Length >= 1)
                {
                    // Splits on every '=', so "a=b=c" stores key a with value b. Cells without '='
                    // are skipped, and Dictionary.Add throws on a repeated key.
                    string[] parts = row[0].Split('=');
                    if (parts.Length >= 2)
                        keyValues.Add(parts[0], parts[1]);
                }
            }
            return keyValues;
        }
    }
}
