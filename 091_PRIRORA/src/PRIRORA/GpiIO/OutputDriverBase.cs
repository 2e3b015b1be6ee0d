using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.GpiIO
{
    /// <summary>
    /// Represents a generic driver with GPO output lines. Can be routed to other drivers, or added to
    /// the global node routing table so that outputs can be driven by GPI sources.
    /// </summary>
    public abstract class OutputDriverBase : MultiGpiStatesIO<GpoStatesEventArgs>, IGpiDest
    {
        /// <summary>
        /// Lock object to synchronize changes to driver hardware as one operation.
        /// </summary>
        private readonly object _hardwareLock = new object();

        private readonly GpioCollection _resetStates;
        private SourceSummer<IGpiSource, GpiInputEventArgs> _sourceSummer;

        /// <summary>
        /// Derived classes implement this to set the driver states.
        /// </summary>
        protected abstract void UpdateHardware();

        protected OutputDriverBase(int stateCount)
            : base(stateCount)
        {
            // Zero is allowed and gives a driver with no output states.
            PriroraAssert.Assert(stateCount >= 0);

            // Built once here and reused by every ResetAll call.
            this._resetStates = CreateLowStates(stateCount);

            this.SourceSummer = new GpiSourceSummer();
            // From here on, activity from any routed source is applied to the outputs through
            // ApplySourceActivity.
            this.SourceSummer.DetectedActivity +=
                this.OnSummerDetectedActivity;
        }
        
        /// <summary>
        /// Creates a collection of the given number of states, all low.
        /// </summary>
        /// <param name="stateCount"></param>
        /// <returns></returns>
        private static GpioCollection CreateLowStates(int stateCount)
        {
            // Numbers start at 1, so a count of 3 gives states 1, 2 and 3, all low.
            return new GpioCollection(
                Enumerable.Range(1, stateCount).Select(number => new Gpio(number, Gpio.State.NotSet)).ToList());
        }

        /// <summary>
        /// Defines the summation methodology (OR or AND) for driving this GpoIO.
        /// </summary>
        public SourceSummer<IGpiSource, GpiInputEventArgs> SourceSummer
        {
            get { return this._sourceSummer; }
            private set { this._sourceSummer = value; }
        }
        /// <summary>
        /// Event raised when the output states change.
        /// </summary>
        public event EventHandler<GpiInputEventArgs> DetectedActivity;
        
        /// <summary>
        /// Raises the DetectedActivity event.
        /// </summary>
        private void OnDetectedActivity(GpiInputEventArgs args)
        {
            var hardwareActivity = this.DetectedActivity;
            if (hardwareActivity != null)
                hardwareActivity(this, args);
        }
        
        /// <summary>
        /// Resets the GpioIO states to all false, and resets drivers to reflect the states.
        /// </summary>
        public void ResetAll()
        {
            this.ApplyStates(this._resetStates);
        }
        /// <summary>
        /// Sets the outputs from a GPO message.
        /// </summary>
        /// <param name="output"></param>
        public void SendGpioMessage(GpoCollection output)
        {
            // Every status other than Off maps to Set; only Off maps to NotSet.
            var gpiStates = output.GpoList.Select(gpo => new Gpio(gpo.Number, gpo.Status != Gpo.State.Off ? Gpio.State.Set : Gpio.State.NotSet)).ToList();

            this.ApplyStates(new GpioCollection(gpiStates));
        }
        /// <summary>
        /// Reapply GpoIO states to driver outputs, with no change.
        /// </summary>
        public void ReapplyStates()
        {
            // Raises StatesChanged even though nothing changed, so listeners get the current
            // states again.
            lock (this._hardwareLock)
            {
                this.UpdateHardware();
                this.OnStatesChanged(new GpoStatesEventArgs(this.States));
            }
        }
        /// <summary>
        /// Updates one output from the activity of a routed source.
        /// </summary>
        /// <param name="destLeg"></param>
        /// <param name="activity"></param>
        /// <param name="sourceLeg"></param>
        private void ApplySourceActivity(int destLeg, GpiCollection activity, int sourceLeg)
        {
            PriroraAssert.Assert(activity != null);

            // The hardware lock keeps the read, update, hardware write and events as one step
            // against other callers.
            lock (this._hardwareLock)
            {
                // assemble a set of the new output state
                var updatedGpoStates = this.States.GpioList.ToList();

                // update from source state, and make sure driver is set now to this union-ed state
                var controlNumber = sourceLeg + 1;
                var m = updatedGpoStates.UpdateAtIndexFromActivity(destLeg, activity, controlNumber);
                // A null result means no change, so the hardware is not touched and no events are
                // raised.
                if (m == null)
                    return;

                this.OverwriteAllStates(updatedGpoStates);
                // The stored states are overwritten first because UpdateHardware reads them.
                this.UpdateHardware();
                this.OnStatesChanged(new GpoStatesEventArgs(this.States));

                // DetectedActivity carries only the changed states, not the full output set.
                this.OnDetectedActivity(new GpiInputEventArgs(new GpiCollection(m)));
            }
        }
        /// <summary>
        /// Applies the given states to the outputs.
        /// </summary>
        /// <param name="states"></param>
        private void ApplyStates(GpioCollection states)
        {
            PriroraAssert.Assert(states != null);

            lock (this._hardwareLock)
            {
                // assemble a set of the new output state
                var updatedGpoStates = this.States.GpioList.ToList();

                // update from source input state, and make sure driver is set now to that state
                var changes = updatedGpoStates.UpdateFrom(states.GpioList);
                // Nothing changed, so the hardware write and both events are skipped.
                if (changes.Count == 0)
                    return;

                this.OverwriteAllStates(updatedGpoStates);
                this.UpdateHardware();
                this.OnStatesChanged(new GpoStatesEventArgs(this.States));

                this.OnDetectedActivity(new GpiInputEventArgs(new GpiCollection(changes)));
            }
        }

        /// <summary>
        /// Handles the DetectedActivity event of the Sum control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">The <see cref="LegActivityEventArgs{InputData}"/> instance containing the event data.</param>
        private void OnSummerDetectedActivity(object sender, LegActivityEventArgs<GpiInputEventArgs> args)
        {
            // The summer must deliver a GpiCollection; other data types fail the assert.
            var activity = args.Activity.Data as GpiCollection;
            PriroraAssert.Assert(activity != null);
            var source = args.SourceLeg;
            var outgoingDevice = args.DestLeg;

            this.ApplySourceActivity(outgoingDevice, activity, source);
        }
        string IRoutable.RouteName
        {
            get { return "Output"; }
        }

        RoutingAssignerArgs.RoutingPoint IRoutable.RoutingPoint
        {
            get { return RoutingAssignerArgs.RoutingPoint.OutputSignalDest; }
        }
        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents this instance.</returns>
        public override string ToString()
        {
            return "GPI Output: " + base.ToString();
        }
        /// <summary>
        /// Unregisters from GPI sum/source events and ask drivers to clean themselves up.
        /// </summary>
        /// <param name="canDisposeOfManagedResources"></param>
        protected override void Dispose(bool canDisposeOfManagedResources)
        {
            try
            {
                if (canDisposeOfManagedResources)
                {
                    // Unsubscribe before disposing so no activity is applied while the summer is
                    // torn down.
                    var source = this.SourceSummer;
                    if (source != null)
                    {
                        source.DetectedActivity -= this.OnSummerDetectedActivity;
                        source.Dispose();
                    }
                    this.SourceSummer = null;
                }
            }
            finally
            {
                // Runs even if unsubscribing or disposing the summer throws.
                base.Dispose(canDisposeOfManagedResources);
            }
        }
    }
}
