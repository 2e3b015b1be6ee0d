/*
 * Converts between PatchLoader objects and six-column CSV rows laid out as Header. ToRows emits
 * Header first and then one row per patch. FromRows skips any row equal to Header, rebuilds the
 * rest, and traces and drops rows whose cell count is not six.
 */
using PRIRORA.PatchRouting;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace PatchRouting
{
    internal class PatchDataSerializer : IVersioned
    {
        private static readonly SeverityTraceSource trace
            = new SeverityTraceSource(
                name: "RouteDataReaderWriter");
        private static readonly string[] Header = new string[] {
                "Ch #", "Ch Leg", "Ch Name",
                "Input A Device", "Input A Route",
                "Device Type"
        };
        private static readonly int ColumnCount = Header.Length;

        public Version Version
            => new Version(
                major: 1,
                minor: 0,
                build: 0,
                revision: 0);


        private static IEnumerable<string> ToRow(PatchLoader patch)
        {
            // A patch without a source writes three empty cells, keeping every row six cells wide.
            return new string[] {
                patch.Destination.Id,
                patch.Destination.Index,
                patch.Destination.Name,
                patch.Source == null
                    ? string.Empty
                    : patch.Source.Name,
                patch.Source == null
                    ? string.Empty
                    : patch.Source.Id,
                patch.Source == null
                    ? string.Empty
                    : patch.Source.Type
            };
        }

        private static PatchLoader FromRow(string[] row)
        {
            int rowLen = row.Length;
            if (rowLen != ColumnCount)
            {
                trace.TraceEvent(
                    eventType: TraceEventType.Error,
                    id: 0,
                    format: "Row Data incorrect length ({0} instead of {1})",
                    args: new object[] { rowLen, ColumnCount });
                return null;
            }
            string number = row[0];
            string leg = row[1];
            string chName = row[2];
            // Cell 3 holds the source name and cell 4 its id, matching ToRow, while PatchSource
            // takes the id first.
            string srcId = row[4];
            string srcName = row[3];
            string srcType = row[5];


            // A source is always built, even from three empty cells, so each returned loader is
            // given a non-null PatchSource.
            return new PatchLoader(
                new PatchDestination(number, leg, chName),
                new PatchSource(srcId, srcName, srcType));
        }

        public IEnumerable<string[]> ToRows(IEnumerable<PatchLoader> patches)
        {
            var rows = new List<string[]>();
            rows.Add(Header);
            foreach (var pd in patches)
                rows.Add(ToRow(pd).ToArray());
            return rows;
        }

        public IEnumerable<PatchLoader> FromRows(string[][] rows)
        {
            var patches = new List<PatchLoader>();
            foreach (string[] row in rows)
            {
                // Header detection compares every cell, so a header row anywhere in the range is
                // skipped, not only the first.
                if (!row.SequenceEqual(Header))
                {
                    var pd = FromRow(row);
                    if (pd == null)
                        trace.TraceEvent(
                            TraceEventType.Error,
                            0,
                            "Row Data not valid (\"{0}\")",
                            string.Join(
                                ",",
                                row));
                    else
                        patches.Add(pd);
                }
            }
            return patches;
        }
    }
}
