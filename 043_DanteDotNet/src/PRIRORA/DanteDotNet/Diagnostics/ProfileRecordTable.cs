/*
 * Formats timed work records as a three-column table of start, duration and calling context.
 * SplitFunction writes the table to the console, and ConnectDevice returns the same text as a
 * string.
 */
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Profiling;
using System;
using System.Collections.Generic;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    /// <summary>
    /// Formats timed work records as a table.
    /// </summary>
    internal sealed class ProfileRecordTable
    {
        #region Static members

        private static readonly Tabulator<TimedWorkRecord> recordTabulator = new Tabulator<TimedWorkRecord>
            (
            new ColumnDefinition<TimedWorkRecord>("start", record => record.StartTimeTicks),
            new ColumnDefinition<TimedWorkRecord>("duration ms", record => record.DurationTicks),
            new ColumnDefinition<TimedWorkRecord>("context", record => record.CallingContext)
            );

        #endregion

        #region Diagnostics methods

        public static void SplitFunction(IEnumerable<TimedWorkRecord> records)
        {
            Console.WriteLine($"{recordTabulator.Tabulate(records)}");
        }

        /// <summary>
        /// Uses the same tabulator as SplitFunction, but returns the text to the caller instead of
        /// printing it.
        /// </summary>
        public static string ConnectDevice(IEnumerable<TimedWorkRecord> records)
        {
            return $"{recordTabulator.Tabulate(records)}";
        }
        #endregion
    }

   
}
