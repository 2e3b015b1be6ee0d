namespace PRIRORA.BulkIO
{
    using IODevice;
    using IONet.Domains;
    using NetworkTypes;
    using NetworkTypes.IODevice;
    using NetworkTypes.Redundancy;
    using System;
    using System.Globalization;
    using UtilsLib;

    /// <summary>
    /// Driver that abstracts a MADI port
    /// </summary>
    public abstract class MadiPortDriver : HardwareObject, IHasConfigurableHardwareRedundancy, IHasRedundancy, IDiagnosticComponent, ICanRequestSetRedundancyEnabledState, IHasSignalLock, IHasSampleRate, IRedundantDspCoreComponent
    {
        /// <summary>
        /// The default label of the port within the card
        /// </summary>
        private const string portCategory = "Card";

        /// <summary>
        /// The method that switches the hardware redundancy of a redundant port pair on or off
        /// </summary>
        private SetHardwareRedundancyStatus setHardwareRedundancyEnabledState;

        /// <summary>
        /// The card with which the MADI port is associated
        /// </summary>
        private MadiPortRangeDriver madiPortRangeDriver;

        /// <summary>
        /// Only a real change runs HandleIsActiveChanged, and that hook runs after the lock is
        /// released.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// An object on which to synchronize multi-threaded access
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// The global index of the port among all ports in the environment
        /// </summary>
        private int globalIndex;

        /// <summary>
        /// Should the port name consist of the name of the card followed by its index on the card (<c>true</c>), or the index within all ports handled by the BulkIO library (<c>false</c>)?
        /// </summary>
        private bool associateWithHost = true;

        /// <summary>
        /// Should the port name consist of the name of the group followed by its index within the group (<c>true</c>), or the name of the card followed by its index on the card? (<c>false</c>)?
        /// </summary>
        private bool associateWithGroup;

        /// <summary>
        /// The name of the port, either the group name that the card is part of, followed by the port's index within the group, or the card name followed by the port's index on the card.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// The index of the port among all ports in the environment (0-based)
        /// </summary>
        private int indexInRange;

        /// <summary>
        /// The port's index on the card
        /// </summary>
        private int indexOnHost;

        /// <summary>
        /// The name of the port's index within the environment
        /// </summary>
        private string nameWithinRange = "Not set";

        /// <summary>
        /// The parameter's label within the card
        /// </summary>
        private string labelWithinHost = portCategory;

        /// <summary>
        /// The environment into which this port has been integrated (e.g., a route holder)
        /// </summary>
        private IEnvironment environment;

        /// <summary>
        /// Indicates whether this port has been integrated into an environment
        /// </summary>
        private bool isIntegratedIntoEnvironment;

        /// <summary>
        /// The three event backing fields are updated only by the CompareExchange loops in the
        /// event accessors, never under lockObject.
        /// </summary>
        private EventHandler<SignalLockEventArgs> lockStatusChanged;

        private EventHandler<RedundancyEventArgs> redundancyChanged;

        private EventHandler<SampleRateEventArgs> sampleRateChanged;

        /// <summary>
        /// Additional data about the port's lock status 
        /// </summary>
        private PortLock lockStatus;

        /// <summary>
        /// The port's sample rate
        /// </summary>
        private SampleRate sampleRate;

        /// <summary>
        /// The port that provides the clock references for this port
        /// </summary>
        private IHasSampleRate peripheralSampleRateProvider;

        /// <summary>
        /// The port's redundancy
        /// </summary>
        private Redundancy redundancy;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="globalIndex">The global index of the port among all ports in the environment</param>
        /// <param name="lockStatusIndex">The global index of the port's lock status register</param>
        /// <param name="redundancyStatusIndex">The global index of the port's redundancy register</param>
        protected MadiPortDriver(int globalIndex, int lockStatusIndex, int redundancyStatusIndex)
        {
            // Register indexes are fixed at construction; the registry looks ports up by them, so
            // they must stay unique across all cards.
            this.GlobalIndex = globalIndex;
            this.LockStatusIndex = lockStatusIndex;
            this.RedundancyStatusIndex = redundancyStatusIndex;
            // The port is its own clock reference until another provider is set, which keeps the
            // provider non-null as the setter's assertion requires.
            this.PeripheralSampleRateProvider = this;
        }

        /// <summary>
        /// The redundancy rank of the DSP core the port belongs to
        /// </summary>
        public abstract RedundancyRank DspCoreRedundancyRank { get; }

        /// <summary>
        /// Configures the port's redundancy
        /// </summary>
        /// <param name="redundancyScheme">The redundancy scheme to be applied</param>
        /// <param name="isReadOnly">Can the subsequent redundancy change be reversed?</param>
        /// <param name="enable">Whether the redundancy is to be enabled</param>
        public abstract void ConfigureRedundancy(RedundancyScheme redundancyScheme, bool isReadOnly = false, bool? enable = default);

        /// <summary>
        /// The global index of the port's lock status register
        /// </summary>
        public int LockStatusIndex { get; private set; }

        /// <summary>
        /// The global index of the port's redundancy register
        /// </summary>
        public int RedundancyStatusIndex { get; private set; }

        /// <summary>
        /// The global index of the port among all ports in the environment
        /// </summary>
        public int GlobalIndex
        {
            get { return this.globalIndex; }
            private set { this.globalIndex = value; }
        }

        /// <summary>
        /// The index of the port among all ports in the environment (0-based)
        /// </summary>
        public int IndexInRange
        {
            get { return this.indexInRange; }
            set { this.indexInRange = value; }
        }

        /// <summary>
        /// The name of the port's index within the environment
        /// </summary>
        public string NameWithinRange
        {
            get { return this.nameWithinRange; }

            set
            {
                PriroraAssert.Assert(!string.IsNullOrEmpty(value));

                // An unchanged value returns early and skips the name refresh.
                if (this.nameWithinRange == value)
                {
                    return;
                }

                this.nameWithinRange = value;
                // Matters only while AssociateWithHost is false, because only then is the name
                // taken from this value.
                this.RefreshName();
            }
        }

        /// <summary>
        /// The parameter's label within the card
        /// </summary>
        public string LabelWithinHost
        {
            get
            {
                return this.labelWithinHost;
            }

            set
            {
                // An unchanged label returns early and skips the name refresh.
                if (this.labelWithinHost.Equals(value))
                {
                    return;
                }
                this.labelWithinHost = value;

                this.RefreshName();
            }
        }

        /// <summary>
        /// The port's index on the card
        /// </summary>
        public int IndexOnHost 
        {
            get { return this.indexOnHost; }
            set { this.indexOnHost = value; }
        }

        /// <summary>
        /// The MADI card with which the MADI port is associated
        /// </summary>
        public MadiPortRangeDriver Host
        {
            get { return this.madiPortRangeDriver; }

            internal set
            {
                // Reassigning the same card does nothing; a different card changes NameWithinHost,
                // so the name is refreshed.
                if (value == this.madiPortRangeDriver)
                {
                    return;
                }

                this.madiPortRangeDriver = value;
                this.RefreshName();
            }
        }

        /// <summary>
        /// The name of the port's index within the MADI card
        /// </summary>
        public virtual string NameWithinHost
        {
            get
            {
                // For example, a card named "MADI A" with IndexOnHost 2 gives "MADI A Port 3";
                // with no card it is just "Port 3".
                var sb = new System.Text.StringBuilder();

                var madiPortRangeDriver = this.Host;
                if (madiPortRangeDriver != null)
                {
                    sb.Append(madiPortRangeDriver.Name).Append(" ");
                }

                sb.Append("Port ").Append(this.IndexOnHost + 1);

                return sb.ToString();
            }
        }

        /// <summary>
        /// Should the port name consist of the name of the card followed by its index on the card (<c>true</c>), or the index within all ports handled by the BulkIO library (<c>false</c>)?
        /// </summary>
        public bool AssociateWithHost
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.associateWithHost;
                }
            }

            set
            {
                // Only the field is written under the lock; RefreshName takes the lock itself and
                // runs its change hook outside it.
                lock (this.lockObject)
                {
                    if (this.associateWithHost == value)
                    {
                        return;
                    }

                    this.associateWithHost = value;
                }

                // Reached only when the flag actually changed.
                this.RefreshName();
            }
        }

        /// <summary>
        /// Should the port name consist of the name of the group followed by its index within the group (<c>true</c>), or the name of the card followed by its index on the card? (<c>false</c>)?
        /// </summary>
        public bool AssociateWithGroup
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.associateWithGroup;
                }
            }

            set
            {
                // Only the field is written under the lock; the refresh runs afterwards, and only
                // when the flag changed.
                lock (this.lockObject)
                {
                    if (this.associateWithGroup == value)
                    {
                        return;
                    }

                    this.associateWithGroup = value;
                }

                this.RefreshName();
            }
        }

        /// <summary>
        /// The name of the port, either the group name that the card is part of, followed by the port's index within the group, or the card name followed by the port's index on the card.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            private set
            {
                // The field starts as an empty string, but every refresh assigns a non-empty
                // value, either the host-based name or NameWithinRange, which defaults to "Not
                // set".
                PriroraAssert.Assert(!string.IsNullOrEmpty(value));

                if (this.name.Equals(value))
                {
                    return;
                }

                this.name = value;
            }
        }

        /// <summary>
        /// The environment into which this port has been integrated (e.g., a route holder)
        /// </summary>
        public IEnvironment Environment
        {
            get { return this.environment; }
            private set { this.environment = value; }
        }

        /// <summary>
        /// Indicates whether this port has been integrated into an environment
        /// </summary>
        public bool IsIntegratedIntoEnvironment
        {
            get { return this.isIntegratedIntoEnvironment; }
            private set { this.isIntegratedIntoEnvironment = value; }
        }

        public virtual PortConfiguration Configuration
        {
            get
            {
                lock (this.lockObject)
                {
                    // Index and redundancy are read under the same lock so the snapshot pairs them
                    // consistently.
                    return new PortConfiguration(this.IndexOnHost) { Redundancy = this.Redundancy };
                }
            }
        }

        /// <summary>
        /// Additional data about the port's lock status
        /// </summary>
        public PortLock LockStatus
        {
            get { return this.lockStatus; }
            internal set
            {
                lock (this.lockObject)
                {
                    // An equal value raises no event.
                    if (this.lockStatus == value)
                    {
                        return;
                    }

                    this.lockStatus = value;
                }

                // Raised outside the lock; the arguments carry the DSP core rank and global index
                // so listeners can tell which port changed.
                this.OnLockStatusChanged(new SignalLockEventArgs(this.DspCoreRedundancyRank, this.GlobalIndex, value));
            }
        }

        /// <summary>
        /// Port's sample rate
        /// </summary>
        public SampleRate SampleRate
        {
            get { return this.sampleRate; }
            internal set
            {
                lock (this.lockObject)
                {
                    // An equal value raises no event and does not refresh the name.
                    if (this.sampleRate == value)
                    {
                        return;
                    }

                    this.sampleRate = value;
                }

                // OnSampleRateChanged also refreshes the name before notifying listeners.
                this.OnSampleRateChanged(new SampleRateEventArgs(value));
            }
        }

        /// <summary>
        /// The MADI port that provides the clock references for this port
        /// </summary>
        public IHasSampleRate PeripheralSampleRateProvider
        {
            get { return this.peripheralSampleRateProvider; }

            set
            {
                // Null is rejected; the constructor has already set the port itself as provider.
                PriroraAssert.Assert(value != null);
                this.peripheralSampleRateProvider = value;
            }
        }

        /// <summary>
        /// The port's redundancy.
        /// </summary>
        public Redundancy Redundancy 
        {
            get 
            {
                lock (lockObject)
                {
                    return redundancy;
                }
            }
        }

        /// <summary>
        /// Gets and sets whether this port is active, i.e., not shut off in an energy-saving state.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                lock (lockObject)
                {
                    if (isActive == value)
                    {
                        return;
                    }

                    isActive = value;
                }

                HandleIsActiveChanged();
            }
        }

        /// <summary>
        /// This virtual method is called when the port is activated or deactivated so that higher-level entities can respond
        /// </summary>
        protected virtual void HandleIsActiveChanged()
        {
        }

        private bool RedundantPortPairShouldBeResetProcess
        {
            get
            {
                // The pair needs its process reset only for the Switched scheme while redundancy
                // is enabled; Mirrored, NotSupported and any other scheme give false.
                switch (this.Redundancy.Scheme)
                {
                    case RedundancyScheme.Switched:
                        return this.Redundancy.IsEnabled;
                    case RedundancyScheme.Mirrored:
                        return false;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Indicates whether the port is a stream port that can be registered to a route holder on which AES3 framing regulations are enforced
        /// </summary>
        public AssignerRegularity Regularity => this.Host?.Regularity ?? AssignerRegularity.None;

        /// <summary>
        /// Should this port apply the configurable hardware redundancy? Only the primary port of a redundant pair does so.
        /// </summary>
        protected virtual bool ConfigurableHardwareRedundancyShouldBeApplied => this.IndexOnHost % 2 != 1;

        /// <summary>
        /// Should be called by derived classes at the end of the initialization method in order to finalize initializing the driver object
        /// </summary>
        protected void FinishInit()
        {
            // Gives a 1-based name from the 0-based index, for example IndexInRange 0 gives "1".
            // The invariant culture keeps the digits the same on every machine. It always differs
            // from the "Not set" default, so a refresh always follows.
            this.NameWithinRange = (this.IndexInRange + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This method lets a port determine its name, based on various properties
        /// </summary>
        protected internal void RefreshName()
        {
            string oldName, newName;

            // Old and new names are read inside one lock so the pair is consistent; the hook is
            // then called outside the lock.
            lock (lockObject)
            {
                oldName = Name;
                // The host-based name is used when AssociateWithHost is true; otherwise the range
                // name is used.
                Name = this.AssociateWithHost ? this.NameWithinHost : this.NameWithinRange;
                newName = Name;
            }

            if (oldName != newName)
            {
                HandleNameChanged();
            }
        }

        /// <summary>
        /// This virtual method is called when the port's name has changed so that higher-level entities can respond
        /// </summary>
        protected virtual void HandleNameChanged()
        {
            return;
        }

        /// <summary>
        /// This method should only be called by driver objects that derive from <see cref="MadiPortDriver" />
        /// </summary>
        /// <param name="scheme">The redundancy scheme to be applied</param>
        /// <param name="isReadOnly">Can the subsequent redundancy change be reversed?</param>
        /// <param name="enable">In cases in which the redundancy is not supported, the argument is ignored. Otherwise, if the argument has a value, the redundancy is enabled or disabled accordingly; if it has no value, the enabled state is kept.</param>
        /// <param name="rank">The value of <see cref="Redundancy.Rank"/></param>
        /// <exception cref="NotSupportedException">This exception is thrown if the specified redundancy scheme is not supported.</exception>
        protected void ConfigureRedundancy(RedundancyScheme scheme, RedundancyRank rank, bool isReadOnly, bool? enable)
        {
            Redundancy originalValue, newValue;
            lock (lockObject)
            {
                // The early return needs enable to have a value, so a call with no enable value
                // always goes on to update state and notify, even when scheme, rank and read-only
                // flag are unchanged.
                if (redundancy.Scheme == scheme && redundancy.Rank == rank && redundancy.IsReadOnly == isReadOnly && enable.HasValue && redundancy.IsEnabled == enable.Value)
                {//no change required
                    return;
                }

                // originalValue holds the state before this call and is passed on so overrides can
                // compare old and new.
                originalValue = newValue = this.redundancy;
                newValue.Scheme = scheme;
                newValue.Rank = rank;
                newValue.IsReadOnly = isReadOnly;

                switch (scheme)
                {
                    case RedundancyScheme.NotSupported:
                        // A port without redundancy support is always disabled, whatever enable
                        // says.
                        newValue.IsEnabled = false;
                        break;
                    case RedundancyScheme.Switched:
                    case RedundancyScheme.Mirrored:
                        // With no enable value the current enabled state is kept.
                        if (enable.HasValue)
                        {
                            newValue.IsEnabled = enable.Value;
                        }
                        break;
                    default:
                        // Thrown before the field is assigned, so an unknown scheme leaves the
                        // stored redundancy unchanged.
                        throw new NotSupportedException("Redundancy scheme is not supported");
                }

                this.redundancy = newValue;

                // The hardware setter is called while the lock is held, so it sees the state just
                // stored; listeners are notified only after the lock is released.
                this.MaybeChangeHardwareRedundancy();
            }

            this.ProcessChangedRedundancy(newValue, originalValue);
        }

        /// <summary>
        /// Changes only the resources status and does not touch the hardware redundancy setting.
        /// </summary>
        internal void UpdateRedundancyResourcesStatus(RedundantResourcesStatus resourcesStatus)
        {
            Redundancy originalValue, newValue;
            lock (this.lockObject)
            {
                if (this.redundancy.ResourcesStatus == resourcesStatus)
                {
                    return;
                }

                originalValue = newValue = this.redundancy;
                newValue.ResourcesStatus = resourcesStatus;
                this.redundancy = newValue;
            }

            this.ProcessChangedRedundancy(newValue, originalValue);
        }

        private void MaybeChangeHardwareRedundancy()
        {
            // Only the primary port of a pair drives the shared hardware setting, so a change made
            // on the secondary never reaches the hardware.
            if (!ConfigurableHardwareRedundancyShouldBeApplied)
            {//not the primary port in the redundancy pair
                return;
            }

            // Read into a local once so the null check and the call use the same delegate; no
            // setter stored means no hardware call.
            var setHardwareRedundancyEnabledState = this.setHardwareRedundancyEnabledState;
            setHardwareRedundancyEnabledState?.Invoke(this, this.RedundantPortPairShouldBeResetProcess);
        }

        /// <summary>
        /// Sets the method that should be called with the input parameter being a redundant port pair.
        /// </summary>
        void IHasConfigurableHardwareRedundancy.StoreRedundancyEnabledStateSetter(SetHardwareRedundancyStatus setHardwareRedundancyEnabledState)
        {
            // Later redundancy changes on this port pass themselves and the reset flag to this
            // setter.
            this.setHardwareRedundancyEnabledState = setHardwareRedundancyEnabledState;
        }

        public bool RequestSetRedundancyEnabled(bool redundancyEnabled)
        {
            Redundancy originalValue, newValue;
            lock (lockObject)
            {
                // A read-only redundancy refuses the request; false is the only failure result.
                if (this.redundancy.IsReadOnly)
                {
                    return false;
                }

                // Returns true without events when the state already matches.
                if (this.redundancy.IsEnabled == redundancyEnabled)
                {//no change
                    return true;
                }

                originalValue = newValue = this.redundancy;
                newValue.IsEnabled = redundancyEnabled;
                this.redundancy = newValue;

                this.MaybeChangeHardwareRedundancy();
            }

            this.ProcessChangedRedundancy(newValue, originalValue);

            return true;
        }

        /// <summary>
        /// This method is called whenever the redundancy status has changed (e.g., it has been enabled or disabled). Derived classes may extend this virtual method
        /// </summary>
        /// <param name="newRedundancy">The new redundancy (rank, scheme, enabled state, resources status, etc)</param>
        /// <param name="oldRedundancy">The previous redundancy (rank, scheme, enabled state, resources status, etc)</param>
        protected virtual void ProcessChangedRedundancy(Redundancy newRedundancy, Redundancy oldRedundancy)
        {
            // Overrides must call this base method, or RedundancyChanged is no longer raised.
            OnRedundancyChanged(new RedundancyEventArgs(newRedundancy));
        }

        /// <summary>
        /// This method should be called when a port has been integrated into an environment
        /// </summary>
        /// <param name="environment">an environment</param>
        /// <param name="subHost">the sub host into which the port is registered</param>
        /// <exception cref="InvalidOperationException">This exception is thrown if the port has already been integrated into an environment</exception>
        public void IntegrateIntoEnvironment(IEnvironment environment, SubHost subHost)
        {
            PriroraAssert.Assert(environment != null);
            PriroraAssert.Assert(subHost != null);
            // A port can be integrated only once; a second call throws even if the first attempt
            // is still in progress.
            if (this.Environment != null)
            {
                throw new InvalidOperationException("Port has already been integrated into an environment");
            }

            // Set before registering so RegisterIntoCurrentEnvironment can use Environment.
            this.Environment = environment;
            try
            {
                this.RegisterIntoCurrentEnvironment(subHost);
            }
            catch
            {
                // Rolled back on failure so integration can be retried.
                this.Environment = null;
                throw;
            }
            // Set only after registration succeeded.
            this.IsIntegratedIntoEnvironment = true;
        }

        /// <summary>
        /// This method is called when the port is being integrated into the current environment. Derived classes may extend this virtual method
        /// </summary>
        protected virtual void RegisterIntoCurrentEnvironment(SubHost subHost)
        {
            PriroraAssert.Assert(subHost != null);
        }

        /// <summary>
        /// Updates the redundancy status of the port
        /// </summary>
        /// <param name="newRedundancyStatus">The new redundancy status</param>
        public void UpdateRedundancyStatus(RedundancyStatus newRedundancyStatus)
        {
            Redundancy originalValue, newValue;
            lock (lockObject)
            {
                // An unchanged status raises no event.
                if (this.redundancy.RedundancyStatus == newRedundancyStatus)
                {
                    return;
                }

                originalValue = newValue = this.redundancy;
                newValue.RedundancyStatus = newRedundancyStatus;
                this.redundancy = newValue;
            }

            this.ProcessChangedRedundancy(newValue, originalValue);
        }

        /// <summary>
        /// Returns string representation of this instance.
        /// </summary>
        /// <returns>The string representation of this instance.</returns>
        public override string ToString()
        {
            var host = Host;
            if (host == null)
            {
                // For example, GlobalIndex 4 without a card gives "MADI port 5".
                return "MADI port " + (GlobalIndex + 1);
            }

            // The card text comes from the card's own ToString, and both indexes are shown
            // 1-based.
            return AssociateWithHost ? host + " port " + (IndexOnHost + 1) : host.ShortClassification + " port " + (IndexInRange + 1);
        }

        /// <summary>
        /// Returns the port's name together with its global index
        /// </summary>
        public string SystemName => $"{Name} (GID {GlobalIndex})";

        /// <summary>
        /// Returns a user-visible string that describes this port. Implemented by the ToString method.
        /// </summary>
        public string UserFriendlyName => this.ToString();

        /// <summary>
        /// This event is dispatched if the port's lock status changes
        /// </summary>
        public event EventHandler<SignalLockEventArgs> LockStatusChanged
        {
            add
            {
                // Lock-free add: the combined list is published only if no other thread replaced
                // the field since it was read; otherwise the loop retries with the newer list, so
                // concurrent subscribers are not lost.
                var previousHandlers = this.lockStatusChanged;
                EventHandler<SignalLockEventArgs> originalHandlerValue;
                do
                {
                    originalHandlerValue = previousHandlers;

                    EventHandler<SignalLockEventArgs> newHandlerValue = 
Delegate.Combine(originalHandlerValue, 
value) as EventHandler<SignalLockEventArgs>;
                    previousHandlers = System.Threading.Interlocked.CompareExchange(ref this.lockStatusChanged, newHandlerValue, originalHandlerValue);
                }while (previousHandlers != originalHandlerValue);
            }

            remove
            {
                // Same retry loop as add, so a concurrent add or remove is not overwritten.
                var previousHandlers = this.lockStatusChanged;
                EventHandler<SignalLockEventArgs> originalHandlerValue;
                do
                {
                    originalHandlerValue = previousHandlers;

                    EventHandler<SignalLockEventArgs> newHandlerValue = 
Delegate.Remove(originalHandlerValue, 
value) as EventHandler<SignalLockEventArgs>;
                    previousHandlers = System.Threading.Interlocked.CompareExchange(ref this.lockStatusChanged, newHandlerValue, originalHandlerValue);
                } while (previousHandlers != originalHandlerValue);
            }
        }

        /// <summary>
        /// Override this method need to dispatch the <see cref="LockStatusChanged"/> event
        /// </summary>
        protected virtual void OnLockStatusChanged(SignalLockEventArgs args)
        {
            // The ?. operator reads the field once, so an unsubscribe between the check and the
            // call cannot cause a null call.
            this.lockStatusChanged?.Invoke(this, args);
        }

        /// <summary>
        /// This event is dispatched if the port's <see cref="Redundancy"/> (rank, scheme, enabled state, resources status, etc) changes.
        /// </summary>
        public event EventHandler<RedundancyEventArgs> RedundancyChanged
        {
            add
            {
                var previousHandlers = this.redundancyChanged;
                EventHandler<RedundancyEventArgs> originalHandlerValue;
                do
                {
                    originalHandlerValue = previousHandlers;

                    EventHandler<RedundancyEventArgs> newHandlerValue = 
Delegate.Combine(originalHandlerValue, 
value) as EventHandler<RedundancyEventArgs>;
                    previousHandlers = System.Threading.Interlocked.CompareExchange(ref this.redundancyChanged, newHandlerValue, originalHandlerValue);
                }while (previousHandlers != originalHandlerValue);
            }

            remove
            {
                var previousHandlers = this.redundancyChanged;
                EventHandler<RedundancyEventArgs> originalHandlerValue;
                do
                {
                    originalHandlerValue = previousHandlers;

                    EventHandler<RedundancyEventArgs> newHandlerValue = 
Delegate.Remove(originalHandlerValue, 
value) as EventHandler<RedundancyEventArgs>;
                    previousHandlers = System.Threading.Interlocked.CompareExchange(ref this.redundancyChanged, newHandlerValue, originalHandlerValue);
                } while (previousHandlers != originalHandlerValue);
            }
        }

        /// <summary>
        /// Dispatches the <see cref="RedundancyChanged"/> event
        /// </summary>
        private void OnRedundancyChanged(RedundancyEventArgs args)
        {
            this.redundancyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// This event is dispatched if the port's sample rate changes.
        /// </summary>
        public event EventHandler<SampleRateEventArgs> SampleRateChanged
        {
            add
            {
                var previousHandlers = this.sampleRateChanged;
                EventHandler<SampleRateEventArgs> originalHandlerValue;
                do
                {
                    originalHandlerValue = previousHandlers;

                    EventHandler<SampleRateEventArgs> newHandlerValue = 
Delegate.Combine(originalHandlerValue, 
value) as EventHandler<SampleRateEventArgs>;
                    previousHandlers = System.Threading.Interlocked.CompareExchange(ref this.sampleRateChanged, newHandlerValue, originalHandlerValue);
                }while (previousHandlers != originalHandlerValue);
            }

            remove
            {
                var previousHandlers = this.sampleRateChanged;
                EventHandler<SampleRateEventArgs> originalHandlerValue;
                do
                {
                    originalHandlerValue = previousHandlers;

                    EventHandler<SampleRateEventArgs> newHandlerValue = 
Delegate.Remove(originalHandlerValue, 
value) as EventHandler<SampleRateEventArgs>;
                    previousHandlers = System.Threading.Interlocked.CompareExchange(ref this.sampleRateChanged, newHandlerValue, originalHandlerValue);
                } while (previousHandlers != originalHandlerValue);
            }
        }

        /// <summary>
        /// A derived class that overrides this virtual method must call the base method as well in order to dispatch the <see cref="SampleRateChanged"/> event
        /// </summary>
        protected virtual void OnSampleRateChanged(SampleRateEventArgs args)
        {
            // The name is refreshed first so handlers already see the updated name.
            RefreshName();

            this.sampleRateChanged?.Invoke(this, args);
        }
    }
}
