using System;
using System.Diagnostics;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.SyncCardAdapterLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace SyncCardAdapter
{
    /// <summary>
    /// Implementation of the OutputDriverBase model for sync card.
    /// </summary>
    internal sealed class GpioOutputsDriver : OutputDriverBase
    {
        /// <summary>
        /// Passed to the base as the block's size, and matches the input driver's count of 12.
        /// </summary>
        public const int windowCollectionAndurlInitialized = 12;
        private GpioCollection lastSentStates;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SyncCardAdapterLib.Gpio.OutputsDriver", SourceLevels.Information);
        private readonly PRIRORA.SyncCardAdapterLib.SyncCardAdapter sync;

        /// <summary>
        /// Creates a new Gpio Outputs driver that uses the wrapper object.
        /// </summary>
        /// <param name="sync"> The sync card wrapper instance. </param>
        public GpioOutputsDriver(PRIRORA.SyncCardAdapterLib.SyncCardAdapter sync)
            : base(windowCollectionAndurlInitialized)
        {
            PriroraAssert.Assert(sync != null);
            this.sync = sync;
        }

        /// <summary>
        /// Gets the index for this GPIO IO.
        /// </summary>
        public override int Index
        {
            // Fixed at 1 because this adapter exposes a single output block per card.
            get { return 1; }
        }

        /// <summary>
        /// Updates the device with new Gpo states.
        /// </summary>
        protected override void UpdateHardware()
        {
            trace.TraceInformation(string.Format("Updating Sync card GPO states with {0}", this.States));
            // Recorded before sending, so the dump shows the last attempted states even when no
            // card is attached.
            this.lastSentStates = this.States;
            // When the wrapper has no card, the send is skipped silently and the states are only
            // kept locally.
            this.sync.SyncCard?.SendGpiOutputStates(this.lastSentStates);
        }

        /// <summary>
        /// Outputs the current state of the model to the console.
        /// </summary>
        public void SplitBuilder(string indent)
        {
            Console.WriteLine(string.Format("{0}Index: {1}", indent, this.Index));
            Console.WriteLine(indent + "Route name: " + ((IRoutable)this).RouteName);
            Console.WriteLine(string.Format("{0}Routing point: {1}", indent, ((IRoutable)this).RoutingPoint));
            // Null until the base first asks for a hardware update, shown then as "Nothing sent".
            Console.WriteLine(indent + "Last sent states: " + (this.lastSentStates?.ToString() ?? "Nothing sent"));
            Console.WriteLine(string.Format("{0}States: {1}", indent, this));
        }
    }
}
