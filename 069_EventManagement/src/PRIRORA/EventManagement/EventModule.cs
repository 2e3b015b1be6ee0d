using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EventManagement
{
    /// <summary>
    /// Base event module class
    /// </summary>
    public abstract class EventModule
    {
        /// <summary>
        /// Random number generator for ensuring uniqueId is... well.... random
        /// </summary>
        protected static readonly Random s_random = new Random();

        /// <summary>
        /// Constructor for an event module
        /// </summary>
        /// <param name="uniqueId">the unique ID of the module</param>
        /// <param name="eventRoutingId">the event routing ID</param>
        /// <param name="moduleRoutingId">the module routing ID</param>
        /// <param name="isEnabled">whether this event module is enabled or not</param>
        protected EventModule(int uniqueId, int eventRoutingId, int moduleRoutingId, bool isEnabled)
        {
            this.uniqueId = uniqueId;
            this.eventRoutingId = eventRoutingId;
            this.routingId = moduleRoutingId;
            // Set through the property, so the backing field starts false and a true value raises
            // IsEnabledChanged during construction, before any subscriber can be attached.
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Unique ID of the module
        /// </summary>
        public int UniqueId { get { return uniqueId; } }

        /// <summary>
        /// Routing ID of the module
        /// </summary>
        public int RoutingId { get { return routingId; } }

        /// <summary>
        /// EventRouting ID of the module
        /// </summary>
        public int EventRoutingId { get { return eventRoutingId; } }

        /// <summary>
        /// Whether this module is enabled or not
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabledCached; }
            set
            {
                // Only a real change stores and notifies, so setting the same value twice raises
                // no event.
                if (isEnabledCached != value)
                {
                    isEnabledCached = value;
                    UpdateIsEnabled();
                }
            }
        }

        /// <summary>
        /// Event handler when the is enabled property is changed
        /// </summary>
        public event EventHandler IsEnabledChanged
        {
            add
            {
                EventHandler original;
                EventHandler replacement;

                // Lock-free subscribe: the delegate list is rebuilt and swapped only if no other
                // thread changed it meanwhile, otherwise the loop retries with the fresh value.
                do
                {
                    original = isEnabledChanged;
                    replacement = (EventHandler)System.Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref isEnabledChanged, replacement, original) != original);
            }
            remove
            {
                EventHandler original;
                EventHandler replacement;

                do
                {
                    original = isEnabledChanged;
                    replacement = (EventHandler)System.Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref isEnabledChanged, replacement, original) != original);
            }
        }

        private void UpdateIsEnabled()
        {
            // The handler sees the new state through BoolValueEventArgs rather than by reading
            // IsEnabled back.
            isEnabledChanged?.Invoke(this, BoolValueEventArgs.GetBoolValueEventArgs(isEnabledCached));
        }

        /// <summary>
        /// The host object of the module
        /// </summary>
        public EventModuleHost Host
        {
            get { return host; }
            protected set
            {
                // The outgoing host is prepared for deletion before the new one is stored, so two
                // hosts are never live at once; assigning null only tears down.
                if (host != null)
                {
                    host.PrepareForDeletion();
                }
                host = value;
                if (host != null)
                {
                    // Build runs only after the field is set, so code reached from Build sees the
                    // new host through Host.
                    host.Build();
                }
            }
        }

        /// <summary>
        /// Whether this module is routable or not
        /// </summary>
        public bool IsRoutable => Host != null && Host.IsRoutable;

        /// <summary>
        /// Destroy this object
        /// </summary>
        public abstract void Destroy();

        /// <summary>
        /// Build the host object
        /// </summary>
        protected abstract void BuildHost();

        /// <summary>
        /// Invoke the hosts test implementation
        /// </summary>
        /// <param name="on">is it on or off</param>
        public abstract void InvokeTest(bool on);

        private readonly int uniqueId;
        private readonly int routingId;
        private readonly int eventRoutingId;
        private bool isEnabledCached;
        private EventHandler isEnabledChanged;
        private EventModuleHost host;
    }

    /// <summary>
    /// Base generic event module class
    /// </summary>
    /// <typeparam name="TModuleType"></typeparam>
    public abstract class EventModule<TModuleType> : EventModule
    {
        /// <summary>
        /// Build the trace string based on the type name and unique ID of the module
        /// </summary>
        /// <param name="format">the format string</param>
        /// <returns>the built trace string</returns>
        protected string BuildTraceString(string format)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Prefixes the caller's format with the type name and unique ID, for example
            // "EventSource (42): " plus the format.
            builder.Append(string.Format("{0} ({1}): ", GetType().Name, UniqueId));
            builder.Append(format);
            return builder.ToString();
        }

        /// <summary>
        /// The method to invoke for trace events
        /// </summary>
        /// <param name="eventType">the event tyep</param>
        /// <param name="id">the unique ID</param>
        /// <param name="format">the format string</param>
        /// <param name="args">the arguments</param>
        protected abstract void TraceEvent(System.Diagnostics.TraceEventType eventType, int id, string format, params object[] args);

        /// <summary>
        /// Constructor with slightly less control of the unique ID and 
        /// enabled status
        /// </summary>
        /// <param name="eventRoutingId">the event routing ID</param>
        /// <param name="moduleRoutingId">the module routing ID</param>
        protected EventModule(int eventRoutingId, int moduleRoutingId)
            : this(Math.Abs(s_random.Next()), eventRoutingId, moduleRoutingId, true)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uniqueId">the unique ID of the module</param>
        /// <param name="eventRoutingId">the event routing ID</param>
        /// <param name="moduleRoutingId">the module routing ID</param>
        /// <param name="isEnabled">whether this module is enabled</param>
        protected EventModule(int uniqueId, int eventRoutingId, int moduleRoutingId, bool isEnabled)
            : base(uniqueId, eventRoutingId, moduleRoutingId, isEnabled)
        {
            // Assigning through the property runs BuildHost, so derived classes build a host for
            // the default type here; this happens before the derived constructor body runs.
            Type = default(TModuleType);
        }

        private TModuleType type;

        /// <summary>
        /// The event module type
        /// </summary>
        public TModuleType Type
        {
            get { return type; }
            set
            {
                // Compares through the default equality comparer, which also handles a null current
                // value when the type argument is a reference type.
                bool changed = !System.Collections.Generic.EqualityComparer<TModuleType>.Default.Equals(this.type, value);
                this.type = value;
                // The host is rebuilt on every assignment, even when the type is unchanged; only
                // the TypeChanged event depends on a real change.
                BuildHost();
                if (changed)
                {
                    OnTypeChanged();
                }
            }
        }

        /// <summary>
        /// Type changed event
        /// </summary>
        public event EventHandler TypeChanged
        {
            add
            {
                EventHandler original;
                EventHandler replacement;

                do
                {
                    original = typeChanged;
                    replacement = (EventHandler)System.Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref typeChanged, replacement, original) != original);
            }
            remove
            {
                EventHandler original;
                EventHandler replacement;

                do
                {
                    original = typeChanged;
                    replacement = (EventHandler)System.Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref typeChanged, replacement, original) != original);
            }
        }

        private void OnTypeChanged()
        {
            typeChanged?.Invoke(this, EventArgs.Empty);
        }

        private EventHandler typeChanged;
    }
}
