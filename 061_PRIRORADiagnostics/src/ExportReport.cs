/*
 * Keeps an ordered list of named callbacks and, on a dump, runs each one so that its console
 * output appears between separator lines built from '$' and '#' characters. Callbacks are added
 * under a lock and copied out under the same lock before they run. Construction registers a
 * "DumpInfo" command at the "ExportReport" level of the shared interpreter, and that command just
 * runs the dump. An optional wait action, set separately, runs after the closing line.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Collects information actions and dumps their output to the terminal for the export report
    /// </summary>
    public class ExportReport : Singleton<ExportReport>
    {
        /// <summary>
        /// Pairs a callback with the heading printed above its output.
        /// </summary>
        private class InfoActionEntry
        {
            private readonly Action _infoAction;
            private readonly string _infoName;

            /// <summary>
            /// Stores the callback together with the name shown above its output
            /// </summary>
            public InfoActionEntry(string infoName, Action infoAction)
            {
                _infoName = infoName;
                _infoAction = infoAction;
            }

            public Action InfoAction => _infoAction;

            public string InfoName => _infoName;
        }

        /// <summary>
        /// Width of the separator lines written around the dump
        /// </summary>
        private const int ReportLineLength = 90;

        /// <summary>
        /// The registered information actions, called in order when the information is dumped
        /// </summary>
        private readonly List<InfoActionEntry> _infoActionList;

        /// <summary>
        /// Called after the dump, to wait for the output to be flushed
        /// </summary>
        private Action _waitForOutputAction;

        public ExportReport()
        {
            _infoActionList = new List<InfoActionEntry>();
            AllocateRegistry();
        }

        public void RegisterInfoAction(string infoName, Action infoAction)
        {
            lock (_infoActionList)
            {
                _infoActionList.Add(new InfoActionEntry(infoName, infoAction));
            }
        }

        public void RegisterWaitForOutputAction(Action waitForOutputAction)
        {
            // Only one wait action is kept, so a later registration replaces the earlier one.
            _waitForOutputAction = waitForOutputAction;
        }
        
        public void CallInfoActions()
        {
            // Copying the entries under the lock and running them outside it means a callback that
            // registers another entry does not change the list being enumerated. The new entry is
            // only run by the next dump.
            var localCopy = new List<InfoActionEntry>();
            lock (_infoActionList)
            {
                localCopy.AddRange(_infoActionList);
            }

            Console.WriteLine(
                StarCrossSpaceAndCenter(ReportLineLength, '$', $"EXPORT REPORT INFO DUMP"));
            foreach (InfoActionEntry info in localCopy)
            {
                Console.WriteLine(
                    StarCrossSpaceAndCenter(ReportLineLength, '#', info.InfoName));
                // A callback that throws ends the dump here, so the closing lines and the wait
                // action are skipped.
                info.InfoAction();
                Console.WriteLine(StarCrossSpaceAndCenter(ReportLineLength, '#', null));
            }
            Console.WriteLine(
                StarCrossSpaceAndCenter(ReportLineLength, '$', "EXPORT REPORT INFO DUMP COMPLETE"));

            _waitForOutputAction?.Invoke();
        }

        /// <summary>
        /// Example with lineLength 90 and the 23-character heading "EXPORT REPORT INFO DUMP": (90 -
        /// 23 - 2) / 2 = 32 fill characters go on each side, giving 32 + 1 + 23 + 1 + 32 = 89
        /// characters, and one more fill character brings the line to 90. A 24-character heading
        /// gives exactly 90 with no extra. A null center gives a full line of fill characters.
        /// </summary>
        private string StarCrossSpaceAndCenter(int lineLength, char spaceChar, string center = null)
        {
            if (center != null && center.Length > lineLength)
            {
                return center.Substring(0, lineLength);
            }
            if (center == null)
            {
                return new string(spaceChar, lineLength);
            }
            var spaces = new string(spaceChar, (lineLength - center.Length - 2) / 2);
            var sb = $"{spaces} {center} {spaces}";
            if (sb.Length < lineLength)
            {
                sb = $"{sb}{spaceChar}";
            }
            return sb;
        }
        
        private void AllocateRegistry()
        {
            // Runs from the constructor, so the DumpInfo command exists as soon as the singleton
            // is created.
            var ei = Singleton<Interp>.Instance.FindOrAddLevel("ExportReport", "The Export Report Commands.");
            ei.AddCmd(new Cmd("DumpInfo", "Dump some useful information to the terminal", CmdDumpInfo));
        }
        
        private void CmdDumpInfo()
        {
            CallInfoActions();
        }
    }
}
