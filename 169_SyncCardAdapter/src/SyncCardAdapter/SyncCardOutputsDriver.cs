/*
 * Drives twelve Sync Card general-purpose outputs: the base class holds the output states and
 * calls UpdateHardware, which records them and passes them to the adapter's current Sync card, if
 * any. PrintStatus writes those states and the routing details to the console.
 */
using System;
using System.Diagnostics;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SyncCardAdapter
{
    /// <summary>
    /// Implementation of the GPIO driver for the Sync Card engine.
    /// </summary>
    internal sealed class SyncCardOutputsDriver : OutputDriverBase
    {
        #region Constants

        public const int OutputCount = 12;

        #endregion

        #region Fields

        /// <summary>
        /// Stays null until UpdateHardware first runs, and PrintStatus then prints "Nothing sent".
        /// </summary>
        private GpioCollection lastSentStates;
        private readonly PRIRORA.SyncCardAdapterLib.SyncCardAdapter adapter;

        #endregion

        #region Construction

        public SyncCardOutputsDriver(PRIRORA.SyncCardAdapterLib.SyncCardAdapter syncCardAdapter)
            : base(OutputCount)
        {
            // UpdateHardware reads adapter without its own null check.
            PriroraAssert.Assert(syncCardAdapter != null);

            adapter = syncCardAdapter;
        }

        #endregion

        #region Methods

        #region Trace

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("SyncCardAdapterLib.Gpio.OutputsDriver", SourceLevels.Information);

        #endregion

        #region MultiGpioIO

        public override int Index
        {
            get { return 1; }
        }

        #endregion

        #region GpioDriverBase

        protected override void UpdateHardware()
        {
            trace.TraceInformation(string.Format("Updating Sync card GPO states with {0}", States));

            // The states are stored before the null-conditional call, so they are kept even when
            // SyncCard is null and nothing is sent.
            lastSentStates = States;
            adapter.SyncCard?.SendGpiOutputStates(lastSentStates);
        }
        #endregion

        #region Helpers

        public void PrintStatus(string indent)
        {
            Console.WriteLine(string.Format("{0}Index: {1}", indent, Index));
            Console.WriteLine(string.Concat(indent, "Route name: ", RouteName));
            Console.WriteLine(string.Format("{0}Routing point: {1}", indent, RoutingPoint));
            Console.WriteLine(string.Concat(indent, "Last sent states: ", lastSentStates?.ToString() ?? "Nothing sent"));
            // Prints this object through its ToString, next to the last sent states.
            Console.WriteLine(string.Format("{0}States: {1}", indent, this));
        }

        #endregion

        #endregion
    }
}
