namespace PRIRORA.BulkIO
{
    using NetworkTypes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IONet.Domains;
    using UtilsLib;

    /// <summary>
    /// The arguments of a bulk IO device event
    /// </summary>
    public class MadiPortRangeDriverEventArgs : EventArgs
    {
        private readonly MadiPortRangeDriver madiPortRangeDriver;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="madiPortRangeDriver">A bulk IO device event</param>
        public MadiPortRangeDriverEventArgs(MadiPortRangeDriver madiPortRangeDriver)
        {
            this.madiPortRangeDriver = madiPortRangeDriver;
        }

        /// <summary>
        /// A bulk IO device event
        /// </summary>
        public MadiPortRangeDriver MadiPortRangeDriver
        {
            get { return this.madiPortRangeDriver; }
        }
    }



    /// <summary>
    /// Registry for bulk IO device drivers
    /// </summary>
    public class MadiPortRangeDriversRegistry : IEnumerable<MadiPortRangeDriver>
    {
        /// <summary>
        /// An object on which to synchronize multi-threaded access
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// The contained cards, indexed (using their <see cref="MadiPortRangeDriver.GlobalIndex"/>) from 0 to the number of registered cards - 1
        /// </summary>
        private readonly Dictionary<int, MadiPortRangeDriver> cardsDictionary = new Dictionary<int, MadiPortRangeDriver>();

        /// <summary>
        /// Is registration of bulk IO devices possible?
        /// </summary>
        private bool registrationOpen;

        /// <summary>
        /// Registration starts open and is never reopened by the code shown.
        /// </summary>
        private MadiPortRangeDriversRegistry()
        {
            this.registrationOpen = true;
        }

        /// <summary>
        /// Lazy with its default mode creates the single registry once, even when first accessed
        /// from several threads.
        /// </summary>
        private static readonly Lazy<MadiPortRangeDriversRegistry> instance = new Lazy<MadiPortRangeDriversRegistry>(() => new MadiPortRangeDriversRegistry());

        /// <summary>
        /// The instance of this registry that is used by bulk IO device drivers in order to register themselves
        /// </summary>
        public static MadiPortRangeDriversRegistry Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Available MADI card range drivers
        /// </summary>
        public MadiPortRangeDriver[] AllRegisteredMadiPortRangeDrivers
        {
            get
            {
                // Returns an array copy so callers can enumerate without holding the lock while
                // cards are added.
                lock (cardsDictionary)
                {
                    return cardsDictionary.Values.ToArray();
                }
            }
        }

        internal MadiPortDriver GetPortByGlobalIndex(int globalIndex)
        {
            // Linear search over every port of every card; null when no port matches, and the
            // first match if several do.
            return AllRegisteredMadiPortRangeDrivers.SelectMany(card => card.MadiPorts).FirstOrDefault(port => port.GlobalIndex == globalIndex);
        }

        internal MadiPortDriver GetPortByLockStatusIndex(int lockStatusIndex)
        {
            return AllRegisteredMadiPortRangeDrivers.SelectMany(card => card.MadiPorts).FirstOrDefault(port => port.LockStatusIndex == lockStatusIndex);
        }

        internal MadiPortDriver GetPortByRedundancyStatusIndex(int redundancyStatusIndex)
        {
            return AllRegisteredMadiPortRangeDrivers.SelectMany(card => card.MadiPorts).FirstOrDefault(port => port.RedundancyStatusIndex == redundancyStatusIndex);
        }

        /// <summary>
        /// All bulk IO device drivers to be registered
        /// </summary>
        /// <param name="driversToRegister">All bulk IO device drivers to be registered</param>
        /// <param name="subHost">must not be <c>null</c></param>
        public void RegisterMadiPortRangeDrivers(IEnumerable<MadiPortRangeDriver> driversToRegister, SubHost subHost)
        {
            PriroraAssert.Assert(driversToRegister != null, "driversToRegister != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(driversToRegister, card => card != null), "PriroraAssert.ForAll(driversToRegister, card => card != null)");
            PriroraAssert.Assert(subHost != null, "subHost != null");

            // After CloseRegistration, later drivers are ignored without an error.
            if (!registrationOpen)
            {
                return;
            }

            foreach (var card in driversToRegister)
            {
                int index;
                lock (this.cardsDictionary)
                {
                    // Entries are never removed, so the count is the next free key and keys stay 0
                    // to n-1; for example, after three cards the next card gets 3.
                    index = cardsDictionary.Count;
                    this.cardsDictionary.Add(index, card);
                }
               
                // The card learns its index after it is already visible in the registry, and
                // listeners are told about each card one at a time.
                card.GlobalIndex = index;

                this.OnMadiPortRangeDriverRegistered(new MadiPortRangeDriverEventArgs(card));
            }
        }

        /// <summary>
        /// Closes the registration and registers ports to environments that listen for the closing of the registration. Thereafter, later bulk IO device drivers can no longer register.
        /// </summary>
        public void CloseRegistration()
        {
            // Closing takes the same lock as AddRegistrationClosedHandlerOrCall, so a handler is
            // either subscribed before closing or called directly, never missed.
            lock (this.lockObject)
            {//the registration can only be opened and closed while the lock Object is set, so the following if statement should not be called for multiple participants simultaneously.
                this.registrationOpen = false;
            }

            // Primary ports of the main DSP core get ExitProcess before the RegistrationClosed
            // handlers run.
            var outputs = AllRegisteredMadiPortRangeDrivers.SelectMany(card => card.PrimaryMadiPortDrivers).OfType<MainDspCorePrimaryMadiPortDriver>();
            foreach (var output in outputs)
            {
                output.ExitProcess();
            }

            this.OnRegistrationClosed();
        }

        /// <summary>
        /// This event is dispatched if a bulk IO device is registered
        /// </summary>
        public event EventHandler<MadiPortRangeDriverEventArgs> MadiPortRangeDriverRegistered;

        /// <summary>
        /// Dispatches the <see cref="MadiPortRangeDriverRegistered"/> event
        /// </summary>
        private void OnMadiPortRangeDriverRegistered(MadiPortRangeDriverEventArgs args)
        {
            var madiPortRangeDriverRegistered = this.MadiPortRangeDriverRegistered;
            if (madiPortRangeDriverRegistered != null)
            {
                madiPortRangeDriverRegistered(this, args);
            }
        }

        /// <summary>
        /// Private so clients go through AddRegistrationClosedHandlerOrCall, which also covers a
        /// registration that is already closed.
        /// </summary>
        private event EventHandler RegistrationClosed;

        /// <summary>
        /// Dispatches the <see cref="RegistrationClosed"/> event
        /// </summary>
        private void OnRegistrationClosed()
        {
            var registrationClosed = this.RegistrationClosed;
            if (registrationClosed != null)
            {
                registrationClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This method can be used by clients in order to add an event handler for the <see cref="RegistrationClosed"/> event. If registration has <b>not</b> been closed before the call, the subsequent registration closing results in the invocation of the handler. If the registration has <b>already</b> been closed before the call, the handler is called immediately. In either case, the handler will be called exactly once.
        /// </summary>
        /// <param name="handler">This method can be used by clients in order to add an event handler for the <see cref="RegistrationClosed"/> event.</param>
        public void AddRegistrationClosedHandlerOrCall(EventHandler handler)
        {
            lock (this.lockObject)
            {
                // The check and the subscribe happen under one lock; a handler for a closed
                // registration is called after the lock is released.
                if (this.registrationOpen)
                {//registration is stay open
                    this.RegistrationClosed += handler;
                    return;
                }
            }
            // registration is already closed
            handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// This method may be used by clients in order to remove a previously registered event handler
        /// </summary>
        /// <param name="handler">the handler to remove</param>
        public void RemoveRegistrationClosedHandler(EventHandler handler)
        {
            this.RegistrationClosed -= handler;
        }

        public IEnumerator<MadiPortRangeDriver> GetEnumerator()
        {
            return this.AllRegisteredMadiPortRangeDrivers.AsEnumerable().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
