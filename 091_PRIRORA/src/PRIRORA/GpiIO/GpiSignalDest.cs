namespace PRIRORA.GpiIO
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using PRIRORA.NetworkTypes.GpioLib;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;
    using PRIRORA.RoutingEngine.IO;
    using PRIRORA.UtilsLib;

    /// <summary>
    ///     This class represents an installed Dest for GPIs)
    ///     The <see cref="DetectedActivity" /> and <see cref="StatesChanged" /> events are raised when the GPIO
    ///     States are updated.
    ///     This is intended to be used by a driver to monitor input Dest
    /// </summary>
    public sealed class GpiSignalDest : FixedConfigurationIO, IGpiDest
    {
        /// <summary>
        ///     Instance counter
        /// </summary>
        private readonly int counter;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public GpiSignalDest(int index, int numLegs)
            : base(index, numLegs)
        {
            PriroraAssert.Assert(numLegs >= 0);

            // The UID must be taken before registering, because the registry keys destinations by
            // it.
            this.counter = GpiSignalDestRegistry.Instance.RequestNewUid();
            States = AddAction(numLegs);

            SourceSummer = new GpiSourceSummer();
            SourceSummer.DetectedActivity += GenerateLine;
            GpiSignalDestRegistry.Instance.Register(this);
        }

        private static GpioCollection AddAction(int numLines)
        {
            // Lines are numbered from 1, e.g. three legs give numbers 1, 2, 3, all starting as
            // Unknown so the first real activity always counts as a change.
            return new GpioCollection(Enumerable.Range(1, numLines).Select(a=>new Gpio(a, Gpio.State.Unknown)).ToList());
        }

        public int Uid { get { return this.counter; } }

        /// <summary>
        ///     Gets the destination's current states.
        /// </summary>
        public GpioCollection States
        {
            get;
            private set;
        }

        private event EventHandler<GpoStatesEventArgs> StatesChangedHandler;

        public event EventHandler<GpoStatesEventArgs> StatesChanged
        {
            add { StatesChangedHandler += value; }
            remove { StatesChangedHandler -= value; }
        }

        private void ChangeQueue(GpoStatesEventArgs e)
        {
            if (StatesChangedHandler != null)
                StatesChangedHandler(this, e);
        }
        public SourceSummer<IGpiSource, GpiInputEventArgs> SourceSummer { get; private set; }
        private readonly object previousContainer = new object();

        /// <summary>
        ///     Proces data from the connected leg(s)
        /// </summary>
        private void GenerateLine(object sender, LegActivityEventArgs<GpiInputEventArgs> e)
        {
            // Serialises concurrent leg activity so each update works from the latest States
            // snapshot.
            lock (previousContainer)
            {
                // Works on a copy, so States is only replaced once a change is confirmed and
                // listeners never see a half-updated list.
                var outputs = States.GpioList.ToList();
                var activityGpiList = e.Activity.Data as GpiCollection;
                // Source legs are zero-based; the matching input number is one-based, e.g. leg 0
                // looks for number 1.
                int stateNumberFromZeroIndexInput = e.SourceLeg + 1;

                Gpi inputGpi = outputs.UpdateAtIndexFromActivity(e.DestLeg, activityGpiList, stateNumberFromZeroIndexInput);

                // If no change, just get out now
                if (inputGpi == null)
                    return;

                // States gets a new collection on each change; the collection passed to earlier
                // events is not modified.
                States = new GpioCollection(outputs);
                // States change is raised before the activity event, and both run under the lock,
                // so handlers run while it is held.
                ChangeQueue(new GpoStatesEventArgs(Uid, States));

                AddEditor(new GpiInputEventArgs(new GpiCollection(inputGpi)));
            }
        }

        #region "Input events"

        public event EventHandler<GpiInputEventArgs> DetectedActivity;

        private void AddEditor(GpiInputEventArgs e)
        {
            if (DetectedActivity != null)
                DetectedActivity(this, e);
        }

        #endregion

        #region "IRoutableObject Implementation"

        string IRoutable.RouteName
        {
            get
            {
                return string.Format("{0}", Index);
            }
        }

        RoutingPoint IRoutable.RoutingPoint
        {
            get
            {
                return RoutingPoint.Destination;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                    return;
                // Deregistering first stops the registry from receiving further updates from this
                // destination.
                GpiSignalDestRegistry.Instance.Deregister(Uid);
                var dis = SourceSummer;
                if (dis != null)
                {
                    // Unhooked before disposal so a late activity callback cannot reach a
                    // half-disposed object.
                    dis.DetectedActivity -= this.GenerateLine;
                    dis.Dispose();
                }
                SourceSummer = null;
                StatesChangedHandler = null;
            }
            finally
            {
                base.Dispose(disposing);
            }

        }
    }
}
