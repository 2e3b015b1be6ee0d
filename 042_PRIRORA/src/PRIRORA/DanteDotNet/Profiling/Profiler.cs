using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Collections.Generic;

namespace PRIRORA.DanteDotNet.Profiling
{
    /// <summary>
    /// Profiler to record long running code in the DanteDotNet library.
    /// This profiler supports tracking of the time of an operation
    /// and the context in which it occurred (which multiple callers
    /// might execute at the same time).
    /// Operations that take longer than <see cref="PunctualityThresholdInTicks"/> are recorded
    /// and can be read from <see cref="TardyWork"/>.
    /// </summary>
    public class Profiler : IDisposable
    {
        /// <summary>
        /// Guards only _records; _threshold and _context are read and written without it.
        /// </summary>
        private readonly ReaderWriterLockSlim _sync_root = new ReaderWriterLockSlim();

        private readonly List<TimedWorkRecord> _records = new List<TimedWorkRecord>();

        private object _context;

        private uint _threshold;

        /// <summary>
        /// Constructor for <see cref="Profiler"/>.
        /// </summary>
        /// <param name="profilingContext">Context this instance performs profiling on behalf of</param>
        public Profiler(object profilingContext)
        {
            _context = profilingContext;
        }

        /// <summary>
        /// The period of time in ticks that a profiled code block may take
        /// before it is recorded as tardy work.
        /// </summary>
        public uint PunctualityThresholdInTicks
        {
            get
            {
                return _threshold;
            }
            set
            {
                _threshold = value;
            }
        }

        /// <summary>
        /// The set of profiling measurements that exceeded the <see cref="PunctualityThresholdInTicks"/>
        /// </summary>
        public TimedWorkRecord[] TardyWork
        {
            get
            {
                _sync_root.EnterReadLock();
                try
                {
                    // A copy is returned so callers can enumerate it while other threads keep
                    // adding records under the write lock.
                    return _records.ToArray();
                }
                finally
                {
                    _sync_root.ExitReadLock();
                }
            }
        }

        internal void ProfileAction(Action action, object callingContext)
        {
            var startTickCount = Environment.TickCount;

            // If the action throws, the exception propagates and nothing is recorded, even for
            // slow work.
            action(); // profile this shizzle

            // Environment.TickCount is a signed millisecond count that wraps; the int subtraction
            // still gives the right span across one wrap, e.g. int.MaxValue - 5 to int.MinValue +
            // 4 yields 10.
            var elapsed = Environment.TickCount - startTickCount;

            // elapsed is int and the threshold uint, so both are compared as long; a negative
            // elapsed is never recorded, and a threshold of zero records any work that took at
            // least one tick.
            if(elapsed > PunctualityThresholdInTicks)
            {
                _sync_root.EnterWriteLock();
                try
                {
                    // callingContext must not be null here, or ToString throws after the action
                    // has already run.
                    _records.Add(new TimedWorkRecord(startTickCount, elapsed, callingContext.ToString()));
                }
                finally
                {
                    _sync_root.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// A null handler is skipped entirely and nothing is timed or recorded.
        /// </summary>
        internal void ProfileLambda(EventHandler action, [CallerMemberName]string callingMethodName = "")
        {
            if (action != null)
            {
                // Handlers receive the profiler's context as sender, not the caller; after Dispose
                // that sender is null.
                Action profileAction = () => action(_context, EventArgs.Empty);
                ProfileAction(profileAction, callingMethodName);
            }
        }

        internal void ProfileLambda<T>(EventHandler<T> action, T eventArgs, [CallerMemberName]string callingMethodName = "")  where T : EventArgs
        {
            if (action != null)
            {
                Action profileAction = () => action(_context, eventArgs);
                ProfileAction(profileAction, callingMethodName);
            }
        }

        /// <summary>
        /// See <see cref="IDisposable"/>
        /// Clears the recorded work and releases the profiling context.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleared without the write lock, so this must not run while work is still being
                // profiled.
                _records.Clear();
                _context = null;
            }
        }
    }

    /// <summary>
    /// A container for a record of profiled work. This is simply a container with a start time, ticks and a context
    /// </summary>
    public sealed class TimedWorkRecord
    {
        private readonly int _startTicks;

        private readonly int _durationTicks;

        private readonly string _context;

        /// <summary>
        /// Constructor for <see cref="TimedWorkRecord"/>.
        /// </summary>
        /// <param name="startTimeTicks">Provide start time</param>
        /// <param name="durationTicks">Provide the total amount of time elapsed.</param>
        /// <param name="callingContext">The calling context of profiler event</param>
        public TimedWorkRecord(int startTimeTicks, int durationTicks, string callingContext)
        {
            _startTicks = startTimeTicks;
            _durationTicks = durationTicks;
            _context = callingContext;
        }

        /// <summary>
        /// the StartTimeTicks of <see cref="Profiler"/>.
        /// </summary>
        public int StartTimeTicks
        {
            get { return _startTicks; }
        }

        /// <summary>
        /// the DurationTicks of <see cref="Profiler"/>.
        /// </summary>
        public int DurationTicks
        {
            get { return _durationTicks; }
        }

        /// <summary>
        /// the CallingContext of <see cref="Profiler"/>.
        /// </summary>
        public string CallingContext
        {
            get { return _context; }
        }
    }
}
