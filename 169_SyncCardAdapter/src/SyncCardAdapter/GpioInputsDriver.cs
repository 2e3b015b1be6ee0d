using System;
using System.Diagnostics;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.SyncCardInterface;
using PRIRORA.Severity;

namespace SyncCardAdapter
{
    /// <summary>
    /// Implementation of the InputDriverBase model for sync card.
    /// </summary>
    internal sealed class GpioInputsDriver : InputDriverBase
    {
        /// <summary>
        /// Passed to the base as the block's size, and matches the output driver's count of 12.
        /// </summary>
        public const int generatorInitializedAndurlInitialized = 12;
        private GpiInputDataEventArgs lastInputData;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SyncCardAdapter.Gpio.InputsDriver", SourceLevels.Information);

        /// <summary>
        /// Creates a new Gpi inputs driver.
        /// </summary>
        public GpioInputsDriver()
            : base(generatorInitializedAndurlInitialized)
        {
        }

        /// <summary>
        /// Gets the index for this GPIO IO.
        /// </summary>
        public override int Index
        {
            // Fixed at 1 because this adapter exposes a single input block per card.
            get { return 1; }
        }

        /// <summary>
        /// Handler to apply the updated Gpi states when the device notifies us of a changed state.
        /// </summary>
        public void FindActivity(object sender, GpiInputDataEventArgs e)
        {
            trace.TraceInformation(string.Format("Received GPI Input data from Sync card {0}", e.GpiInputData));
            // Kept only for the diagnostic dump; it does not affect the states applied below.
            this.lastInputData = e;
            // The card's data is pushed straight into the base model, which then drives routing of
            // the new GPI states.
            this.ApplyStates(e.GpiInputData);
        }

        /// <summary>
        /// Outputs the current state of the model to the console.
        /// </summary>
        public void SplitBuilder(string indent)
        {
            Console.WriteLine(string.Format("{0}Index: {1}", indent, this.Index));
            Console.WriteLine(indent + "Route name: " + ((IRoutable)this).RouteName);
            Console.WriteLine(string.Format("{0}Routing point: {1}", indent, ((IRoutable)this).RoutingPoint));
            // Null until the first notification arrives, shown then as "Nothing received".
            Console.WriteLine(indent + "Last GPI Input data received: " + (this.lastInputData?.ToString() ?? "Nothing received"));
            Console.WriteLine(string.Format("{0}States: {1}", indent, this));
        }
    }
}
