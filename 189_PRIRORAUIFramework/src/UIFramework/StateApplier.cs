/*
 * Delivers state objects to a callback on a WPF dispatcher thread and keeps at most one pending
 * state per state type. A call made on the dispatcher thread is applied at once. Other calls store
 * the newest state and queue DispatcherCallback, which applies that state only if its id still
 * matches the one pending. A single lock on the pending dictionary guards deployment, delivery and
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace UIFramework
{
    internal class StateApplier : IDisposable
    {
        public delegate void ApplyStateCallback(Type stateType, int id, object state);
        private Dispatcher _dispatcher;
        private bool _disposed = false;
        private static readonly SeverityTraceSource trace = new("StateApplier", SourceLevels.Information, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode);
        /// <summary>
        /// Holds, for each state type, the latest undelivered state with its id; a newer deployment
        /// overwrites an older one.
        /// </summary>
        private readonly Dictionary<Type, PendingState> _pendingStates;
        private Action<object, object> _dispatcherCallback;
        private ApplyStateCallback _applyState;

        public StateApplier(ApplyStateCallback applyState, int capacity = 2)
        {
            _applyState = applyState;
            _pendingStates = new(capacity);
            // Stored once, so every BeginInvoke reuses the same delegate instance.
            _dispatcherCallback = DispatcherCallback;
            // Defaults to the application dispatcher; SaveConfig replaces it for later calls.
            _dispatcher = Application.Current.Dispatcher;
        }

        public Dispatcher DeployAddin => _dispatcher;


        public void SaveConfig(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool DeployFunction<T>(T stateObject,
                                      int id,
                                      bool priority,
                                      bool allowAsynchronously = false) where T : class
        {
            var stateType = typeof(T);

            lock (_pendingStates)
            {
                // On the dispatcher thread the state is applied at once unless the caller asked
                // for queued delivery; a state of this type still pending is dropped, as it is older.
                if (!allowAsynchronously && _dispatcher.CheckAccess())
                {
                    _pendingStates.Remove(stateType);
                    _applyState(stateType, id, stateObject);
                    return true;
                }

                // A new dispatch is queued only if no state of this type is pending or its id
                // differs. Example: deploying A with id 5 off-thread queues (T,5). Deploying B
                // with id 5 queues nothing, and the queued call applies B. Deploying C with id 6
                // queues (T,6), and the (T,5) call then finds id 6 and does nothing.
                bool update = !_pendingStates.ContainsKey(stateType) || _pendingStates[stateType].Id != id;
                _pendingStates[stateType] = new PendingState(id, stateObject);

                if (update)
                {
                    // A priority call is queued at ApplicationIdle, any other at Normal.
                    _dispatcher.BeginInvoke(_dispatcherCallback, priority ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal, stateType, id);
                }
            }

            return true;
        }

        private void DispatcherCallback(object state, object id)
        {
            try
            {
                var stateType = state as Type;
                int? stateId = id as int?;

                lock (_pendingStates)
                {
                    // A stale callback, whose id no longer matches the pending one, finds nothing
                    // and returns. So does a callback that runs after Dispose has cleared the
                    // dictionary.
                    if (_pendingStates.TryGetValue(stateType, out PendingState pendingState) &&
                        stateId.HasValue &&
                        pendingState != null &&
                        stateId.Value == pendingState.Id)
                    {
                        _pendingStates.Remove(stateType);
                        _applyState(stateType, pendingState.Id, pendingState.State);
                    }
                }
            }
            catch(Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error,
                                 0,
                                 $"DispatcherCallback: Encountered exception {ex}");

                // Errors are traced and swallowed unless the process is set to terminate on
                // unhandled exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Runs only once. Clearing the dictionary under the lock means callbacks still queued
            // find no pending state.
            if (disposing && !_disposed)
            {
                lock (_pendingStates)
                {
                    _applyState = null;
                    _dispatcherCallback = null;
                    _pendingStates.Clear();
                }

                _disposed = true;
            }
        }
        /// <summary>
        /// Immutable pair of a state and the id it was deployed with.
        /// </summary>
        private class PendingState
        {
            private readonly int _id;
            private readonly object _state;

            public PendingState(int id, object state)
            {
                _id = id;
                _state = state;
            }

            public int Id => _id;

            public object State => _state;
        }
    }
}
