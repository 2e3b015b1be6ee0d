/*
 * Prints a table of Dante browsing activity counters and shows how they changed since the previous
 * print. Each call takes the browser's current ActivitySnapshot and subtracts the one stored on
 * the previous call. If that difference shows any activity, it prints rows for current, last and
 * difference; otherwise, and on the first call, it prints only the current row. The stored
 * snapshot is then replaced by the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp.OutputFormatting;

namespace PRIRORA.DanteDotNet.Diagnostics.Browsing
{
    public sealed class SummaryPrinter
    {
        /// <summary>
        /// Declaration order sets row order, since rows are sorted by this label before tabulating.
        /// </summary>
        private enum SnapshotLabel { Current, Last, Difference }

        private ActivitySnapshot lastSnapshot;
        private readonly object syncRoot = new object();
        

        public SummaryPrinter()
        {

        }


        public void PrintSummaryToConsole()
        {
            // The lock makes reading, comparing and replacing lastSnapshot a single step per call,
            // so concurrent calls on one printer cannot diff against the same previous snapshot or
            // interleave their output.
            lock (syncRoot)
            {
                Console.WriteLine($"Dante browsing summary (browsing start time: {DanteAPI.Browser.BuildTime}).");

                var current = DanteAPI.Browser.ActivitySnapshot;
                var labelledSnapshots = new Dictionary<ActivitySnapshot, SnapshotLabel> { { current, SnapshotLabel.Current } };

                if (lastSnapshot != null)
                {
                    var diff = current.Subtract(lastSnapshot);
                    if (diff.AnyActivity)
                    {
                        labelledSnapshots.Add(lastSnapshot, SnapshotLabel.Last);
                        labelledSnapshots.Add(diff, SnapshotLabel.Difference);
                    }
                }

                var tabulator = new Tabulator<ActivitySnapshot>(
                    new ColumnDefinition<ActivitySnapshot>(string.Empty,  x => labelledSnapshots[x]),
                    new ColumnDefinition<ActivitySnapshot>("time",   x => x.Timestamp.TimeOfDay),
                    new ColumnDefinition<ActivitySnapshot>("net",   x => x.NetworkChangeCount),
                    new ColumnDefinition<ActivitySnapshot>("nodes",   x => x.NodeChangeCount),
                    new ColumnDefinition<ActivitySnapshot>("adds",  x => x.NodeAdditionCount),
                    new ColumnDefinition<ActivitySnapshot>("mods",   x => x.NodeModificationCount),
                    new ColumnDefinition<ActivitySnapshot>("rems",   x => x.NodeRemovalCount),
                    new ColumnDefinition<ActivitySnapshot>("socks", x => x.SocketsChangeCount));

                Console.WriteLine(tabulator.Tabulate(labelledSnapshots.OrderBy(x => x.Value).Select(x => x.Key), false));

                // Replaced even when nothing changed, so the next difference covers only the
                // interval since this call.
                lastSnapshot = current;
            }

        }
        
    }


    
}
