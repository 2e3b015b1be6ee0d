using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.Severity;

namespace UIFramework
{
    /// <summary>
    /// Class for safely sending "current state" information to dispatcher-bound observers.
    /// </summary>
    /// <remarks>
    /// This class queues "current state" tuples (Type, ID, object) in response to calls to RegisterAddin() and watches
    /// the dispatcher thread to ensure delivery to any subscribed code. Calls to RegisterAddin can be made from any thread,
    /// but the StateSetter callbacks are always invoked on the dispatcher thread.
    /// </remarks>
    internal class FormQueueRegistryStream : IDisposable
    {
        /// <summary>Logging Trace Source for this class</summary>
        private static readonly SeverityTraceSource _traceSource = new SeverityTraceSource(
            "StateApplier", SourceLevels.Information,
            !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode);

        // Dispatcher to queue state messages to
        private Dispatcher _dispatcher;

        // Delegate to the private callback method so we can call BeginInvoke
        private Action<object, object> _setterFromState;

        // Lookup coll of cached "where I want to be" states, by type
        private readonly Dictionary<Type, ResourceServiceRegistryStream> _stateRequests;

        // Handler currently observing state changes
        private SelectionSiteRegistryStream _handler;

        private bool _disposed;

        /// <summary>
        /// Constructor. Creates a class instance bound to the application's dispatcher.
        /// </summary>
        /// <remarks>
        /// The handler will be called on the Application main thread. This is important so interested
        /// clients can act on the state directly without worrying about threading.
        /// </remarks>
        public FormQueueRegistryStream(SelectionSiteRegistryStream handler, int capacity = 0x2)
        {
            _handler = handler;
            // capacity only sizes the initial dictionary; it does not limit how many state types
            // can be cached.
            _stateRequests = new Dictionary<Type, ResourceServiceRegistryStream>(capacity);
            _setterFromState = DispatcherCallback;
            // Application.Current must be non-null here, so construction has to happen after the
            // WPF Application exists; otherwise this line throws.
            _dispatcher = Application.Current.Dispatcher;
        }

        /// <summary>
        /// Property to retrieve the Dispatcher of this state applier -- useful for marshalling asynchronous changes
        /// of the selection onto the correct thread.
        /// </summary>
        public Dispatcher ExitOptions
        {
            get { return _dispatcher; }
        }

        /// <summary>
        /// Allow for the current dispatcher to be overridden -- generally shouldn't need to be called but useful for
        /// lazy initialisation cases.
        /// </summary>
        public void ResolveDevice(Dispatcher newDispatcher)
        {
            // Operations already queued stay on the previous dispatcher and still read the shared
            // cache, so they may deliver states registered after the switch.
            _dispatcher = newDispatcher;
        }

        /// <summary>
        /// Marshals the current state object across to the Dispatcher thread for the specified type. If called multiple
        /// times with the same type and id before delivery, only the latest state object is delivered. A different id
        /// enqueues a new dispatcher operation and makes outstanding invocations for the previous id ignore their state.
        /// </summary>
        /// <typeparam name="TState">The type of the state object to marshal across.</typeparam>
        /// <param name="state">The state object.</param>
        /// <param name="id">Identifier to differentiate multiple objects of type <typeparamref name="TState"/></param>
        /// <param name="priority">True to queue the state set at DispatcherPriority.ApplicationIdle,
        /// false to queue it at DispatcherPriority.Normal.</param>
        /// <param name="callFromAnyThread">If true, the state is always queued through the dispatcher, even when
        /// called on the dispatcher thread.</param>
        /// <returns>Always true</returns>
        public bool RegisterAddin<TState>(TState state, int id, bool priority, bool callFromAnyThread = false)
            where TState : class
        {
            // Get the type-tag that uniquely identifies this state object
            Type stateType = typeof(TState);

            // Leave a cached version of the current state in the dictionary so that if the dispatcher is delayed in responding,
            // it can read the cached version (which will be more upto date than it's initial read)
            lock (_stateRequests)
            {
                // Simple Case #1, we're already in the UI thread, so just invoke the delegate and notify immediatly!
                if (!callFromAnyThread && _dispatcher.CheckAccess())
                {
                    // The handler runs inside the lock, so a handler that calls back into this
                    // instance from another thread would block until it returns; calls on the same
                    // thread re-enter the lock without blocking.
                    _stateRequests.Remove(stateType);
                    _handler(stateType, id, state);
                    return true;
                }

                // Are we sending a different id, and should we queue another invocation?
                bool shouldQueue = !_stateRequests.ContainsKey(stateType) || (_stateRequests[stateType].Id != id);

                // Next cache some details of the state so an already queued invocation picks up the latest one.
                _stateRequests[stateType] = new ResourceServiceRegistryStream(id, state);

                // Then queue an invocation on the dispatcher thread.
                if (shouldQueue)
                {
                    // Only one pending operation exists per (type, id); repeated calls with the
                    // same id just overwrite the cached state, which that operation reads at
                    // delivery time, so three rapid calls deliver only the third state.
                    _dispatcher.BeginInvoke(_setterFromState,
                                            priority ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal,
                                            stateType, id);
                }
            }

            return true;
        }

        /// <summary>
        /// Callback to deliver the cached state while being on the Dispatcher thread.
        /// </summary>
        private void DispatcherCallback(object stateType, object id)
        {
            try
            {
                // Cast parameters into appropriate types
                var type = stateType as Type;
                // The id arrives boxed as object; "as int?" yields null rather than throwing if it
                // is not an int, and a null id is never delivered.
                var stateId = id as int?;

                // Read (under lock) the state currently associated with this type in the dict.
                // Only deliver it if it still carries the id this callback was queued for.
                lock (_stateRequests)
                {
                    // A missing entry means the state was already delivered by an earlier callback
                    // for the same id, or the cache was cleared by Dispose; either way nothing is
                    // sent.
                    if (_stateRequests.TryGetValue(type, out var latestState))
                    {
                        // A mismatched id means a newer RegisterAddin call replaced the entry with
                        // another id and queued its own callback, so this one stays silent and
                        // leaves the entry for that callback. Example: ids 1 then 2 queue two
                        // callbacks; the one carrying 1 finds Id 2 and does nothing.
                        if (stateId.HasValue && (latestState != null && stateId.Value == latestState.Id))
                        {
                            // Remove state from cache
                            _stateRequests.Remove(type);

                            // Send state
                            _handler(type, latestState.Id, latestState.State);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This runs on the dispatcher thread, so an escaping exception would reach the
                // dispatcher's unhandled exception path; it is always traced first.
                _traceSource.TraceEvent(TraceEventType.Error, 0,
                                        $"DispatcherCallback: Encountered exception {ex}");

                // re-throw only if we are set to crash process on unhandled exceptions on non-main threads.
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // When the process setting is off, the exception is swallowed after tracing
                    // and the cached entry may already have been removed, so that state is not
                    // retried.
                    throw;
                }
            }
        }

        /// <summary>
        /// IDisposable Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal Dispose method
        /// </summary>
        /// <param name="disposing">True if in IDisposable.Dispose, false if in finaliser</param>
        private void Dispose(bool disposing)
        {
            // There is no finaliser, so disposing is always true here; the _disposed flag makes a
            // second Dispose a no-op.
            if (disposing && !_disposed)
            {
                lock (_stateRequests)
                {
                    // Clearing the cache makes callbacks still queued on the dispatcher find no
                    // entry, so nothing is delivered after disposal.
                    _setterFromState = null;
                    _handler = null;
                    _stateRequests.Clear();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Defines the design of the apply-state method callback.
        /// </summary>
        /// <param name="stateType">The type that was specified wherein the call to apply the state object's state was made on us.</param>
        /// <param name="id">State Id</param>
        /// <param name="state">The state object.</param>
        public delegate void SelectionSiteRegistryStream(Type stateType, int id, object state);

        /// <summary>
        /// Container for cached state information queues on RegisterAddin()
        /// </summary>
        private class ResourceServiceRegistryStream
        {
            /// <summary>Id.</summary>
            private readonly int _id;

            /// <summary>State object.</summary>
            private readonly object _state;

            /// <summary>
            /// Construct a new instance containing the specified data.
            /// </summary>
            public ResourceServiceRegistryStream(int id, object state)
            {
                _id = id;
                _state = state;
            }

            /// <summary>
            /// Gets the id of the state object.
            /// </summary>
            public int Id
            {
                get { return _id; }
            }

            /// <summary>
            /// Read out the state object -- i.e. NOT a copy, this is the original object passed in by client code.
            /// </summary>
            public object State
            {
                get { return _state; }
            }
        }
    }
}
